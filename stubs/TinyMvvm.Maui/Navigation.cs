// Stand-in for TinyMvvm.Maui's navigation: NavigateTo goes through Shell routes (or the MainPage's
// navigation stack when no Shell is current) and hands the parameter, or null when none was given,
// to the target page's model.
namespace TinyMvvm;

public sealed class TinyNavigation
{
    internal const string ParameterKey = "TinyMvvm.NavigationParameter";

    internal static readonly TinyNavigation Current = new();
    internal static IServiceProvider Services;
    static Pending pending;

    /// <summary>A parameter on its way to the model of the page that a route leads to.</summary>
    internal sealed class Pending(string route, object value)
    {
        public readonly string Target = route.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
        public readonly object Value = value;
        public bool Taken;
    }

    public Task NavigateTo(string route) => Go(route, new Pending(route, null));

    public Task NavigateTo(string route, object parameter) => Go(route, new Pending(route, parameter));

    async Task Go(string route, Pending parameter)
    {
        pending = parameter;
        try
        {
            if (Shell.Current is { } shell)
                await shell.GoToAsync(route, new Dictionary<string, object> { [ParameterKey] = parameter });
            else
                await GoWithoutShell(route);

            // The target page is current now; it gets the parameter if neither Shell nor its
            // appearing has handed it over yet.
            if (CurrentPage()?.BindingContext is TinyViewModel vm)
                await Deliver(parameter, vm);
        }
        finally
        {
            if (pending == parameter)
                pending = null;
        }
    }

    static async Task GoWithoutShell(string route)
    {
        var navigation = Application.Current.MainPage.Navigation;
        var segments = route.Split('/', StringSplitOptions.RemoveEmptyEntries);
        if (segments.All(s => s == ".."))
        {
            foreach (var _ in segments)
                await navigation.PopAsync();
            return;
        }
        var page = (Page)Routing.GetOrCreateContent(segments.Last(), Services);
        await navigation.PushAsync(page);
    }

    internal static async Task Deliver(Pending parameter, TinyViewModel vm)
    {
        if (parameter.Taken)
            return;
        parameter.Taken = true;
        vm.ParameterSet = true;
        vm.NavigationParameter = parameter.Value;
        await vm.OnParameterSet();
    }

    /// <summary>A page that appears while a navigation is on its way takes the parameter if the route
    /// names it, or if the route only goes back ("..").</summary>
    internal static Task DeliverOnAppearing(Page page, TinyViewModel vm)
    {
        var p = pending;
        if (p is null || p.Taken)
            return Task.CompletedTask;
        if (p.Target == ".." || p.Target == page.GetType().Name || p.Target == Routing.GetRoute(page))
            return Deliver(p, vm);
        return Task.CompletedTask;
    }

    /// <summary>The page the user sees: the top modal, else the Shell's or NavigationPage's current page.</summary>
    internal static Page CurrentPage()
    {
        var main = Application.Current?.MainPage;
        if (main is null)
            return null;
        if (main.Navigation.ModalStack.LastOrDefault() is { } modal)
            return modal;
        return main switch
        {
            Shell shell => shell.CurrentPage,
            NavigationPage nav => nav.CurrentPage,
            _ => main,
        };
    }
}
