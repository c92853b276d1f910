/*
 * Starts the app. It reads the stored login type, measures the screen and sets device flags. It
 * then opens the local database and loads the company view, profile, settings, server and token
 * data into static fields that other code reads. For OnPremise and SSO logins the constructor does
 * this loading synchronously and shows AppShell. For other login types a loader page is shown
 * while OnStart loads in the background, then picks the login selection page or AppShell on the UI
 * thread, depending on whether a session is stored.
 */
using CardScanner.Helpers;
using CardScanner.Models.Entities;
using CardScanner.Models.LocalStorage;
using CardScanner.Services.Storage.CompanyViewStorage;
using CardScanner.Services.Storage.ProfileStorage;
using CardScanner.Utilities;
using System.Threading.Tasks;
using CardScanner.Services.Storage.ApplicationPinStorage;
using CardScanner.Services.Theme;
using System;
using System.Diagnostics;
using Microsoft.Maui;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using System.Net;
using System.Net.Http;
using CardScanner.Services.InitAppService;
using CardScanner.Services.Storage.Factory;
using System.Text.Json;
using TinyMvvm;

namespace CardScanner
{
    public partial class App : TinyApplication
    {
        /// <summary>
        /// Reset to false on each Initialize.
        /// </summary>
        public static bool isThereConnectivityProblem;

        public static IServiceProvider ServiceProvider;

        /// <summary>
        /// Read from the "LoginType" preference in Initialize. OnPremise and SSO use the blocking
        /// startup path in the constructor; every other value uses the background path in OnStart.
        /// </summary>
        public static LoginType loginType;

        /// <summary>
        /// Filled by InitProfileToApp and replaced with a new Profile when storage returns null, so
        /// it is non-null once startup loading has finished.
        /// </summary>
        public static Profile profile;

        public static ApplicationPin applicationPin;
        public static CompanyView CompanyView;

        /// <summary>
        /// Resolved from ServiceProvider in InitServices only after the local database has
        /// initialized, so these are null before then.
        /// </summary>
        public static ICompanyViewStorage<CompanyView> dbStoreCompanyView;
        public static IProfileStorage<Profile> profileStorage;
        public static IApplicationPinStorage<ApplicationPin> applicationPinStorage;

        public static IStartUpApplicationService startUpApplicationService;

        public static ApplicationPinEntity StoredApplicationPin;

        public static SettingsData settingsData;

        /// <summary>
        /// Together with serverData, this decides in GetPage whether a stored session lets startup
        /// skip the login selection page.
        /// </summary>
        public static TokenData tokenData;

        public static ServerData serverData;

        public static bool IsJOYADevice;
        public static bool IsPhoneAndUnder1000px;
        public static string HRAPIVersion;

        /// <summary>
        /// 75% of the matching full widths, in device-independent units.
        /// </summary>
        public static double desiredPortraitWidth;
        public static double desiredLandscapeWidth;

        /// <summary>
        /// The portrait width is the shorter screen side and the landscape width the longer one,
        /// both divided by display density, whatever the current orientation.
        /// </summary>
        public static double fullPortraitWidth;
        public static double fullLandscapeWidth;


        public static bool isMfaEnabled;


        private readonly IThemeHR _theme;

        public App(IThemeHR theme)
        {
            

            InitializeComponent();
            _theme = theme;

            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Application.Current.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>(), Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

            // Blocks the constructor until InitServices has finished, so AppShell is built with
            // storage, profile and server data already set.
            if (loginType == LoginType.OnPremise || loginType == LoginType.SSO)
            {
           
                Task.Run(() => InitServices()).Wait();

                MainPage = new AppShell();
            }
            else {
                // Shown while OnStart loads services and chooses the real page.
                MainPage = ServiceProvider.GetService<LoaderPage>();
            }
        }

