// Stand-in for CommunityToolkit.Maui's behaviours the app's pages use. What only a renderer can do
// (tinting an icon, colouring the system status bar) is kept as settings; focus moves and taps animate.
using CommunityToolkit.Maui.Animations;
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum StatusBarStyle { Default, LightContent, DarkContent }
}

namespace CommunityToolkit.Maui.Behaviors
{
    public class IconTintColorBehavior : Behavior<View>
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(IconTintColorBehavior));

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }

    public class StatusBarBehavior : Behavior<Page>
    {
        public static readonly BindableProperty StatusBarColorProperty =
            BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(StatusBarBehavior), Colors.Transparent);
        public static readonly BindableProperty StatusBarStyleProperty =
            BindableProperty.Create(nameof(StatusBarStyle), typeof(StatusBarStyle), typeof(StatusBarBehavior), StatusBarStyle.Default);

        public Color StatusBarColor
        {
            get => (Color)GetValue(StatusBarColorProperty);
            set => SetValue(StatusBarColorProperty, value);
        }

        public StatusBarStyle StatusBarStyle
        {
            get => (StatusBarStyle)GetValue(StatusBarStyleProperty);
            set => SetValue(StatusBarStyleProperty, value);
        }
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

        public BaseAnimation AnimationType { get; set; }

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

        public static void SetNextElement(BindableObject view, VisualElement value) => view.SetValue(NextElementProperty, value);

        static void OnCompleted(object sender, EventArgs e) => GetNextElement((BindableObject)sender)?.Focus();
    }
}

namespace CommunityToolkit.Maui.Animations
{
    public abstract class BaseAnimation : BindableObject
    {
        public uint Length { get; set; } = 250;

        public abstract Task Animate(VisualElement view);
    }

    /// <summary>Fades the view out to Opacity and back in.</summary>
    public class FadeAnimation : BaseAnimation
    {
        public double Opacity { get; set; } = 0.3;

        public override async Task Animate(VisualElement view)
        {
            // Only a view that is drawn can be animated.
            if (view.Handler is null)
                return;
            await view.FadeToAsync(Opacity, Length / 2);
            await view.FadeToAsync(1, Length / 2);
        }
    }
}
