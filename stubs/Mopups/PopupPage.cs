// Stand-in for Mopups' PopupPage and its scale animation: a page shown above the others by
// MopupService, with the animation settings the app's popup XAML gives it (kept, not played).
using Mopups.Animations;
using Mopups.Enums;

namespace Mopups.Pages
{
    public class PopupPage : ContentPage
    {
        public ScaleAnimation Animation { get; set; }
    }
}

namespace Mopups.Enums
{
    public enum MoveAnimationOptions { Center }
}

namespace Mopups.Animations
{
    public class ScaleAnimation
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
