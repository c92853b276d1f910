/*
 * Route-based navigation: push a route with optional parameters, pop, or initialize, all
 * asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;


namespace CardScanner.Services.Navigation
{
    public interface INavigationRouteService
    {
        Task PopAsync();
        Task NavigateToAsync(string route, IDictionary<string, object> routeParameters = null);
        Task InitializeAsync();
    }
}
