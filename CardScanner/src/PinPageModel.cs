/*
 * Drives a four-digit PIN keypad page that is reused across PIN flows: enabling, disabling,
 * changing and resetting a forgotten PIN, and confirming before moving on. Keypad commands feed
 * OnDigitAdded, which marks the next slot done and appends the digit to DecreptedPinCode. The
 * fourth digit triggers OnPinCodeCompleted. OnParameterSet loads the page type and the code to
 * compare from the NavPinObject, so it has to run before any digits are typed. Entry steps open a
 * fresh PinPage that carries the typed code as the value to compare, while confirmation steps
 * compare and then save through IApplicationPinService, navigate or show an error text.
 */
using System.Threading.Tasks;
using CardScanner.Models.Navigation;
using CardScanner.Resources.Languages;
using CardScanner.Services.PinManagement;
using CardScanner.Utilities;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Mopups.Services;
using TinyMvvm;

namespace CardScanner;

#nullable disable
public partial class PinPageModel : BaseHRPageModel
{
    /// <summary>
    /// Kept from OnParameterSet and read later for LoginType, PinNavigationActionType and
    /// PinCodePageType; it stays null when no NavPinObject was passed.
    /// </summary>
    NavPinObject NavigationPinObject;
    /// <summary>
    /// The digits typed so far, starting from the navigation object's PinCode; UpdatePinCode
    /// appends to it and ValueBack trims it.
    /// </summary>
    public string DecreptedPinCode;
    /// <summary>
    /// The value the typed code must equal on checking pages; on a confirmation step it is the code
    /// typed on the previous PinPage.
    /// </summary>
    public string DecreptedPinCodeToCompate;
    /// <summary>
    /// Chooses the branch taken in OnPinCodeCompleted, OnPinConfirmed and OnPinMismatch.
    /// </summary>
    public PinCodePageType PinCodePageType;
    /// <summary>
    /// Passed to InsertOrUpdatePinCode and forwarded to each PinPage this model opens; it may be
    /// null.
    /// </summary>
    private int? StoredApplicationPinId;

    /// <summary>
    /// The CommunityToolkit source generator turns each of these fields into a public property with
    /// change notification, such as WrongCredentialsExplanationText, which is what the code below
    /// sets.
    /// </summary>
    [ObservableProperty] string wrongCredentialsExplanationText;
    [ObservableProperty] bool isPageForDisablePin;
    [ObservableProperty] string pinCodePageTitle;
    [ObservableProperty] string pinCodePageExplanationText;
    /// <summary>
    /// Set to true by OnPinMismatch or a failed save, and set back to false only when a completed
    /// entry succeeds.
    /// </summary>
    [ObservableProperty] bool areCredentialsInvalid;

    /// <summary>
    /// Slot colours: the highlight colour marks the next slot to fill and grey marks the slots
    /// after it.
    /// </summary>
    [ObservableProperty] Color digit1FocusedColor;
    [ObservableProperty] Color digit2FocusedColor;
    [ObservableProperty] Color digit3FocusedColor;
    [ObservableProperty] Color digit4FocusedColor;

    /// <summary>
    /// Completion flags fill strictly in order from 1 to 4; OnDigitAdded sets the first false flag
    /// and OnDigitRemoved clears the last true one.
    /// </summary>
    [ObservableProperty] bool digit1IsCompleted;
    [ObservableProperty] bool digit2IsCompleted;
    [ObservableProperty] bool digit3IsCompleted;
    [ObservableProperty] bool digit4IsCompleted;

    /// <summary>
    /// Persistence service, used only by SaveApplicationPin.
    /// </summary>
    private readonly IApplicationPinService _applicationPinService;

    /// <summary>
    /// [RelayCommand] generates ValueZeroCommand; each digit command below passes its digit as a
    /// one-character string to OnDigitAdded.
    /// </summary>
    [RelayCommand]
    private void ValueZero()
    {
        OnDigitAdded("0");
    }

    [RelayCommand]
    private void ValueOne()
    {
        OnDigitAdded("1");
    }

    [RelayCommand]
    private void ValueTwo()
    {
        OnDigitAdded("2");
    }

    [RelayCommand]
    private void ValueThree()
    {
        OnDigitAdded("3");
    }

    [RelayCommand]
    private void ValueFour()
    {
        OnDigitAdded("4");
    }

