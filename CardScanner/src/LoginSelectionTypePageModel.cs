/*
 * View model for the login-type selection page: it shows the app's current version and checks
 * camera permission whenever the page appears. Its two commands resolve the SSO or on-premise
 * login page from the service provider and push it onto the main page's navigation stack.
 */
using System.Diagnostics.CodeAnalysis;
using CardScanner.Resources.Languages;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Xaml;

namespace CardScanner;

public partial class LoginSelectionTypePageModel : BaseHRPageModel
{
    [ObservableProperty]
    [NotNull]
    private string applicationVersionNumber;

    public LoginSelectionTypePageModel()
    {
        ApplicationVersionNumber = VersionTracking.CurrentVersion;
    }

    public override Task OnAppearing()
    {
        // The async status check runs on a thread-pool task and is waited on synchronously, so the
        // status is known before the method goes on.
        PermissionStatus checkPermission = Task.Run(async () => await Permissions.CheckStatusAsync<Permissions.Camera>()).Result;
        if (checkPermission != PermissionStatus.Granted)
        {
            try
            {
                // RequestCameraPermission is async void and is not awaited, so this catch only
                // sees exceptions thrown before its first await.
                RequestCameraPermission();
            }
            catch (Exception)
            {
            }
        }

        return base.OnAppearing();
    }

    [RelayCommand]
    private async Task NavigateToLoginSSOPage()
    {
        LoginSSOPage loginPage = App.ServiceProvider.GetService<LoginSSOPage>();
        await Application.Current.MainPage.Navigation.PushAsync(loginPage);
    }

    [RelayCommand]
    private async Task NavigateToLoginOnPremisePage()
    {
        LoginOnPremisePage loginOnPremisePage = App.ServiceProvider.GetService<LoginOnPremisePage>();
        await Application.Current.MainPage.Navigation.PushAsync(loginOnPremisePage);
    }

    private async void RequestCameraPermission()
    {
        PermissionStatus requestPermission = await Permissions.RequestAsync<Permissions.Camera>();
        if (requestPermission != PermissionStatus.Granted)
        {
            // On refusal the user chooses: Try Again asks again by calling this method
            // recursively, and Cancel quits the application.
            var shouldTryAgain = await Application.Current.MainPage.DisplayAlert(AppResources.Caution, AppResources.CameraRightInfo, AppResources.TryAgain, AppResources.Cancel);

            if (shouldTryAgain)
                RequestCameraPermission();
            else
                Application.Current.Quit();
        }
    }
}
