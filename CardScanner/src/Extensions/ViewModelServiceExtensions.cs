/*
 * Registers the page models with the dependency-injection container. FlyoutMasterPageModel is a
 * singleton, so one instance and its state serve the whole app. All the others are transient, so
 * each navigation or resolution gets a new page model with no state left over from earlier use.
 */
using CardScanner.ViewModels;

namespace CardScanner.Extensions;

public static class ViewModelServiceExtensions
    {
        /// <summary>
        /// Returns the same builder so that this call can be chained with the other Configure
        /// extensions.
        /// </summary>
        public static MauiAppBuilder ConfigureViewModels(this MauiAppBuilder builder)
        {
            builder.Services.AddTransient<AppShellPageModel>();
            builder.Services.AddTransient<ViewModels.Login.LoaderPageModel>();
            builder.Services.AddTransient<LoginSelectionTypePageModel>();
            builder.Services.AddTransient<LoginSSOPageModel>();
            builder.Services.AddTransient<LoginOnPremisePageModel>();
            builder.Services.AddTransient<OTPPageModel>();
            
            // Singleton: the flyout keeps a single page model, and anything it holds stays in
            // place while other pages are created and discarded.
            builder.Services.AddSingleton<FlyoutMasterPageModel>();
            builder.Services.AddTransient<MainPageModel>();
            builder.Services.AddTransient<ScanNewQRCodePageModel>();
            builder.Services.AddTransient<CheckInOutConfirmationPageModel>();
            builder.Services.AddTransient<QRCodeResultPageModel>();
            builder.Services.AddTransient<AlertPageModel>();
            builder.Services.AddTransient<StatementsHistoryPageModel>();
            builder.Services.AddTransient<PinPageModel>();
            builder.Services.AddTransient<PinLoginCredentialsConfirmationPageModel>();
            builder.Services.AddTransient<ApplicationPinManagementPageModel>();
            builder.Services.AddTransient<SettingsPageModel>();
            builder.Services.AddTransient<ProfileDetailsPageModel>();
            builder.Services.AddTransient<SupportPageModel>();
            // The popup page models are also transient, so every popup that is shown gets new
            // state.
            builder.Services.AddTransient<CustomActionSheetPopupPageModel>();
            builder.Services.AddTransient<StatementsPageInfosPopupPageModel>();
            builder.Services.AddTransient<UsageInstructionsPopupPageModel>();
            builder.Services.AddTransient<CustomPopupPageModel>();
            return builder;
        }
    }
