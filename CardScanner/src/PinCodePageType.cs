/*
 * PIN page modes covering the enable, disable, change, forget and confirm-to-proceed flows, with a
 * separate value for each step.
 */
namespace CardScanner
{
    public enum PinCodePageType
    {
        DisablePin,
        EnablePin,
        EnablePinConfirmation,
        ChangePinAuthenticate,
        ChangePin,
        ChangePinConfirmation,
        ForgetPin,
        ForgetPinConfirmation,
        ConfirmToProceed,
    }
}
