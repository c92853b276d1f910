/*
 * A rule checks a value of type T and exposes a settable message.
 */
namespace CardScanner.Validations
{
    public interface IValidationRule<T>
    {
        public string ValidationMessage { get; set; }
        bool Check(T value);
    }
}
