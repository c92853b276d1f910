/*
 * Registers the app's pages with the dependency-injection container so they can be built with
 * their dependencies injected. FlyoutMasterPage is a singleton, which matches its singleton page
 * model. Every other page is transient, so each request builds a new view.
 */
using CardScanner.Models;

namespace CardScanner.Extensions;

public static class ViewsServicesExtensions
    {
        public static MauiAppBuilder ConfigureViews(this MauiAppBuilder builder)
        {
            // Transient, so each time the shell is resolved a new AppShell is built.
            builder.Services.AddTransient<AppShell>();
            builder.Services.AddTransient<LoaderPage>();
            builder.Services.AddTransient<LoginSelectionTypePage>();
            builder.Services.AddTransient<LoginSSOPage>();
            builder.Services.AddTransient<LoginOnPremisePage>();
            builder.Services.AddTransient<OTPPage>();
            
            // Singleton, so the flyout's view and its bound page model stay the same objects for
            // the app's lifetime.
            builder.Services.AddSingleton<FlyoutMasterPage>();
            builder.Services.AddTransient<MainPage>();
            builder.Services.AddTransient<ScanNewQRCodePage>();
            builder.Services.AddTransient<ScanNewQRCodeWithNativePage>();
            builder.Services.AddTransient<CheckInOutConfirmationPage>();
            builder.Services.AddTransient<QRCodeResultPage>();
            builder.Services.AddTransient<AlertPage>();
            builder.Services.AddTransient<StatementsHistoryPage>();
            builder.Services.AddTransient<PinPage>();
            builder.Services.AddTransient<PinLoginCredentialsConfirmationPage>();
            builder.Services.AddTransient<ApplicationPinManagementPage>();
            builder.Services.AddTransient<SettingsPage>();
            builder.Services.AddTransient<ProfileDetailsPage>();
            builder.Services.AddTransient<SupportPage>();
            // The popup pages are transient as well, so each popup shown is a new instance.
            builder.Services.AddTransient<CustomActionSheetPopupPage>();
            builder.Services.AddTransient<StatementsPageInfosPopupPage>();
            builder.Services.AddTransient<UsageInstructionsPopupPage>();
            builder.Services.AddTransient<CustomPopupPage>();
            
            return builder;
        }
    }
