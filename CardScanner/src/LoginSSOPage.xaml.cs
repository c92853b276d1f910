/*
 * Code-behind for the SSO login page: it binds the injected view model and turns on the iOS safe
 * area. A tap on the page hides the soft keyboard of the email or password entry. Focus on the
 * password entry restyles the border around the show-password button. On iOS the main content can
 * slide up 120 units in landscape and back to zero, each over 50 ms.
 */
using CardScanner.CustomControls;
using CardScanner.ViewModels;
using CommunityToolkit.Maui.Core.Platform;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using TinyMvvm;

namespace CardScanner;

public partial class LoginSSOPage : TinyView
{
    private LoginSSOPageModel _viewModel;


    public LoginSSOPage(LoginSSOPageModel loginSSOPageModel)
    {
        InitializeComponent();
        _viewModel = loginSSOPageModel;
        this.BindingContext = _viewModel;

        On<iOS>().SetUseSafeArea(true);

    }

    /// <summary>
    /// CloseSoftKeyboard_Tapped
    ///  To close the keyboard when anythink else from the page is tapped.
    /// </summary>
    private async void CloseSoftKeyboard_Tapped(object sender, TappedEventArgs e)
    {
        // The tap gesture on the page hides the keyboard of whichever entry reports it as showing.
        if (email.IsSoftKeyboardShowing())
        {
            await email.HideKeyboardAsync();
        }
        else if (password.IsSoftKeyboardShowing())
        {
            // Only one entry is handled per tap, and password is checked only when the email
            // keyboard is not reported as showing.
            await password.HideKeyboardAsync();
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // This runs on every appearance: the logo shifts 8 units right when App.IsJOYADevice is
        // set and goes back to zero otherwise.
        imgTopLogo.Margin = App.IsJOYADevice ? new Thickness(8, 0, 0, 0) : new Thickness(0, 0, 0, 0);
    }

    private void ResizeContentWithKeyboardOn()
    {
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            // In portrait the content stays where it is.
            if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
            {
                mainContent.TranslateTo(0, -120, 50);
            }
        }
    }

    private void ResizeContentWithKeyboardOff()
    {
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            mainContent.TranslateTo(0, 0, 50);
        }
    }

    private void email_Focused(object sender, FocusEventArgs e)
    {
    }

    private void email_Unfocused(object sender, FocusEventArgs e)
    {
    }

    private void password_Focused(object sender, FocusEventArgs e)
    {
        showPassBtnBorder.BorderThickness = new Thickness(0, 0, 0, 3);
        // While focused, the border is a thicker 3-unit bottom line in the "btnBlue" app resource,
        // and the cast expects that key to hold a Color.
        App.Current.Resources.TryGetValue("btnBlue", out var res);
        showPassBtnBorder.BorderColor = (Color)res;
    }

    private void password_Unfocused(object sender, FocusEventArgs e)
    {
        // Unfocused, it returns to a 2-unit grey bottom line.
        showPassBtnBorder.BorderThickness = new Thickness(0, 0, 0, 2);
        showPassBtnBorder.BorderColor = Colors.Grey;
    }
}