    [RelayCommand]
    private void ValueFive()
    {
        OnDigitAdded("5");
    }

    [RelayCommand]
    private void ValueSix()
    {
        OnDigitAdded("6");
    }

    [RelayCommand]
    private void ValueSeven()
    {
        OnDigitAdded("7");
    }

    [RelayCommand]
    private void ValueEight()
    {
        OnDigitAdded("8");
    }

    [RelayCommand]
    private void ValueNine()
    {
        OnDigitAdded("9");
    }

    [RelayCommand]
    private void ValueBack()
    {
        // Slot state is updated before the string is trimmed, as the summary on OnDigitRemoved
        // requires.
        OnDigitRemoved();

        // With nothing typed there is nothing to trim, and Remove on an empty string at index -1
        // would throw.
        if (DecreptedPinCode == null || DecreptedPinCode?.Length == 0)
        {
            return;
        }

        // Drops the last character, so "123" becomes "12".
        DecreptedPinCode = DecreptedPinCode.Remove(DecreptedPinCode.Length - 1, 1);
    }

    /// <summary>
    /// Call this before the last character is trimmed. It clears the flag of the last completed
    /// slot and greys out the slot after it (slot 4 has none). With nothing entered it does nothing.
    /// </summary>
    private void OnDigitRemoved()
    {
        if (!Digit1IsCompleted)
        {
            return;
        }

        // Example: with slots 1 and 2 done, this check fails and the next one passes, so flag 2 is
        // cleared and slot 3 turns grey.
        if (!Digit2IsCompleted)
        {
            Digit1IsCompleted = false;
            Digit2FocusedColor = Color.FromArgb("#cbcbcb");
            return;
        }

        if (!Digit3IsCompleted)
        {
            Digit2IsCompleted = false;
            Digit3FocusedColor = Color.FromArgb("#cbcbcb");
            return;
        }

        if (!Digit4IsCompleted)
        {
            Digit3IsCompleted = false;
            Digit4FocusedColor = Color.FromArgb("#cbcbcb");
            return;
        }

        // With all four slots done, only flag 4 is cleared, because slot 4 has no following slot
        // to grey out.
        Digit4IsCompleted = false;
    }

    /// <summary>
    /// A plain MAUI Command, created in the constructor, that opens the credentials confirmation
    /// page.
    /// </summary>
    public Command ConfirmDisablePinWithCredentialsCommand { get; set; }

    /// <summary>
    /// Marks the first unfinished slot complete and highlights the slot after it, then appends the
    /// digit. When all four flags are already set, no flag changes but the digit is still appended.
    /// </summary>
    private void OnDigitAdded(string newDigit)
    {
        if (!Digit1IsCompleted)
        {
            Digit1IsCompleted = true;
            Digit2FocusedColor = Color.FromArgb("#715fb9");
        }
        else if (!Digit2IsCompleted)
        {
            Digit2IsCompleted = true;
            Digit3FocusedColor = Color.FromArgb("#715fb9");
        }
        else if (!Digit3IsCompleted)
        {
            Digit3IsCompleted = true;
            Digit4FocusedColor = Color.FromArgb("#715fb9");
        }
        else if (!Digit4IsCompleted)
        {
            Digit4IsCompleted = true;
        }

        UpdatePinCode(newDigit);
    }

