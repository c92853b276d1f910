/*
 * Exposes a read-only validity flag.
 */
namespace CardScanner.Validations
{
    public interface IValidity
    {
        bool IsValid { get; }

    }
}
