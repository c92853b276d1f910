/*
 * View model for the settings page, binding each option to a property backed by App.settingsData.
 * The constructor fills the account or server label, then loads every cached setting while
 * onLoading is true, so those setters raise change notifications without writing values back or
 * applying side effects. After loading, each user change writes straight into App.settingsData,
 * and some changes also switch the UI culture or the screen keep-on state. The settings are passed
 * to the start-up service, and the flyout is rebuilt, only when the page disappears.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using CardScanner.Helpers;
using CardScanner.Resources.Languages;
using CardScanner.Services.InitFlyoutItems;
using CardScanner.Utilities;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace CardScanner;

public partial class SettingsPageModel : BaseHRPageModel
{
    /// <summary>
    /// Guard read by the setting setters: while it is true, they only update the field and notify.
    /// It is true only from the constructor's assignment until the end of InitializeCachedData.
    /// </summary>
    public bool onLoading = false;
    private readonly IUpdateFlyoutItemsService _updateFlyoutItemsService;
    private int _cameraViewType;
    private bool _mustShowIntermediateConfirmationPage;
    private int _languageSelectedIndex;
    private int _cameraSelectedIndex;
    private int _device3ModeTypeSelectedIndex;
    private bool _isAlwaysOnDisplayStatus;
    private bool _isWarningSoundEnabled;
    private bool _isQuickModeEnabled;
    private ObservableCollection<string> _languages;
    private ObservableCollection<string> _cameras;
    private ObservableCollection<string> _threeModeTypeSelections;
    private ObservableCollection<string> _cameraViews;

    [ObservableProperty]
    string loggedInUsernameOrEmail;
    [ObservableProperty]
    string buttonTitle;
    
    public SettingsPageModel()
    {
        InitAccountOrServerData();
        // Set after InitAccountOrServerData, which touches no guarded setter, and before the
        // cached values are assigned.
        onLoading = true;
        // The service is resolved from the app-wide service provider rather than injected, and the
        // null-forgiving operator assumes it is registered.
        _updateFlyoutItemsService = App.ServiceProvider.GetService<IUpdateFlyoutItemsService>()!;
        IsNotDatalogic = !Utils.IsDatalogicDevice();
        InitializeCachedData();
    }

    private void InitializeCachedData()
    {
        MustShowIntermediateConfirmationPage = App.settingsData.MustShowIntermediateConfirmationPage;
        // The camera choice is stored as a bool but shown as a segment index: true maps to the
        // back-camera index, false to the front one.
        CameraSelectedIndex = App.settingsData.IsBackCameraEnabledFirst ? (int)CameraType.Back : (int)CameraType.Front;
        IsAlwaysOnDisplayStatus = App.settingsData.AlwaysOnDisplay;
        IsWarningSoundEnabled = App.settingsData.IsWarningSoundEnabled;
        IsQuickModeEnabled = App.settingsData.IsQuickModeEnabled;
        Device3ModeTypeSelectedIndex = (int)App.settingsData.Device3ModeType;
        // LanguageSelectedIndex compares before assigning, so a cached 0 equals the field's
        // default and raises no notification. The guard also keeps this load from switching the
        // culture.
        LanguageSelectedIndex = App.settingsData.SelectedLanguage;
        CameraViewType = App.settingsData.CameraViewType;
        // From here on, setter calls count as user edits and are persisted into App.settingsData.
        onLoading = false;
    }

    public override Task OnDisappearing()
    {
        // Edits made on this page exist only in the in-memory App.settingsData until this point,
        // where the object is passed to the start-up service.
        App.startUpApplicationService.AddSettingsData(App.settingsData);
        // The flyout is rebuilt from the new settings; if the Shell's binding context is not a
        // FlyoutMasterPageModel, the service receives null.
        _updateFlyoutItemsService.InitializeFlyoutItems(Shell.Current.BindingContext as FlyoutMasterPageModel);
        _updateFlyoutItemsService.InitializeHeaderSection(Shell.Current.BindingContext as FlyoutMasterPageModel);
        return base.OnDisappearing();
    }

    private void UpdateLanguage()
    {
        // Toggles rather than reading the selected index: a current Greek culture switches to
        // en-US, and anything else switches to el-GR. With two languages, each real change of
        // index flips to the other one.
        var culture = AppResources.Culture.TwoLetterISOLanguageName.Equals("el", StringComparison.InvariantCultureIgnoreCase)
        ? new CultureInfo("en-US")
        : new CultureInfo("el-GR"); 

        LocalizationResourceManager.Instance.SetCulture(culture);
    }

    public void InitAccountOrServerData()
    {
        // Fills the label and the value shown under it; other login types leave both unset.
        switch (App.loginType)
        {
            case LoginType.SSO:
                LoggedInUsernameOrEmail = App.profile?.Email;
                ButtonTitle = AppResources.AccountEmail ?? "";
                break;
            case LoginType.OnPremise:
                LoggedInUsernameOrEmail = App.serverData?.EndPoint;
                ButtonTitle = AppResources.ServerAddress ?? "";
                break;
        }
    }

    public bool IsNotDatalogic { get; set; }

    public int CameraViewType
    {
        get => _cameraViewType;
        set
        {
            _cameraViewType = value;
            OnPropertyChanged(nameof(CameraViewType));
            // The setters below share this pattern: the field and the binding always update, but
            // App.settingsData changes only outside loading.
            if (!onLoading)
                App.settingsData.CameraViewType = _cameraViewType;
        }
    }

    public bool MustShowIntermediateConfirmationPage
    {
        get => _mustShowIntermediateConfirmationPage;
        set
        {
            _mustShowIntermediateConfirmationPage = value;
            OnPropertyChanged(nameof(MustShowIntermediateConfirmationPage));
            if (!onLoading)
                App.settingsData.MustShowIntermediateConfirmationPage = _mustShowIntermediateConfirmationPage;
        }
    }

    public int LanguageSelectedIndex
    {
        get => _languageSelectedIndex;
        set
        {
            // Reassigning the same index is ignored, so selecting the current language does not
            // flip the culture in UpdateLanguage.
            if (_languageSelectedIndex != value)
            {
                _languageSelectedIndex = value;
                OnPropertyChanged(nameof(LanguageSelectedIndex));
                if (!onLoading)
                {
                    App.settingsData.SelectedLanguage = value;
                    UpdateLanguage();
                    // Runs after the culture switch so the rebuilt segment labels pick up the new
                    // language strings.
                    UpdateSegmentedControlsChoicesForTranslation();
                }
            }
        }
    }

    private void UpdateSegmentedControlsChoicesForTranslation()
    {
        // Each of these getters builds a new list from AppResources, so notifying them makes the
        // bound segmented controls read the translated labels again.
        OnPropertyChanged(nameof(Languages));
        OnPropertyChanged(nameof(Cameras));
        OnPropertyChanged(nameof(ThreeModeTypeSelections));
        OnPropertyChanged(nameof(CameraViews));
    }

    public int CameraSelectedIndex
    {
        get => _cameraSelectedIndex;
        set
        {
            if (_cameraSelectedIndex != value)
            {
                _cameraSelectedIndex = value;
                OnPropertyChanged(nameof(CameraSelectedIndex));
                if (!onLoading)
                    App.settingsData.IsBackCameraEnabledFirst = value == (int)CameraType.Back;
            }
        }
    }

    public int Device3ModeTypeSelectedIndex
    {
        get => _device3ModeTypeSelectedIndex;
        set
        {
            if (_device3ModeTypeSelectedIndex != value)
            {
                _device3ModeTypeSelectedIndex = value;
                OnPropertyChanged(nameof(Device3ModeTypeSelectedIndex));
                if (!onLoading)
                    App.settingsData.Device3ModeType = (Device3ModeType)value;
            }
        }
    }

    public bool IsAlwaysOnDisplayStatus
    {
        get => _isAlwaysOnDisplayStatus;
        set
        {
            _isAlwaysOnDisplayStatus = value;
            OnPropertyChanged(nameof(IsAlwaysOnDisplayStatus));
            if (!onLoading)
                ChangeAlwaysOnDisplayStatus(value);
        }
    }

    private void ChangeAlwaysOnDisplayStatus(bool isAlwaysOnDisplay)
    {
        App.settingsData.AlwaysOnDisplay = isAlwaysOnDisplay;

        // Applies the setting to the device immediately. During loading this step is skipped, so
        // the cached value alone does not turn keep-on here.
        DeviceDisplay.KeepScreenOn = isAlwaysOnDisplay;
    }

    public bool IsWarningSoundEnabled
    {
        get => _isWarningSoundEnabled;
        set
        {
            _isWarningSoundEnabled = value;
            OnPropertyChanged(nameof(IsWarningSoundEnabled));
            if (!onLoading)
                App.settingsData.IsWarningSoundEnabled = _isWarningSoundEnabled;
        }
    }

    public bool IsQuickModeEnabled
    {
        get => _isQuickModeEnabled;
        set
        {
            _isQuickModeEnabled = value;
            OnPropertyChanged(nameof(IsQuickModeEnabled));
            if (!onLoading)
                App.settingsData.IsQuickModeEnabled = _isQuickModeEnabled;
        }
    }

    public ObservableCollection<string> Languages
    {
        // The list is rebuilt on every read, which overwrites any list given to the setter, so the
        // labels follow the current AppResources culture. Index 0 is Greek and index 1 is English.
        get => _languages = new ObservableCollection<string> { AppResources.Greek, AppResources.English };
        set
        {
            if (_languages != value)
            {
                _languages = value;
                OnPropertyChanged(nameof(Languages));
            }
        }
    }

    public ObservableCollection<string> Cameras
    {
        get => _cameras = new ObservableCollection<string> { AppResources.Back, AppResources.Front };
        set
        {
            if (_cameras != value)
            {
                _cameras = value;
                OnPropertyChanged(nameof(Cameras));
            }
        }
    }

    public ObservableCollection<string> ThreeModeTypeSelections
    {
        get => _threeModeTypeSelections = new ObservableCollection<string> { AppResources.Both, AppResources.Login, AppResources.Exit };
        set
        {
            if (_threeModeTypeSelections != value)
            {
                _threeModeTypeSelections = value;
                OnPropertyChanged(nameof(ThreeModeTypeSelections));
            }
        }
    }

    public ObservableCollection<string> CameraViews
    {
        get => _cameraViews = new ObservableCollection<string>
        {
            AppResources.Option1,
            AppResources.Option2
        };
        set
        {
            if (_cameraViews != value)
            {
                _cameraViews = value;
                OnPropertyChanged(nameof(CameraViews));
            }
        }
    }

    [RelayCommand]
    private async Task NavigateToProfileDetailsPage() => await Navigation.NavigateTo(nameof(ProfileDetailsPage));

    [RelayCommand]
    private void OpenSettingInfo(SettingInfoBtnParameter settingInfoBtnParameter)
    {
        string title = string.Empty;
        string message = string.Empty;

        switch (settingInfoBtnParameter)
        {
            case SettingInfoBtnParameter.AlwaysOn:
                title = AppResources.ScreenAlwaysOn;
                message = AppResources.AlwaysOnInfo;
                break;
            case SettingInfoBtnParameter.QuickMode:
                // A literal title, unlike the resource-backed ones, so it reads the same in both
                // languages.
                title = "Quick mode";
                message = AppResources.QuickModeInfo;
                break;
            case SettingInfoBtnParameter.WarningSound:
                title = AppResources.WarningSound;
                message = AppResources.WarningSoundInfo;
                break;
            case SettingInfoBtnParameter.ConfirmationPage:
                title = AppResources.PossibilityOfCancellation;
                message = AppResources.ConfirmationPageInfo;
                break;
            case SettingInfoBtnParameter.LanguageSelection:
                title = AppResources.LanguageSelection;
                message = AppResources.LanguageSelectionInfo;
                break;
            case SettingInfoBtnParameter.DefaultCamera:
                title = AppResources.DefaultCamera;
                message = AppResources.DefaultCameraInfo;
                break;
            case SettingInfoBtnParameter.CameraViewType:
                title = "QR Code Scanner";
                message = AppResources.CameraViewTypeInfo;
                break;
            case SettingInfoBtnParameter.DeviceType:
                title = AppResources.DeviceType;
                message = AppResources.DeviceTypeInfo;
                break;
            default:
                message = "Unknown setting.";
                break;
        }

        // The alert is not awaited, so the command returns while the alert is still open. An
        // unmatched parameter shows an empty title with a fixed English message.
        Application.Current.MainPage.DisplayAlert(title, message, AppResources.Okay);
    }
}
