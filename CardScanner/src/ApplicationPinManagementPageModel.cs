/*
 * Lets the user see whether an application PIN is active and start enabling, disabling, changing
 * or recovering it. Each time the page appears, the stored PIN record is read and
 * `CanEnableApplicationPin` is set from its status, so the view can show the right actions. Each
 * command fills a `NavPinObject` with the stored record's id, a page type, and titles and
 * explanation text built from that type. Enable and forget go to the credentials confirmation
 * page, while disable and change go to `PinPage` with the stored `PinCode` attached. When
 * navigation comes back with a Succeeded status, a success snackbar is shown once and the status
 * is reset.
 */
using CardScanner.Models.LocalStorage;
using CardScanner.Models.Navigation;
using CardScanner.Utilities;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using CardScanner.Services.CustomAlert;

namespace CardScanner;

public partial class ApplicationPinManagementPageModel : BaseHRPageModel
{
    /// <summary>
    /// True when no record is stored, when its status is Disabled, or for any status other than
    /// Enabled. It is false only for Enabled.
    /// </summary>
    [ObservableProperty]
    private bool canEnableApplicationPin;

    /// <summary>
    /// Holds the record from the last successful read. A null or failed read leaves the earlier
    /// value in place, so the commands may carry a null id.
    /// </summary>
    private ApplicationPin? StoredApplicationPin;

