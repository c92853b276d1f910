// Stand-in for the Android SDK bindings (Android.App): the activity and application the host creates
// and drives as Android would; PerformCreate, PerformPause and PressBack are the host's hooks.
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using AndroidX.Activity;
using AndroidX.Lifecycle;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    public class Activity : Context, ILifecycleOwner
    {
        public ScreenOrientation RequestedOrientation { get; set; }

        public OnBackPressedDispatcher OnBackPressedDispatcher { get; } = new OnBackPressedDispatcher();

        /// <summary>The activity's own resources would take this configuration; nothing here reads them.</summary>
        public void ApplyOverrideConfiguration(Configuration overrideConfiguration) { }

        protected virtual void AttachBaseContext(Context @base) { }

        public void FinishAndRemoveTask() => Process.KillProcess(Process.MyPid());

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        /// <summary>Back when no dispatcher callback is enabled.</summary>
        public virtual void OnBackPressed() { }

        /// <summary>Host: Android attaches the application's context, then calls OnCreate.</summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            AttachBaseContext(Application.Context);
            OnCreate(savedInstanceState);
        }

        /// <summary>Host: the activity goes to the background.</summary>
        public void PerformPause() => OnPause();

        /// <summary>Host: the Back key.</summary>
        public void PressBack()
        {
            if (!OnBackPressedDispatcher.Dispatch())
            {
                OnBackPressed();
            }
        }
    }

    public class Application : Context
    {
        private static Context context;

        /// <summary>The application's context; a plain one until the host creates the application.</summary>
        public static Context Context => context ??= new Context();

        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
            context = this;
        }

        public virtual void OnCreate() { }
    }
}