        public static bool isFirstTime = true;
        /// <summary>
        /// Returns the page to show and a flag that is true when no session was found. The login
        /// selection page is the default. It is swapped for AppShell only when an endpoint is
        /// stored and either an access token or a refresh token exists.
        /// </summary>
        private static Tuple<Page, bool> GetPage()
        {

            bool isColdStart = true;
            Page myPage = ServiceProvider.GetService<LoginSelectionTypePage>();
            if ((serverData != null && !string.IsNullOrEmpty(serverData.EndPoint) && tokenData != null &&
                    (!string.IsNullOrEmpty(tokenData.Token) || !string.IsNullOrEmpty(tokenData.JwtRefreshToken))))
            {
                // Reloads the company view before switching to AppShell. Wait blocks the caller
                // until both the load and the continuation have run.
                Task.Run(async () => CompanyView = await dbStoreCompanyView.GetUniqueCompany())
                    .ContinueWith(t => {
                        if (t.IsCompleted) {
                            myPage = new AppShell();
                            isColdStart = false;
                        }
                    }).Wait();
            }                 
            
            return new Tuple<Page, bool>(myPage, isColdStart);
        }

        protected async override Task Initialize()
        {
            loginType = (LoginType)Preferences.Get("LoginType", 0);
            isThereConnectivityProblem = false;

            InitDeviceScreenDimensions();

            IsJOYADevice = Utils.IsJOYADevice();
            IsPhoneAndUnder1000px = Utils.IsPhoneAndUnder1000px();
                        
            await base.Initialize();
        }

        protected override void OnStart()
        {
            VersionTracking.Track();

            if (loginType != LoginType.OnPremise && loginType != LoginType.SSO)
            {
                Task.Run(() => InitServices())
                    .ContinueWith(t =>
                    {
                        // Page assignment is sent to the UI thread because the continuation runs
                        // on a pool thread.
                        Dispatcher.Dispatch(() =>
                        {
                            if (t.IsCompleted)
                            {
                                var result = GetPage();
                                // A true flag means the login selection page. It is wrapped in a
                                // NavigationPage whose bar uses the BackgroundColor resource, or
                                // white if that resource is absent.
                                if (result.Item2)
                                {
                                    MainPage = new NavigationPage(result.Item1)
                                    {
                                        BarBackgroundColor = Application.Current.Resources.TryGetValue("BackgroundColor", out var resourceBackgroundColor) ? (Color)resourceBackgroundColor : Colors.White,
                                        BarTextColor = Colors.Black
                                    };
                                }
                                else
                                {
                                    MainPage = result.Item1;
                                }
                            }
                        });
                    }, TaskContinuationOptions.OnlyOnRanToCompletion)
                    .ConfigureAwait(true);
            }
                   

            base.OnStart();
        }

        protected override void OnSleep()
        {
            // Detached while asleep and re-attached in OnResume, so the handler is attached once
            // per resume.
            RequestedThemeChanged -= App_RequestedThemeChanged;
        }
        protected override void OnResume()
        {
            // Recolors the status bar on resume, in case the theme changed while the app was in
            // the background.
            _theme?.SetStatusBarColor(MainPage);
            RequestedThemeChanged += App_RequestedThemeChanged;
        }

        private void App_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            Dispatcher.Dispatch(() =>
            {
                _theme?.SetStatusBarColor(MainPage);
            });
        }

        // Event handler for handling unhandled exceptions
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Handle the exception
            Exception ex = e.ExceptionObject as Exception;
            // Logs the message, inner exception and stack trace through Serilog.
            Log.Error(ex, $"CardScanner - Unhandled Exception Message: {ex.Message} " +
                $"-Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
        }

