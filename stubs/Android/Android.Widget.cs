// Stand-in for the Android SDK bindings (Android.Widget.Toast): a shown toast reaches the host
// through Toast.Shown.
using Android.Content;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
    }

    public class Toast
    {
        /// <summary>Host: the toast on the screen.</summary>
        public static event Action<Toast> Shown;

        private Toast(string text) => Text = text;

        public string Text { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Shown?.Invoke(this);
    }
}
