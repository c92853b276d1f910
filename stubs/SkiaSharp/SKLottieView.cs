// Stand-in for SkiaSharp.Extended.UI (Lottie view) and SkiaSharp.Views.Maui (UseSkiaSharp). Drawing is
// the renderer's work and is not rebuilt: the view holds the animation source and repeat settings.
namespace SkiaSharp.Extended.UI.Controls
{
    public enum SKLottieRepeatMode
    {
        Restart
    }

    /// <summary>Where a Lottie animation comes from; a file name (e.g. a bound string) converts to a file source.</summary>
    public abstract class SKLottieImageSource
    {
        public static implicit operator SKLottieImageSource(string file) =>
            string.IsNullOrEmpty(file) ? null : new SKFileLottieImageSource { File = file };
    }

    public class SKFileLottieImageSource : SKLottieImageSource
    {
        public string File { get; set; }
    }

    public class SKLottieView : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(SKLottieImageSource), typeof(SKLottieView));
        public static readonly BindableProperty RepeatCountProperty =
            BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(SKLottieView), 0);
        public static readonly BindableProperty RepeatModeProperty =
            BindableProperty.Create(nameof(RepeatMode), typeof(SKLottieRepeatMode), typeof(SKLottieView), SKLottieRepeatMode.Restart);

        public SKLottieImageSource Source
        {
            get => (SKLottieImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public int RepeatCount
        {
            get => (int)GetValue(RepeatCountProperty);
            set => SetValue(RepeatCountProperty, value);
        }

        public SKLottieRepeatMode RepeatMode
        {
            get => (SKLottieRepeatMode)GetValue(RepeatModeProperty);
            set => SetValue(RepeatModeProperty, value);
        }
    }
}

namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
    }
}
