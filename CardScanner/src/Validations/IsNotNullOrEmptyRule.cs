/*
 * Validation rule that passes only strings holding at least one non-whitespace character.
 */
namespace CardScanner.Validations;

public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
{
    #region Fields
    public string ValidationMessage { get; set; }
    #endregion

    #region Methods
    public bool Check(T value)
    {
        if (value is string str)
        {
            return !string.IsNullOrWhiteSpace(str);
        }

        // Any non-string value, null included, fails.
        return false;
    }
    #endregion
}
