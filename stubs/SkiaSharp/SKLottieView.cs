// Stand-in for SkiaSharp.Extended.UI (Lottie view) and SkiaSharp.Views.Maui (UseSkiaSharp). Drawing is
// the renderer's work and is not rebuilt: the view holds the animation's file name and repeat settings.
namespace SkiaSharp.Extended.UI.Controls
{
    public enum SKLottieRepeatMode
    {
        Restart
    }

    public class SKLottieView : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(SKLottieView));

        /// <summary>The animation's file name, as the app binds it.</summary>
        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public int RepeatCount { get; set; }

        public SKLottieRepeatMode RepeatMode { get; set; }
    }
}

namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
    }
}