        /// <summary>
        /// Runs synchronously despite returning a Task. It blocks until all loading is done and
        /// then returns a completed task, so callers can rely on the static fields being set when
        /// it returns.
        /// </summary>
        private static Task InitServices()
        {
            _localDatabaseService = ServiceProvider.GetService<ILocalDatabaseService>();

            // The database is initialized first; storage services are resolved only in the
            // continuation. The continuation's async lambda produces a nested task, so Unwrap
            // makes Wait also cover the profile loading.
            Task.Run(() => _localDatabaseService.InitDb())
                .ContinueWith(async t =>
                {
                    if (t != null && t.IsCompleted)
                    {
                        profileStorage = ServiceProvider.GetService<IProfileStorage<Profile>>();
                        startUpApplicationService = ServiceProvider.GetService<IStartUpApplicationService>();
                        applicationPinStorage = ServiceProvider.GetService<IApplicationPinStorage<ApplicationPin>>();
                        dbStoreCompanyView = ServiceProvider.GetService<ICompanyViewStorage<CompanyView>>();
                        CompanyView = await dbStoreCompanyView.GetUniqueCompany();
                        await InitProfileToApp()
                            .ContinueWith(p =>
                            {
                                if (p != null && p.IsCompleted)
                                {
                                    try
                                    {
                                        // Any exception while initializing the stored pin is
                                        // swallowed, so startup continues without it.
                                        PinManagementUtilities.InitializeStoredApplicationPin();
                                    }
                                    catch (Exception) { }
                                }
                            }, TaskContinuationOptions.OnlyOnRanToCompletion);
                    }
                }, TaskContinuationOptions.OnlyOnRanToCompletion)
                .Unwrap().Wait();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Loads profile, settings, server data and token data in that order, blocking on each
        /// call.
        /// </summary>
        private static async Task InitProfileToApp()
        {
            Task.Run(async () => profile = await profileStorage.GetProfileAsync()).Wait();

            Task.Run(async () => settingsData = await startUpApplicationService.GetAndInitAppSettings()).Wait();

            Task.Run(async () => serverData = await startUpApplicationService.GetServerData()).Wait();

            Task.Run(async () => { tokenData = await startUpApplicationService.GetTokenData(); }).Wait();

            // When nothing is stored, a fresh profile is created and then saved by
            // UpdateNewAppProfile.
            if (profile == null)
                profile = new Profile();

            Task.Run(async () => await profileStorage.UpdateNewAppProfile(profile)).Wait();

            // Creates a hash code only if none exists, then sets a fresh one on the profile.
            Task.Run(async () => await profile.CreateHashCodeIfNotExists()).Wait();

            Task.Run(async () => await profile.SetFreshHashCode()).Wait();
            
            // For SSO logins, the stored endpoints are replaced with Constants.ClockingEndPoint
            // whenever they differ from it.
            if (loginType == LoginType.SSO && serverData != null && serverData.EndPoint != Constants.ClockingEndPoint)
                Task.Run(async () => await startUpApplicationService.ReplaceEndPoints(Constants.ClockingEndPoint)).Wait();

            await Task.Delay(10);

        }

        /// <summary>
        /// Example: a 1080 x 2400 pixel screen with density 2.625 gives a full portrait width of
        /// 411.43 and a full landscape width of 914.29. The desired widths are then 308.57 and
        /// 685.71.
        /// </summary>
        private static void InitDeviceScreenDimensions()
        {
            if (DeviceDisplay.Current.MainDisplayInfo.Orientation == DisplayOrientation.Portrait)
            {
                double screenHeight = DeviceDisplay.MainDisplayInfo.Height;
                double screenWidth = DeviceDisplay.MainDisplayInfo.Width;

                fullPortraitWidth = screenWidth > screenHeight ? screenHeight / DeviceDisplay.MainDisplayInfo.Density : screenWidth / DeviceDisplay.MainDisplayInfo.Density;
                fullLandscapeWidth = screenWidth > screenHeight ? screenWidth / DeviceDisplay.MainDisplayInfo.Density : screenHeight / DeviceDisplay.MainDisplayInfo.Density;

            }
            else if (DeviceDisplay.Current.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
            {
                double screenHeight = DeviceDisplay.MainDisplayInfo.Height;
                double screenWidth = DeviceDisplay.MainDisplayInfo.Width;

                // Same result as the portrait branch, reached from the other orientation: the
                // shorter side becomes the portrait width.
                fullPortraitWidth = screenHeight > screenWidth ? screenWidth / DeviceDisplay.MainDisplayInfo.Density : screenHeight / DeviceDisplay.MainDisplayInfo.Density;
                fullLandscapeWidth = screenHeight > screenWidth ? screenHeight / DeviceDisplay.MainDisplayInfo.Density : screenWidth / DeviceDisplay.MainDisplayInfo.Density;
            }

            // If the orientation is neither portrait nor landscape, the full widths keep their
            // earlier values (0 on first run), so the desired widths are 0.
            desiredPortraitWidth = fullPortraitWidth * 0.75;
            desiredLandscapeWidth = fullLandscapeWidth * 0.75;


        }

        /// <summary>
        /// Set by InitServices and used there to initialize the database before any storage service
        /// is resolved.
        /// </summary>
        public static ILocalDatabaseService _localDatabaseService;
    }
}
