/*
 * Backs the support page: it shows the app's version, offers two commands that open the store
 * listing of a remote-support app on Android or iOS, and hands log sending to the injected log
 * service.
 */
namespace CardScanner
{
    #region Using
    using CardScanner.Resources.Languages;
    using CardScanner.Services.Functional;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using Microsoft.Maui.ApplicationModel;
    using Microsoft.Maui.Devices;
    using System.Threading.Tasks;
    #endregion

    public partial class SupportPageModel : BaseHRPageModel
    {
        [ObservableProperty]
        string applicationVersionNumber;

        [ObservableProperty]
        double landscapeWidthForSupportPage = App.fullLandscapeWidth * 0.85;

        public string VersionInsfos { get; set; }


        readonly IGetLogService _getLogService;

        public SupportPageModel(IGetLogService getLogService)
        {
            _getLogService = getLogService;
        }

        public override Task Initialize()
        {
            // Read from the platform's version tracking each time the page initializes.
            ApplicationVersionNumber = VersionTracking.CurrentVersion;

            return base.Initialize();
        }

        [RelayCommand]
        void OpenAnyDesk()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
                OpenAppStorePage("com.anydesk.anydeskandroid");
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
                OpenAppStorePage("1176131273");
        }

        [RelayCommand]
        void OpenTeamViewer()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
                OpenAppStorePage("com.teamviewer.teamviewer.market.mobile");
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
                OpenAppStorePage("692035811");
        }

        [RelayCommand]
        void SendLogs() => _getLogService.SendLogs();

        /// <summary>
        /// Builds a Google Play link from a package id on Android or an App Store link from a
        /// numeric id on iOS; other platforms do nothing. Being async void, its callers do not wait
        /// for the launch to finish.
        /// </summary>
        async void OpenAppStorePage(string appId)
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
                await Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=" + appId));
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
                await Launcher.OpenAsync(new Uri("https://apps.apple.com/us/app/id" + appId));
        }
    }
}
