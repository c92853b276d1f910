// Stand-in for Mopups' PopupPage and its animation types: a page shown above the others by
// MopupService, with the animation settings the app's popup XAML gives it (kept, not played).
using Mopups.Enums;
using Mopups.Interfaces;

namespace Mopups.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }
    }
}

namespace Mopups.Interfaces
{
    /// <summary>How a popup comes in and goes out.</summary>
    public interface IPopupAnimation
    {
    }
}

namespace Mopups.Enums
{
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace Mopups.Animations
{
    public class ScaleAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        // Easing names such as "SinOut", kept as text: XamlC cannot convert them here.
        public string EasingIn { get; set; }
        public string EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
    }
}
