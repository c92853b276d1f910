using CardScanner.Models.LocalStorage;
using Microsoft.Extensions.DependencyInjection;

namespace CardScanner.Services.Navigation;

public class NavigationRouteService : INavigationRouteService
{
    public NavigationRouteService()
    { }

    /// <summary>
    /// As we check later on 
    /// The current App.Settings.Endpoints might not good for a future kind of restore
    /// </summary>
    /// <returns></returns>
    public Task InitializeAsync()
    {
        // The user goes to the main shell if an endpoint is stored and either an access token or a
        // refresh token is present. Otherwise the user goes to the login page.
        if (App.serverData != null && !string.IsNullOrEmpty(App.serverData.EndPoint)
            && ((App.tokenData != null && !string.IsNullOrEmpty(App.tokenData.Token)) || (App.tokenData != null && !string.IsNullOrEmpty(App.tokenData.JwtRefreshToken))))
        {
            // The returned task ends after the company lookup; the continuation may run off the
            // UI thread, so MainPage is set on the main thread.
            return Task.Run(async () =>
            {
                return App.CompanyView = await App.dbStoreCompanyView.GetUniqueCompany();
            }).ContinueWith(t =>
            {
                // The shell opens only when the company was loaded.
                if (t.IsCompletedSuccessfully)
                {
                    MainThread.BeginInvokeOnMainThread(() => App.Current!.MainPage = new AppShell());
                }
            });
        }
        else
        {
            var loginPage = App.ServiceProvider.GetService<LoginSelectionTypePage>()!;
            Application.Current!.MainPage = new NavigationPage(loginPage);
        }
        return Task.FromResult(true);
    }

    public Task NavigateToAsync(string route, IDictionary<string, object> routeParameters = null)
    {
        ShellNavigationState state = new ShellNavigationState(route);
        if (routeParameters == null)
            return Shell.Current.GoToAsync(state);
        else
            return Shell.Current.GoToAsync(state, routeParameters);
    }

    /// <summary>
    /// ".." pops one level in Shell navigation, so this only works once the shell is the current
    /// page.
    /// </summary>
    public Task PopAsync()
    {
        return Shell.Current.GoToAsync("..");
    }
}
