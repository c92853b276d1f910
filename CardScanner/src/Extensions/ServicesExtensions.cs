/*
 * Registers the app's services with the MAUI dependency-injection container in one builder
 * extension, which returns the builder so other configuration calls can be chained. Navigation,
 * local database, startup, theme and flyout services are singletons, so every consumer shares one
 * instance and its state for the app's lifetime. Storage, REST, API, login, check-in/out, audio,
 * email and sync services are transient, so each resolution builds a new object. The final
 * registration adds a job to MAUI's startup initialisation.
 */
using Microsoft.Extensions.DependencyInjection;

using CardScanner.Platforms;

using CardScanner.Services;
using CardScanner.Services.SyncDataService;
using CardScanner.Services.RestFactory;
using CardScanner.Services.Kronos;
using CardScanner.Services.SmartErganiApi;
using CardScanner.Services.Navigation;
using CardScanner.Services.Theme;
using CardScanner.Services.Functional;
using CardScanner.Services.Login;
using CardScanner.Services.InOutService;
using CardScanner.Services.Storage;
using CardScanner.Services.Storage.Factory;
using CardScanner.Services.Storage.ApplicationPinStorage;
using CardScanner.Services.Storage.ProfileStorage;
using CardScanner.Services.Storage.CompanyViewStorage;
using CardScanner.Services.PinManagement;
using CardScanner.Services.CheckApiConnectivityService;
using CardScanner.Services.InitAppService;
using CardScanner.Models.LocalStorage;
using CardScanner.Services.InitFlyoutItems;
using CardScanner.Services.EmailService;
using CardScanner.Workers;
using IDatabase = CardScanner.Services.IDatabase;
using Database = CardScanner.Platforms.Database;

namespace CardScanner.Extensions;

public static class ServicesExtensions
    {
        /// <summary>
        /// Only registers types and creates nothing, so the order of these calls does not matter
        /// for services registered once.
        /// </summary>
        public static MauiAppBuilder ConfigureMyServices(this MauiAppBuilder builder)
        {
            builder.Services.AddSingleton<INavigationRouteService, NavigationRouteService>();
            // Local Database
            builder.Services.AddSingleton<ILocalDatabaseService, LocalDatabaseService>();
            // Because these are singletons, the container creates each one on first request and
            // then hands that same instance to every consumer.
            builder.Services.AddSingleton<IDBStorage, DBStorage>();
            builder.Services.AddSingleton<IDatabase, Database>();

            builder.Services.AddSingleton<IStartUpApplicationService, StartUpApplicationService>();

            builder.Services.AddSingleton<IThemeHR, ThemeHR>();

            builder.Services.AddSingleton<IUpdateFlyoutItemsService, UpdateFlyoutItemsService>();

            // Transient, so each class that takes an IRestClient gets its own instance and shares
            // no client state with others.
            builder.Services.AddTransient<IRestClient, RestClient>();
            // Storage services are bound through closed generic interfaces, so a consumer must ask
            // for the exact model type, such as IProfileStorage<Profile>, to resolve them.
            builder.Services.AddTransient<IProfileStorage<Profile>, ProfileStorage>();
            builder.Services.AddTransient<IKronosService, KronosService>();

            builder.Services.AddTransient<ISmartErganiService, SmartErganiService>();
            builder.Services.AddTransient<ICompanyViewStorage<CompanyView>, CompanyViewStorage>();
            builder.Services.AddTransient<IDBStoreCheckInsOut<CheckInOutLog>, CheckInOutStorage>();
            builder.Services.AddTransient<IApplicationPinStorage<ApplicationPin>, ApplicationPinStorage>();
            builder.Services.AddTransient<IAudioService, AudioService>();
            builder.Services.AddTransient<IFileService, FileService>();
            builder.Services.AddTransient<IDatabase, Database>();
            builder.Services.AddTransient<ILogoService, LogoService>();
            builder.Services.AddTransient<IApplicationPinService, ApplicationPinService>();

            builder.Services.AddTransient<IPlaySoundService, PlaySoundService>();
            builder.Services.AddTransient<IGetLogService, GetLogService>();
            builder.Services.AddTransient<ISendEmailService, SendEmailService>();

            builder.Services.AddTransient<ILoginSSOService, LoginSSOService>();
            builder.Services.AddTransient<ILoginOnPremiseService, LoginOnPremiseService>();
            builder.Services.AddTransient<ICheckInOutService, CheckInOutService>();
            builder.Services.AddTransient<ICheckApiConnectivityService, CheckApiConnectivityService>();

            builder.Services.AddTransient<ISyncService, SyncService>();

            // MAUI calls Initialize on every registered IMauiInitializeService while it builds the
            // app, so SyncDataJob runs at startup without any page requesting it.
            builder.Services.AddTransient<IMauiInitializeService, SyncDataJob>();

            return builder;
        }
    }
