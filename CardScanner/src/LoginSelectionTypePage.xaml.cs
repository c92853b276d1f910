/*
 * Code-behind for the login-type selection page: it binds the injected view model, enables the iOS
 * safe area and has the theme service set this page's status bar colour.
 */
using CardScanner.Services.Theme;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using TinyMvvm;

namespace CardScanner;

public partial class LoginSelectionTypePage : TinyView
{
    private LoginSelectionTypePageModel _viewModel;
    private readonly IThemeHR _themeHR;

    public LoginSelectionTypePage(LoginSelectionTypePageModel loginSelectionTypePageModel, IThemeHR themeHR)
    {
        InitializeComponent();
        _viewModel = loginSelectionTypePageModel;
        _themeHR = themeHR;
        BindingContext = _viewModel;
        this.On<iOS>().SetUseSafeArea(true);

        _themeHR.SetStatusBarColor(this);

    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // The field follows a replaced binding context and becomes null if that context is another
        // type.
        _viewModel = BindingContext as LoginSelectionTypePageModel;
    }
}
