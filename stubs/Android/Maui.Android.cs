// Stand-in for MAUI's Android layer: MauiApplication builds the MauiApp when the host creates it,
// MauiAppCompatActivity becomes Platform.CurrentActivity, runs the OnPause lifecycle delegates and
// passes an unhandled Back to the window; also the Android lifecycle builder and the resource designer base.
using Android.OS;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.LifecycleEvents;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : global::Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership) { }

        public IServiceProvider Services { get; private set; }

        public IApplication Application { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            Services = CreateMauiApp().Services;
            IPlatformApplication.Current = this;
            Application = Services.GetRequiredService<IApplication>();
            base.OnCreate();
        }
    }

    public class MauiAppCompatActivity : global::Android.App.Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set once here and never cleared in this stub; in MAUI, the current activity follows
            // the activity lifecycle callbacks.
            ApplicationModel.Platform.CurrentActivity = this;
        }

        protected override void OnPause()
        {
            base.OnPause();
            IPlatformApplication.Current?.Services.GetService<ILifecycleEventService>()?
                .InvokeEvents<AndroidLifecycle.OnPause>(nameof(AndroidLifecycle.OnPause), del => del(this));
        }

        public override void OnBackPressed()
        {
            if (IPlatformApplication.Current?.Application?.Windows.FirstOrDefault()?.BackButtonClicked() != true)
            {
                base.OnBackPressed();
            }
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class PlatformAndroidExtensions
    {
        private static global::Android.App.Activity currentActivity;

        extension(Platform)
        {
            /// <summary>The activity in front; the host may set it.</summary>
            public static global::Android.App.Activity CurrentActivity
            {
                get => currentActivity;
                set => currentActivity = value;
            }
        }
    }
}

namespace Microsoft.Maui.LifecycleEvents
{
    public static class AndroidLifecycle
    {
        public delegate void OnPause(global::Android.App.Activity activity);
    }

    public sealed class AndroidLifecycleBuilder
    {
        private readonly ILifecycleBuilder lifecycle;

        internal AndroidLifecycleBuilder(ILifecycleBuilder lifecycle) => this.lifecycle = lifecycle;

        public AndroidLifecycleBuilder OnPause(AndroidLifecycle.OnPause del)
        {
            lifecycle.AddEvent(nameof(AndroidLifecycle.OnPause), del);
            return this;
        }
    }

    public static class AndroidLifecycleBuilderExtensions
    {
        public static ILifecycleBuilder AddAndroid(this ILifecycleBuilder builder, Action<AndroidLifecycleBuilder> configureDelegate)
        {
            configureDelegate?.Invoke(new AndroidLifecycleBuilder(builder));
            return builder;
        }
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    /// <summary>
    /// Empty in this stub; in an Android build, the generated designer class holds the app's
    /// resource identifiers.
    /// </summary>
    public class ResourceConstant
    {
    }
}
