/*
 * Popup page for a custom action sheet. The constructor binds it to the given view model, and
 * binding it fills the field the tap handlers use. Taps on list items and on the close icon are
 * handed to that model. On tablets, each size change checks the display orientation and, when it
 * has changed, recomputes a width in device-independent units.
 */
using HRMobileAPIs.DTO.SmartErgani;
using Mopups.Pages;
using CardScanner.Models.LocalStorage;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace CardScanner;

public partial class CustomActionSheetPopupPage : PopupPage
{
    CustomActionSheetPopupPageModel viewModel;

    DisplayOrientation _orientation;
    double _width;
    /// <summary>
    /// Filled by OnBindingContextChanged, so it follows whatever BindingContext holds; it is null
    /// if the context is not this model type.
    /// </summary>
    CustomActionSheetPopupPageModel _viewModel;


    public CustomActionSheetPopupPage
        (CustomActionSheetPopupPageModel customActionSheetPopupPageModel)
    {
        InitializeComponent();

        SizeChanged += OnSizeChanged;

        viewModel = customActionSheetPopupPageModel;
        // Setting BindingContext runs OnBindingContextChanged, which fills _viewModel before any
        // tap can arrive.
        BindingContext = viewModel;
        // Lets the popup content extend into the iOS safe-area insets.
        On<iOS>().SetUseSafeArea(false);
    }
    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        _viewModel = BindingContext as CustomActionSheetPopupPageModel;
    }

    private void OnItemSelect_Tapped(object sender, TappedEventArgs e)
    {
        // e.Parameter is the tapped item from CommandParameter="{Binding .}". Only the two known
        // types are handed on; other types are ignored.
        if (e.Parameter is SubscriptionData)
        {
            _viewModel.OnItemSelect(e.Parameter);
        }
        if (e.Parameter is Branch)
        {
            _viewModel.OnItemSelect(e.Parameter);
        }
    }

    private async void CloseIcon_Tapped(object sender, EventArgs e)
    {
        await _viewModel.CloseCustomActionSheetPopup();
    }
    private void OnSizeChanged(object sender, EventArgs e)
    {
        if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
        {
            // _orientation starts at the enum default, so the first size change on a tablet runs
            // one of the setup methods.
            if (_orientation != DeviceDisplay.MainDisplayInfo.Orientation)
            {
                _orientation = DeviceDisplay.MainDisplayInfo.Orientation;
                if (_orientation == DisplayOrientation.Portrait)
                {
                    SetupDeviceForPortraitOrientation();
                }
                else
                {
                    SetupDeviceForLandscapeOrientation();
                }
            }
        }
    }

    void SetupDeviceForPortraitOrientation()
    {
        if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
        {
            // Converts pixels to device-independent units, e.g. 1536 px at density 2 gives 768.
            _width = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
        }
    }
    void SetupDeviceForLandscapeOrientation()
    {
        _width = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
    }


}
