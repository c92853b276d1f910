/*
 * A result object carrying success, a message, a login navigation action and an optional payload.
 * A new instance reports failure with no message and DoNothing.
 */
namespace CardScanner.Models.Entities
{
    public class ReturnedData
    {
        public ReturnedData()
        {
            Success = false;
            InfoMessage = string.Empty;
            LoginNavigationActionType = LoginNavigationActionType.DoNothing;
            Parameter = null;
        }
        public bool Success { get; set; }
        public string InfoMessage { get; set; }
        public LoginNavigationActionType LoginNavigationActionType { get; set; }

        public object Parameter { get; set; }
    }
}
