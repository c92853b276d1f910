// Stand-in for TinyMvvm.Maui's TinyApplication: an Application that runs Initialize() before the
// derived constructor's body and tells the current page's TinyViewModel when the app sleeps or resumes.
namespace TinyMvvm;

public class TinyApplication : Application
{
    public TinyApplication()
    {
        // Runs inline: whatever Initialize does before its first real await is done when the
        // derived constructor body starts.
        var init = Initialize();
        if (!init.IsCompleted && SynchronizationContext.Current is null)
            init.GetAwaiter().GetResult();
    }

    protected virtual Task Initialize() => Task.CompletedTask;

    protected override Window CreateWindow(IActivationState activationState)
    {
        var window = base.CreateWindow(activationState);
        window.Stopped += async (s, e) => { if (CurrentModel() is { } vm) await vm.OnApplicationSleep(); };
        window.Resumed += async (s, e) => { if (CurrentModel() is { } vm) await vm.OnApplicationResume(); };
        return window;
    }

    static TinyViewModel CurrentModel() => TinyNavigation.CurrentPage()?.BindingContext as TinyViewModel;
}
