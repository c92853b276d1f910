// Stand-in for the AndroidX bindings: the back dispatcher (the host's Back calls the newest enabled
// callback) and the app-wide night mode.
namespace AndroidX.Lifecycle
{
    public interface ILifecycleOwner
    {
    }
}

namespace AndroidX.Activity
{
    public abstract class OnBackPressedCallback
    {
        protected OnBackPressedCallback(bool enabled)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; set; }

        public abstract void HandleOnBackPressed();
    }

    public class OnBackPressedDispatcher
    {
        private readonly List<OnBackPressedCallback> callbacks = new List<OnBackPressedCallback>();

        public void AddCallback(AndroidX.Lifecycle.ILifecycleOwner owner, OnBackPressedCallback onBackPressedCallback) => callbacks.Add(onBackPressedCallback);

        /// <summary>Runs the newest enabled callback; false when none is enabled.</summary>
        internal bool Dispatch()
        {
            var callback = callbacks.LastOrDefault(c => c.Enabled);
            callback?.HandleOnBackPressed();
            return callback != null;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public static class AppCompatDelegate
    {
        public const int ModeNightNo = 1;

        public static int DefaultNightMode { get; set; }
    }
}
