// Stand-in for CommunityToolkit.Maui's behaviours the app's pages use. What only a renderer can do
// (tinting an icon, colouring the system status bar) is kept as settings; focus moves and taps animate.
using CommunityToolkit.Maui.Animations;
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum StatusBarStyle { LightContent, DarkContent }
}

namespace CommunityToolkit.Maui.Behaviors
{
    public class IconTintColorBehavior : Behavior<View>
    {
        public Color TintColor { get; set; }
    }

    public class StatusBarBehavior : Behavior<Page>
    {
        public Color StatusBarColor { get; set; }

        public StatusBarStyle StatusBarStyle { get; set; }
    }

    /// <summary>Plays AnimationType on the view each time the view is tapped.</summary>
    public class AnimationBehavior : Behavior<View>
    {
        readonly TapGestureRecognizer tap = new();

        public AnimationBehavior() => tap.Tapped += async (s, e) =>
        {
            if (AnimationType is not null && s is View view)
                await AnimationType.Animate(view);
        };

        public FadeAnimation AnimationType { get; set; }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.GestureRecognizers.Add(tap);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            bindable.GestureRecognizers.Remove(tap);
            base.OnDetachingFrom(bindable);
        }
    }

    /// <summary>NextElement, set on an Entry, gets the focus when the Entry's input is completed.</summary>
    public class SetFocusOnEntryCompletedBehavior
    {
        public static readonly BindableProperty NextElementProperty = BindableProperty.CreateAttached("NextElement",
            typeof(VisualElement), typeof(SetFocusOnEntryCompletedBehavior), null, propertyChanged: (b, o, n) =>
            {
                if (b is not Entry entry)
                    return;
                entry.Completed -= OnCompleted;
                if (n is not null)
                    entry.Completed += OnCompleted;
            });

        public static VisualElement GetNextElement(BindableObject view) => (VisualElement)view.GetValue(NextElementProperty);

        static void OnCompleted(object sender, EventArgs e) => GetNextElement((BindableObject)sender)?.Focus();
    }
}

namespace CommunityToolkit.Maui.Animations
{
    /// <summary>Fades the view out and back in.</summary>
    public class FadeAnimation
    {
        public async Task Animate(VisualElement view)
        {
            // Only a view that is drawn can be animated.
            if (view.Handler is null)
                return;
            await view.FadeToAsync(0.3, 125);
            await view.FadeToAsync(1, 125);
        }
    }
}
