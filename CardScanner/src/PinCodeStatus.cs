/*
 * The explicit values keep the stored numbers fixed whatever the member order; passed to
 * InsertOrUpdatePinCode.
 */
namespace CardScanner
{
    public enum PinCodeStatus
    {
        Disabled = 0, // 0
        Enabled = 1 // 1
    }
}
