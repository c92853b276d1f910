/*
 * Shell that registers page routes, then uses the app-wide service provider to fetch the flyout
 * page model and a service that fills the model's menu items and header. The model then becomes
 * the shell's binding context, and the flyout shows content taken from a new FlyoutMasterPage. The
 * provider field must be set before the flyout setup reads it.
 */
using Microsoft.Extensions.DependencyInjection;

namespace CardScanner;

public partial class AppShell : Shell
{
    private readonly IServiceProvider _serviceProvider;
    private FlyoutMasterPageModel _viewModel;
    public AppShell()
    {
        InitializeComponent();
        SetupAppShellRoutes();
        // App.ServiceProvider is assigned in CreateMauiApp only after the builder is built, so a
        // shell created before that gets null here.
        _serviceProvider = App.ServiceProvider; // Retrieve from App
        SetupFlyoutContentAndInitializePageModel();
    }

    protected override void OnParentSet()
    {
        base.OnParentSet();
    }

    private void SetupFlyoutContentAndInitializePageModel()
    {
        _viewModel = _serviceProvider.GetService<FlyoutMasterPageModel>();
        // The model is a singleton, so a shell made after a new login refills its menu and header.
        var updateFlyoutItemsService = _serviceProvider.GetService<Services.InitFlyoutItems.IUpdateFlyoutItemsService>();
        // The items and header are filled before the binding context is set, so bindings read the
        // filled values when they first attach.
        updateFlyoutItemsService.InitializeFlyoutItems(_viewModel);
        updateFlyoutItemsService.InitializeHeaderSection(_viewModel);
        this.BindingContext = _viewModel;

        // Set the flyout content view with the view-model bind context from dependency injection.
        var master = new FlyoutMasterPage();
        // Only the page's Content is kept and moved into the shell's flyout view.
        flyoutContentView.Content = master.Content;
    }

    void SetupAppShellRoutes()
    {
        // Each route key is the page's class name, so renaming a page changes the string used to
        // navigate to it.
        Routing.RegisterRoute(nameof(LoaderPage), typeof(LoaderPage));
        Routing.RegisterRoute(nameof(LoginOnPremisePage), typeof(LoginOnPremisePage));
        Routing.RegisterRoute(nameof(LoginSSOPage), typeof(LoginSSOPage));
        Routing.RegisterRoute(nameof(LoginSelectionTypePage), typeof(LoginSelectionTypePage));
        Routing.RegisterRoute(nameof(OTPPage), typeof(OTPPage));
        Routing.RegisterRoute(nameof(ScanNewQRCodePage), typeof(ScanNewQRCodePage));
        Routing.RegisterRoute(nameof(CheckInOutConfirmationPage), typeof(CheckInOutConfirmationPage));
        Routing.RegisterRoute(nameof(QRCodeResultPage), typeof(QRCodeResultPage));
        Routing.RegisterRoute(nameof(AlertPage), typeof(AlertPage));
        // This route is a literal path, not a type name, so callers must navigate with this exact
        // string.
        Routing.RegisterRoute("//MainPage/ScanNewQRCodeWithNativePage", typeof(ScanNewQRCodeWithNativePage));
        Routing.RegisterRoute(nameof(StatementsHistoryPage), typeof(StatementsHistoryPage));
        Routing.RegisterRoute(nameof(PinPage), typeof(PinPage));
        Routing.RegisterRoute(nameof(PinLoginCredentialsConfirmationPage), typeof(PinLoginCredentialsConfirmationPage));
        Routing.RegisterRoute(nameof(ApplicationPinManagementPage), typeof(ApplicationPinManagementPage));
        Routing.RegisterRoute(nameof(SettingsPage), typeof(SettingsPage));
        Routing.RegisterRoute(nameof(ProfileDetailsPage), typeof(ProfileDetailsPage));
        Routing.RegisterRoute(nameof(SupportPage), typeof(SupportPage));
        Routing.RegisterRoute(nameof(CustomActionSheetPopupPage), typeof(CustomActionSheetPopupPage));
    }
}
