/*
 * Login state; LogedOut is the zero default, and then SSO and OnPremise.
 */
namespace CardScanner
{
    public enum LoginType
    {
        LogedOut,
        SSO,
        OnPremise
    }
}
