/*
 * Maps each step of a PIN flow (PinCodePageType) and the context that opened it
 * (PinConfirmToProceedPageType) to what the PIN pages need: titles, subtitles, a success message,
 * and the code and status to store. Only the three confirmation steps yield a stored code and
 * Enabled status. Every other step, DisablePin included, yields an empty code and Disabled, so the
 * two Build...ToInsertOrUpdate methods together describe one record.
 * InitializeStoredApplicationPin loads the stored PIN once into the shared
 * App.StoredApplicationPin.
 */
using CardScanner.Models.Entities;
using CardScanner.Models.LocalStorage;
using CardScanner.Resources.Languages;

namespace CardScanner.Utilities;

public static class PinManagementUtilities
{
    /// <summary>
    /// Reads the stored PIN synchronously and wraps it in a new entity on App.StoredApplicationPin.
    /// </summary>
    public static void InitializeStoredApplicationPin()
    {
        ApplicationPin storedApplicationPin = new() { PinCode = string.Empty, PinCodeStatus = PinCodeStatus.Disabled };
        // Task.Run starts the await on a pool thread without the caller's synchronization context,
        // so Wait can block the calling thread without the continuation needing that thread. A
        // storage failure surfaces from Wait as an AggregateException, and
        // App.StoredApplicationPin is then left unchanged.
        Task.Run(async () => storedApplicationPin = await App.applicationPinStorage.GetPinCodeAsync()).Wait();
        App.StoredApplicationPin = new ApplicationPinEntity(storedApplicationPin);
    }

    /// <summary>
    /// Returns the given code only for the Enable, Change and Forget confirmation steps, and an
    /// empty string for every other step, so DisablePin stores an empty code.
    /// </summary>
    public static string BuildNewPinCodeToInsertOrUpdate(PinCodePageType pinCodePageType, string decreptedPinCode)
    {
        return pinCodePageType switch
        {
            PinCodePageType.EnablePinConfirmation => decreptedPinCode,
            PinCodePageType.ChangePinConfirmation => decreptedPinCode,
            PinCodePageType.ForgetPinConfirmation => decreptedPinCode,
            _ => string.Empty,
        };
    }

    /// <summary>
    /// Pairs with the code builder: the same three confirmation steps give Enabled and any other
    /// step gives Disabled. For example, DisablePin yields an empty code with Disabled.
    /// </summary>
    public static PinCodeStatus BuildNewPinCodeStatusToInsertOrUpdate(PinCodePageType pinCodePageType)
    {
        return pinCodePageType switch
        {
            PinCodePageType.EnablePinConfirmation => PinCodeStatus.Enabled,
            PinCodePageType.ChangePinConfirmation => PinCodeStatus.Enabled,
            PinCodePageType.ForgetPinConfirmation => PinCodeStatus.Enabled,
            _ => PinCodeStatus.Disabled,
        };
    }

    /// <summary>
    /// Only steps that end a flow get a message, DisablePin among them even though it stores no
    /// code. Intermediate steps such as EnablePin or ChangePin return an empty string.
    /// </summary>
    public static string BuildReturnedSuccessMessageOnPinInsertedOrUpdated(PinCodePageType pinCodePageType)
    {
        return pinCodePageType switch
        {
            PinCodePageType.DisablePin => AppResources.PINDisabledSuccessfully,
            PinCodePageType.EnablePinConfirmation => AppResources.PINEnabledSuccessfully,
            PinCodePageType.ChangePinConfirmation => AppResources.PINChangedSuccessfully,
            PinCodePageType.ForgetPinConfirmation => AppResources.PINResetSuccessfully,
            _ => string.Empty,
        };
    }

    /// <summary>
    /// The context is checked first. ApplicationStart maps every flow step to a title,
    /// StatementsHistoryPage titles only ConfirmToProceed, SettingsPage returns AccessToSettings
    /// whatever the step, and any other context returns an empty string. This differs from
    /// BuildPinCodePageTitle only for ForgetPin, which gets ForgotMyPIN here.
    /// </summary>
    public static string BuildPinLoginCredentialsConfirmationPageTitle(PinCodePageType pinCodePageType, PinConfirmToProceedPageType pinConfirmToProceedPageType)
    {
        //Behavior For Enable Disable Pin and Change Pin
        if (pinConfirmToProceedPageType == PinConfirmToProceedPageType.ApplicationStart)
            return pinCodePageType switch
            {
                PinCodePageType.DisablePin => AppResources.DisableApplicationPIN,
                PinCodePageType.EnablePin => AppResources.EnableApplicationPIN,
                PinCodePageType.EnablePinConfirmation => AppResources.EnableApplicationPIN,
                PinCodePageType.ChangePinAuthenticate => AppResources.ChangeAppPIN,
                PinCodePageType.ChangePin => AppResources.ChangeAppPIN,
                PinCodePageType.ChangePinConfirmation => AppResources.ChangeAppPIN,
                PinCodePageType.ForgetPin => AppResources.ForgotMyPIN,
                PinCodePageType.ForgetPinConfirmation => AppResources.ChangeAppPIN,
                PinCodePageType.ConfirmToProceed => AppResources.ConfirmPIN,
                _ => string.Empty,
            };
        // Behavior For Statements View Custom PinPage
        else if (pinConfirmToProceedPageType == PinConfirmToProceedPageType.StatementsHistoryPage)
            return pinCodePageType switch
            {
                PinCodePageType.ConfirmToProceed => AppResources.AccessToStatements,
                _ => "",
            };
        else if (pinConfirmToProceedPageType == PinConfirmToProceedPageType.SettingsPage)
            return AppResources.AccessToSettings;
        return "";
    }