    public override Task OnParameterSet()
    {
        if(NavigationParameter is not null)
        {
            var navParameter = NavigationParameter as PinManagementActionStatus;

            // The `as` cast yields null for any other parameter type, so only a
            // `PinManagementActionStatus` marked Succeeded leads to the snackbar.
            if (navParameter is not null && navParameter.PinManagementUserActionAttemptStatus == PinManagementUserActionAttemptStatus.Succeeded)
            {
                // The snackbar call is posted to the main thread and not awaited, so
                // `OnParameterSet` continues at once.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    CustomAlertHandler.DisplayCustomSnackBarAsync(AlertType.Success, navParameter.Message, null, null, "OK");
                       
                });
                // Resetting the status on the shared parameter object means a later
                // `OnParameterSet` with the same object fails the check above and shows no second
                // snackbar.
                navParameter.PinManagementUserActionAttemptStatus = PinManagementUserActionAttemptStatus.NoUserAction;
            }
        }

        return base.OnParameterSet();
    }
    public override Task OnAppearing()
    {
        // Re-reading on every appearance lets the button state reflect changes made on the PIN
        // pages before the user returned here.
        GetStoredPinCode();

        return base.OnAppearing();
    }

    #region Private Methods

    private void GetStoredPinCode()
    {
        try
        {
            ApplicationPin? storedApplicationPin = null;
            // The async storage read runs on a thread-pool task and this thread blocks in `Wait()`
            // until it finishes. A failure arrives as an `AggregateException` and is handled by
            // the catch below.
            Task.Run(async() =>
            storedApplicationPin = await App.applicationPinStorage.GetPinCodeAsync()).Wait();

            if (storedApplicationPin != null)
            {
                StoredApplicationPin = storedApplicationPin;
                OnEnableAndDisableButtons(storedApplicationPin.PinCodeStatus);
            }
            else
                OnEnableAndDisableButtons(PinCodeStatus.Disabled);
        }
        catch (Exception ex)
        {
            // After logging, both the flag and `StoredApplicationPin` keep their previous values.
            Log.Error(ex, $"CardScanner - Get Stored Pin Code Exception Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
        }
    }

    private void OnEnableAndDisableButtons(PinCodeStatus storedApplicationPinCodeStatus)
    {
        switch (storedApplicationPinCodeStatus)
        {
            case PinCodeStatus.Disabled:
                CanEnableApplicationPin = true;
                break;
            case PinCodeStatus.Enabled:
                CanEnableApplicationPin = false;
                break;
            default:
                CanEnableApplicationPin = true;
                break;
        }
    }

    #endregion

    #region Commands

    [RelayCommand]
    private async Task PinEnable()
    {
        // Enabling passes no stored PIN, only the stored id, and starts at the credentials
        // confirmation page rather than at `PinPage`.
        var navPinObject = new NavPinObject()
        {
            StoredApplicationPinId = StoredApplicationPin?.ApplicationPinId,
            PinCode = string.Empty,
            PinCodePageType = PinCodePageType.EnablePin,
            LoginType = App.loginType,
            PinCodePageTitle = PinManagementUtilities.BuildPinCodePageTitle(PinCodePageType.EnablePin, PinConfirmToProceedPageType.None),
            PinCodePageExplanationText = PinManagementUtilities.BuildPinCodePageSubtitle(PinCodePageType.EnablePin, PinConfirmToProceedPageType.None),
            PinLoginCredentialsConfirmationPageTitle = PinManagementUtilities.BuildPinLoginCredentialsConfirmationPageTitle(PinCodePageType.EnablePin, PinConfirmToProceedPageType.None)
        };

        await Navigation.NavigateTo("PinLoginCredentialsConfirmationPage", navPinObject);
    }

    [RelayCommand]
    private async Task PinDisable()
    {
        // Disabling goes straight to `PinPage` and hands over the stored `PinCode` in
        // `DecreptedPinCodeToCompate`, along with the record id.
        var navPinObject = new NavPinObject()
        {
            StoredApplicationPinId = StoredApplicationPin?.ApplicationPinId,
            DecreptedPinCodeToCompate = StoredApplicationPin?.PinCode,
            PinCode = string.Empty,
            PinCodePageType = PinCodePageType.DisablePin,
            LoginType = App.loginType,
            PinCodePageTitle = PinManagementUtilities.BuildPinCodePageTitle(PinCodePageType.DisablePin, PinConfirmToProceedPageType.None),
            PinCodePageExplanationText = PinManagementUtilities.BuildPinCodePageSubtitle(PinCodePageType.DisablePin, PinConfirmToProceedPageType.None),
            PinLoginCredentialsConfirmationPageTitle = PinManagementUtilities.BuildPinLoginCredentialsConfirmationPageTitle(PinCodePageType.DisablePin, PinConfirmToProceedPageType.None)
        };

        await Navigation.NavigateTo("PinPage", navPinObject);
    }

    [RelayCommand]
    private async Task ChangePin()
    {
        // Built the same way as disabling, but with the `ChangePinAuthenticate` page type.
        await Navigation.NavigateTo("PinPage", new NavPinObject()
        {
            StoredApplicationPinId = StoredApplicationPin?.ApplicationPinId,
            DecreptedPinCodeToCompate = StoredApplicationPin?.PinCode,
            PinCode = string.Empty,
            PinCodePageType = PinCodePageType.ChangePinAuthenticate,
            LoginType = App.loginType,
            PinCodePageTitle = PinManagementUtilities.BuildPinCodePageTitle(PinCodePageType.ChangePinAuthenticate, PinConfirmToProceedPageType.None),
            PinCodePageExplanationText = PinManagementUtilities.BuildPinCodePageSubtitle(PinCodePageType.ChangePinAuthenticate, PinConfirmToProceedPageType.None),
            PinLoginCredentialsConfirmationPageTitle = PinManagementUtilities.BuildPinLoginCredentialsConfirmationPageTitle(PinCodePageType.ChangePinAuthenticate, PinConfirmToProceedPageType.None)
        });
    }

    [RelayCommand]
    private async Task ForgetPin()
    {
        // Mirrors `PinEnable`, including the credentials confirmation destination, but uses the
        // `ForgetPin` page type.
        var navPinObject = new NavPinObject()
        {
            StoredApplicationPinId = StoredApplicationPin?.ApplicationPinId,
            PinCode = string.Empty,
            PinCodePageType = PinCodePageType.ForgetPin,
            LoginType = App.loginType,
            PinCodePageTitle = PinManagementUtilities.BuildPinCodePageTitle(PinCodePageType.ForgetPin, PinConfirmToProceedPageType.None),
            PinCodePageExplanationText = PinManagementUtilities.BuildPinCodePageSubtitle(PinCodePageType.ForgetPin, PinConfirmToProceedPageType.None),
            PinLoginCredentialsConfirmationPageTitle = PinManagementUtilities.BuildPinLoginCredentialsConfirmationPageTitle(PinCodePageType.ForgetPin, PinConfirmToProceedPageType.None)
        };

        await Navigation.NavigateTo("PinLoginCredentialsConfirmationPage", navPinObject);
    }

    #endregion
}