    /// <summary>
    /// Appends the digit and, once the code is exactly four characters long, runs the completion
    /// step. Typing "1", "2", "3", "4" triggers it on the fourth call.
    /// </summary>
    private async void UpdatePinCode(string newDigit)
    {
        DecreptedPinCode = DecreptedPinCode + newDigit;

        // Only an exact length of 4 starts completion, so after the keypad is reset to empty, four
        // new digits are needed.
        if (DecreptedPinCode.Length == 4)
        {
            // The continuation runs whether OnPinCodeCompleted finishes, faults or is cancelled.
            // It can run off the UI thread, so every bound property is set inside
            // BeginInvokeOnMainThread.
            await OnPinCodeCompleted().ContinueWith(x =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // False, a fault or a cancel covers a mismatch, a failed save and a step that
                    // only navigated. Each of these puts the keypad back to four empty slots with
                    // the first one highlighted, and empties the entered code.
                    if (!x.IsCompletedSuccessfully || !x.Result)
                    {
                        Digit1IsCompleted = false;
                        Digit2IsCompleted = false;
                        Digit3IsCompleted = false;
                        Digit4IsCompleted = false;
                        Digit1FocusedColor = Color.FromArgb("#715fb9");
                        Digit2FocusedColor = Color.FromArgb("#cbcbcb");
                        Digit3FocusedColor = Color.FromArgb("#cbcbcb");
                        Digit4FocusedColor = Color.FromArgb("#cbcbcb");
                        DecreptedPinCode = string.Empty;
                    }
                    else
                    {
                        AreCredentialsInvalid = false;
                        WrongCredentialsExplanationText = string.Empty;
                    }
                });
            }).ConfigureAwait(true);
        }
    }

    /// <summary>
    /// Stores the PIN service, wires the credentials command and starts the keypad with slot 1
    /// highlighted and no slot completed.
    /// </summary>
    public PinPageModel(IApplicationPinService applicationPinService)
    {
        _applicationPinService = applicationPinService;
        ConfirmDisablePinWithCredentialsCommand = new Command(ConfirmDisablePinWithCredentials);
        InitDigitStatuses();
    }

    /// <summary>
    /// This is the same layout that the continuation in UpdatePinCode restores after a false or
    /// failed completion.
    /// </summary>
    void InitDigitStatuses()
    {
        Digit1FocusedColor = Color.FromArgb("#715fb9");
        Digit2FocusedColor = Color.FromArgb("#cbcbcb");
        Digit3FocusedColor = Color.FromArgb("#cbcbcb");
        Digit4FocusedColor = Color.FromArgb("#cbcbcb");
        Digit1IsCompleted = false;
        Digit2IsCompleted = false;
        Digit3IsCompleted = false;
        Digit4IsCompleted = false;
    }

    async void ConfirmDisablePinWithCredentials()
    {
        // Passes the same NavPinObject on, so the credentials page gets this page's type, titles
        // and ids.
        await Navigation.NavigateTo("PinLoginCredentialsConfirmationPage", NavigationPinObject);
    }

    /// <summary>
    /// Waits two seconds, then navigates two levels back with the relative route "../..".
    /// </summary>
    public async void GoBack()
    {
        await Task.Delay(2000);

        await Navigation.NavigateTo("../..");
    }

    public override Task OnParameterSet()
    {
        // Each PinPage this model opens passes a NavPinObject, so each step gets its own page
        // type, titles and comparison value.
        NavPinObject navigationPinObject = NavigationParameter as NavPinObject;

        if (navigationPinObject is not null)
        {
            NavigationPinObject = navigationPinObject;
            StoredApplicationPinId = navigationPinObject?.StoredApplicationPinId;
            DecreptedPinCode = navigationPinObject.PinCode;
            PinCodePageType = navigationPinObject.PinCodePageType;
            PinCodePageExplanationText = navigationPinObject.PinCodePageExplanationText;
            PinCodePageTitle = navigationPinObject.PinCodePageTitle;
            DecreptedPinCodeToCompate = navigationPinObject.DecreptedPinCodeToCompate;
            // True only on DisablePin pages.
            IsPageForDisablePin = navigationPinObject.PinCodePageType == PinCodePageType.DisablePin;
        }
        else
        {
            // When the parameter is missing or of another type, only the comparison value is set,
            // to empty, and PinCodePageType keeps its default.
            DecreptedPinCodeToCompate = string.Empty;
        }

        return base.OnParameterSet();
    }

    /// <summary>
    /// Returns true only when the PIN was saved or, on ChangePinAuthenticate, when the typed PIN
    /// matched. The entry steps (EnablePin, ChangePin, ForgetPin) and ConfirmToProceed return
    /// false, which makes UpdatePinCode clear the keypad.
    /// </summary>
    public async Task<bool> OnPinCodeCompleted()
    {
        bool isPinCodeInsertedOrUpdated = false;

        switch (PinCodePageType)
        {
            case PinCodePageType.DisablePin:
                isPinCodeInsertedOrUpdated = await OnApplicationPinCorfimationValidationCheck();
                break;

            case PinCodePageType.EnablePin:
                // First entry of a new PIN: opens another PinPage in EnablePinConfirmation mode
                // with the typed code as the comparison value, so the user must type it again.
                // Typing "4821" here makes the next page accept only "4821".
                await Navigation.NavigateTo("PinPage", new NavPinObject
                {
                    StoredApplicationPinId = StoredApplicationPinId,
                    DecreptedPinCodeToCompate = DecreptedPinCode,
                    PinCodePageType = PinCodePageType.EnablePinConfirmation,
                    LoginType = NavigationPinObject.LoginType,
                    PinCodePageTitle = PinManagementUtilities.BuildPinCodePageTitle(PinCodePageType.EnablePinConfirmation, PinConfirmToProceedPageType.None),
                    PinCodePageExplanationText = PinManagementUtilities.BuildPinCodePageSubtitle(PinCodePageType.EnablePinConfirmation, PinConfirmToProceedPageType.None),
                    PinLoginCredentialsConfirmationPageTitle = PinManagementUtilities.BuildPinLoginCredentialsConfirmationPageTitle(PinCodePageType.EnablePinConfirmation, PinConfirmToProceedPageType.None)
                });
                break;

            case PinCodePageType.EnablePinConfirmation:
                isPinCodeInsertedOrUpdated = await OnApplicationPinCorfimationValidationCheck();
                break;

            case PinCodePageType.ConfirmToProceed:
                isPinCodeInsertedOrUpdated = await OnApplicationPinCorfimationValidationCheck();
                break;

            case PinCodePageType.ChangePinAuthenticate:
                isPinCodeInsertedOrUpdated = await OnApplicationPinCorfimationValidationCheck();
                break;

            case PinCodePageType.ChangePin:
                // The same two-step pattern for the new PIN chosen after ChangePinAuthenticate:
                // the next page checks the second entry against this one.
                await Navigation.NavigateTo("PinPage", new NavPinObject
                {
                    StoredApplicationPinId = StoredApplicationPinId,
                    DecreptedPinCodeToCompate = DecreptedPinCode,
                    PinCodePageType = PinCodePageType.ChangePinConfirmation,
                    LoginType = NavigationPinObject.LoginType,
                    PinCodePageTitle = PinManagementUtilities.BuildPinCodePageTitle(PinCodePageType.ChangePinConfirmation, PinConfirmToProceedPageType.None),
                    PinCodePageExplanationText = PinManagementUtilities.BuildPinCodePageSubtitle(PinCodePageType.ChangePinConfirmation, PinConfirmToProceedPageType.None),
                    PinLoginCredentialsConfirmationPageTitle = PinManagementUtilities.BuildPinLoginCredentialsConfirmationPageTitle(PinCodePageType.ChangePinConfirmation, PinConfirmToProceedPageType.None)
                });
                break;

            case PinCodePageType.ChangePinConfirmation:
                isPinCodeInsertedOrUpdated = await OnApplicationPinCorfimationValidationCheck();
                break;

            case PinCodePageType.ForgetPin:
                // The same two-step pattern for a forgotten PIN, leading to a
                // ForgetPinConfirmation page.
                await Navigation.NavigateTo("PinPage", new NavPinObject
                {
                    StoredApplicationPinId = StoredApplicationPinId,
                    DecreptedPinCodeToCompate = DecreptedPinCode,
                    PinCodePageType = PinCodePageType.ForgetPinConfirmation,
                    LoginType = NavigationPinObject.LoginType,
                    PinCodePageTitle = PinManagementUtilities.BuildPinCodePageTitle(PinCodePageType.ForgetPinConfirmation, PinConfirmToProceedPageType.None),
                    PinCodePageExplanationText = PinManagementUtilities.BuildPinCodePageSubtitle(PinCodePageType.ForgetPinConfirmation, PinConfirmToProceedPageType.None),
                    PinLoginCredentialsConfirmationPageTitle = PinManagementUtilities.BuildPinLoginCredentialsConfirmationPageTitle(PinCodePageType.ForgetPinConfirmation, PinConfirmToProceedPageType.None)
                });
                break;
            case PinCodePageType.ForgetPinConfirmation:
                isPinCodeInsertedOrUpdated = await OnApplicationPinCorfimationValidationCheck();
                break;
        }

        // Task.FromResult is already complete, so this simply returns the flag.
        return await Task.FromResult(isPinCodeInsertedOrUpdated);
    }

    /// <summary>
    /// Compares the typed code with the expected one, and both must be non-null. A match goes to
    /// OnPinConfirmed; a mismatch posts OnPinMismatch to the main thread and returns false.
    /// </summary>
    private async Task<bool> OnApplicationPinCorfimationValidationCheck()
    {
        bool isPinCodeInsertedOrUpdated = false;

        if (DecreptedPinCode == null || DecreptedPinCodeToCompate == null)
        {
            return await Task.FromResult(isPinCodeInsertedOrUpdated);
        }

        // String == is an ordinal comparison, so "1234" matches only "1234", with no trimming or
        // case handling.
        if (DecreptedPinCode == DecreptedPinCodeToCompate)
        {
            isPinCodeInsertedOrUpdated = await OnPinConfirmed();
        }
        else
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                OnPinMismatch();
            });
        }

        return await Task.FromResult(isPinCodeInsertedOrUpdated);
    }

    /// <summary>
    /// Acts on a matched code according to the page type. DisablePin and the confirmation types
    /// build the code and status with PinManagementUtilities and save them. ConfirmToProceed
    /// navigates onward and returns false. ChangePinAuthenticate returns true and opens a ChangePin
    /// page.
    /// </summary>
    private async Task<bool> OnPinConfirmed()
    {
        bool isPinCodeInsertedOrUpdated = false;

        switch (PinCodePageType)
        {
            case PinCodePageType.DisablePin:
                isPinCodeInsertedOrUpdated = await SaveApplicationPin(PinManagementUtilities.BuildNewPinCodeToInsertOrUpdate(PinCodePageType, DecreptedPinCode), PinManagementUtilities.BuildNewPinCodeStatusToInsertOrUpdate(PinCodePageType));
                break;

            case PinCodePageType.EnablePinConfirmation:
                isPinCodeInsertedOrUpdated = await SaveApplicationPin(PinManagementUtilities.BuildNewPinCodeToInsertOrUpdate(PinCodePageType, DecreptedPinCode), PinManagementUtilities.BuildNewPinCodeStatusToInsertOrUpdate(PinCodePageType));
                break;

            case PinCodePageType.ConfirmToProceed:
                OnConfirmedAndProceedToNextPage();
                break;

            case PinCodePageType.ChangePinAuthenticate:
                // Set to true so the keypad is not reset. The comparison value for ChangePin is
                // empty because that page only collects the new code.
                isPinCodeInsertedOrUpdated = true;
                await Navigation.NavigateTo("PinPage", new NavPinObject
                {
                    StoredApplicationPinId = StoredApplicationPinId,
                    DecreptedPinCodeToCompate = string.Empty,
                    PinCodePageType = PinCodePageType.ChangePin,
                    LoginType = NavigationPinObject.LoginType,
                    PinCodePageTitle = PinManagementUtilities.BuildPinCodePageTitle(PinCodePageType.ChangePin, PinConfirmToProceedPageType.None),
                    PinCodePageExplanationText = PinManagementUtilities.BuildPinCodePageSubtitle(PinCodePageType.ChangePin, PinConfirmToProceedPageType.None),
                    PinLoginCredentialsConfirmationPageTitle = PinManagementUtilities.BuildPinLoginCredentialsConfirmationPageTitle(PinCodePageType.ChangePin, PinConfirmToProceedPageType.None)
                });
                break;

            case PinCodePageType.ChangePinConfirmation:
                isPinCodeInsertedOrUpdated = await SaveApplicationPin(PinManagementUtilities.BuildNewPinCodeToInsertOrUpdate(PinCodePageType, DecreptedPinCode), PinManagementUtilities.BuildNewPinCodeStatusToInsertOrUpdate(PinCodePageType));
                break;

            case PinCodePageType.ForgetPinConfirmation:
                isPinCodeInsertedOrUpdated = await SaveApplicationPin(PinManagementUtilities.BuildNewPinCodeToInsertOrUpdate(PinCodePageType, DecreptedPinCode), PinManagementUtilities.BuildNewPinCodeStatusToInsertOrUpdate(PinCodePageType));
                break;
        }

        return await Task.FromResult(isPinCodeInsertedOrUpdated);
    }
    /// <summary>
    /// Sets the error text: IncorrectPIN for DisablePin, ConfirmToProceed and
    /// ChangePinAuthenticate, and PinNotMatch for the three confirmation types. Any other page type
    /// leaves both properties unchanged.
    /// </summary>
    private void OnPinMismatch()
    {
        switch (PinCodePageType)
        {
            case PinCodePageType.DisablePin:
                WrongCredentialsExplanationText = AppResources.IncorrectPIN;
                AreCredentialsInvalid = true;
                break;

            case PinCodePageType.EnablePinConfirmation:
                WrongCredentialsExplanationText = AppResources.PinNotMatch;
                AreCredentialsInvalid = true;
                break;

            case PinCodePageType.ConfirmToProceed:
                WrongCredentialsExplanationText = AppResources.IncorrectPIN;
                AreCredentialsInvalid = true;
                break;

            case PinCodePageType.ChangePinAuthenticate:
                WrongCredentialsExplanationText = AppResources.IncorrectPIN;
                AreCredentialsInvalid = true;
                break;

            case PinCodePageType.ChangePinConfirmation:
                WrongCredentialsExplanationText = AppResources.PinNotMatch;
                AreCredentialsInvalid = true;
                break;

            case PinCodePageType.ForgetPinConfirmation:
                WrongCredentialsExplanationText = AppResources.PinNotMatch;
                AreCredentialsInvalid = true;
                break;
        }
    }

    /// <summary>
    /// Picks the destination from NavigationPinObject.PinNavigationActionType; DoNothing and
    /// NavigateToPinManagementPage stay on this page. Each navigation is posted to the main thread
    /// because this runs inside the async completion path.
    /// </summary>
    private void OnConfirmedAndProceedToNextPage()
    {
        switch (NavigationPinObject.PinNavigationActionType)
        {
            case PinNavigationActionType.NavigateToStatementsHistoryPage:
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.NavigateTo("//MainPage/StatementsHistoryPage");
                });
                break;

            // The SSO and on-premise cases both go to the same settings route with a NoUserAction
            // status and an empty message.
            case PinNavigationActionType.NavigateToSettingsSSOPage:
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.NavigateTo("//MainPage/SettingsPage", new PinManagementActionStatus {
                        PinManagementUserActionAttemptStatus = PinManagementUserActionAttemptStatus.NoUserAction,
                        Message = ""
                    });
                });
                break;

            case PinNavigationActionType.NavigateToSettingsOnPremisePage:
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.NavigateTo("//MainPage/SettingsPage", new PinManagementActionStatus {
                        PinManagementUserActionAttemptStatus = PinManagementUserActionAttemptStatus.NoUserAction,
                        Message = ""
                    });
                });
                break;

            case PinNavigationActionType.DoNothing:
                break;

            case PinNavigationActionType.NavigateToPinManagementPage:
                break;
        }
    }

    /// <summary>
    /// Saves through the service with StoredApplicationPinId. On success it copies the code and
    /// status into App.StoredApplicationPin and navigates to ApplicationPinManagementPage; on
    /// failure it shows PINNotSaved.
    /// </summary>
    private async Task<bool> SaveApplicationPin(string newPinCodeToInsertOrUpdate, PinCodeStatus pinCodeStatus)
    {
        bool isPinCodeInsertedOrUpdated = await _applicationPinService.InsertOrUpdatePinCode(newPinCodeToInsertOrUpdate, pinCodeStatus, StoredApplicationPinId);

        if (isPinCodeInsertedOrUpdated)
        {
            // Keeps the in-memory App.StoredApplicationPin in line with what the service just
            // saved.
            App.StoredApplicationPin.DecryptedPinCode = newPinCodeToInsertOrUpdate;
            App.StoredApplicationPin.PinCodeStatus = pinCodeStatus;

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // This block runs only on success, so the status is always Succeeded and
                // the message is the success text for the page type that was passed in.
                PinManagementActionStatus pinManagementActionStatus = new PinManagementActionStatus
                {
                    PinManagementUserActionAttemptStatus = isPinCodeInsertedOrUpdated ? PinManagementUserActionAttemptStatus.Succeeded : PinManagementUserActionAttemptStatus.Failed,
                    Message = isPinCodeInsertedOrUpdated ? PinManagementUtilities.BuildReturnedSuccessMessageOnPinInsertedOrUpdated(NavigationPinObject.PinCodePageType) : ""
                };
                await Navigation.NavigateTo("//MainPage/ApplicationPinManagementPage", pinManagementActionStatus);
            });
        }
        else
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The false result then makes UpdatePinCode clear the keypad, while this error
                // text stays visible.
                WrongCredentialsExplanationText = AppResources.PINNotSaved;
                AreCredentialsInvalid = true;
            });
        }

        // Returns the service's result unchanged.
        return await Task.FromResult(isPinCodeInsertedOrUpdated);
    }
}