    /// <summary>
    /// Same mapping as the confirmation page title, except that ForgetPin maps to ChangeAppPIN
    /// rather than ForgotMyPIN.
    /// </summary>
    public static string BuildPinCodePageTitle(PinCodePageType pinCodePageType, PinConfirmToProceedPageType pinConfirmToProceedPageType)
    {
        //Behavior For Enable Disable Pin and Change Pin
        if (pinConfirmToProceedPageType == PinConfirmToProceedPageType.ApplicationStart)
            return pinCodePageType switch
            {
                PinCodePageType.DisablePin => AppResources.DisableApplicationPIN,
                PinCodePageType.EnablePin => AppResources.EnableApplicationPIN,
                PinCodePageType.EnablePinConfirmation => AppResources.EnableApplicationPIN,
                PinCodePageType.ChangePinAuthenticate => AppResources.ChangeAppPIN,
                PinCodePageType.ChangePin => AppResources.ChangeAppPIN,
                PinCodePageType.ChangePinConfirmation => AppResources.ChangeAppPIN,
                PinCodePageType.ForgetPin => AppResources.ChangeAppPIN,
                PinCodePageType.ForgetPinConfirmation => AppResources.ChangeAppPIN,
                PinCodePageType.ConfirmToProceed => AppResources.ConfirmPIN,
                _ => string.Empty,
            };
        // Behavior For Statements View Custom PinPage
        else if (pinConfirmToProceedPageType == PinConfirmToProceedPageType.StatementsHistoryPage)
            return pinCodePageType switch
            {
                PinCodePageType.ConfirmToProceed => AppResources.AccessToStatements,
                _ => "",
            };
        else if (pinConfirmToProceedPageType == PinConfirmToProceedPageType.SettingsPage)
            return AppResources.AccessToSettings;
        return "";
    }

    /// <summary>
    /// Subtitles name the PIN to type at each step: the old PIN when authenticating a change, the
    /// new PIN for ChangePin and ForgetPin, and a confirm prompt on their confirmation steps.
    /// Statements and settings contexts share one rule: EnterPIN for ConfirmToProceed and an empty
    /// string otherwise.
    /// </summary>
    public static string BuildPinCodePageSubtitle(PinCodePageType pinCodePageType, PinConfirmToProceedPageType pinConfirmToProceedPageType)
    {
        //Behavior For Enable Disable Pin and Change Pin
        if (pinConfirmToProceedPageType == PinConfirmToProceedPageType.ApplicationStart)
            return pinCodePageType switch
            {
                PinCodePageType.DisablePin => AppResources.EnterPIN,
                PinCodePageType.EnablePin => AppResources.EnterPIN,
                PinCodePageType.EnablePinConfirmation => AppResources.ConfirmPIN,
                PinCodePageType.ChangePinAuthenticate => AppResources.EnterOldPIN,
                PinCodePageType.ChangePin => AppResources.EnterNewPIN,
                PinCodePageType.ChangePinConfirmation => AppResources.ConfirmNewPIN,
                PinCodePageType.ForgetPin => AppResources.EnterNewPIN,
                PinCodePageType.ForgetPinConfirmation => AppResources.ConfirmNewPIN,
                PinCodePageType.ConfirmToProceed => AppResources.ConfirmPIN,
                _ => "",
            };
        // Behavior For Statements View Custom PinPage
        else if (pinConfirmToProceedPageType == PinConfirmToProceedPageType.StatementsHistoryPage || pinConfirmToProceedPageType == PinConfirmToProceedPageType.SettingsPage)
            return pinCodePageType switch
            {
                PinCodePageType.ConfirmToProceed => AppResources.EnterPIN,
                _ => "",
            };
        return "";
    }
}
