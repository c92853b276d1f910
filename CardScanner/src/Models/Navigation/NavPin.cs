/*
 * Carries what the PIN code pages need when navigating: the stored PIN id, the code to compare,
 * the page type, the follow-up action, and titles and texts. Static helpers pick login help from
 * App.loginType. PinManagementActionStatus pairs an attempt status with a message.
 */
namespace CardScanner.Models.Navigation
{
    public class NavPinObject
    {
        public int? StoredApplicationPinId { get; set; }
        public string DecreptedPinCodeToCompate { get; set; }
        public string PinCode { get; set; }
        public PinCodePageType PinCodePageType { get; set; }
        public PinNavigationActionType PinNavigationActionType { get; set; }
        public string PinLoginCredentialsConfirmationPageTitle { get; set; }
        public string PinCodePageTitle { get; set; }
        public string PinCodePageExplanationText { get; set; }
        public LoginType LoginType { get; set; }
        public static string LoggedTypeHelpText
        {
            get
            {
                // Reads the app-wide login type, not this instance's LoginType property. Any other
                // type gives an empty text.
                if (App.loginType == LoginType.SSO)
                {
                    return Resources.Languages.AppResources.EnterThePassword;
                }
                else if (App.loginType == LoginType.OnPremise)
                {
                    return Resources.Languages.AppResources.EnterLoginDetails;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public static bool IsSSOLogin
        {
            get
            {
                // Evaluates to true only for SSO.
                return App.loginType == LoginType.SSO || (App.loginType == LoginType.OnPremise && false);
            }
        }
    }

    public class PinManagementActionStatus
    {
        public PinManagementUserActionAttemptStatus PinManagementUserActionAttemptStatus { get; set; }
        public string Message { get; set; }
    }
}
