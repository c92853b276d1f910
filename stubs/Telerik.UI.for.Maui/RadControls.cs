// Stand-in for Telerik UI for .NET MAUI (Telerik.Maui.Controls): the Rad* controls the app's XAML and
// code use, each as the plain MAUI control it resembles, with the properties the app sets.
using Microsoft.Maui.Controls.Shapes;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2022/xaml/maui", "Telerik.Maui.Controls")]

namespace Telerik.Maui.Controls
{
    /// <summary>A text entry (an Entry, so an ITextInput) with a validation state and message.</summary>
    public class RadEntry : Entry
    {
        public static readonly BindableProperty IsValueValidProperty =
            BindableProperty.Create(nameof(IsValueValid), typeof(bool), typeof(RadEntry), true);
        public static readonly BindableProperty ValidationErrorMessageProperty =
            BindableProperty.Create(nameof(ValidationErrorMessage), typeof(string), typeof(RadEntry));
        public static readonly BindableProperty FocusedBorderBrushProperty =
            BindableProperty.Create(nameof(FocusedBorderBrush), typeof(Brush), typeof(RadEntry));
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(RadEntry), default(CornerRadius));

        public bool IsValueValid
        {
            get => (bool)GetValue(IsValueValidProperty);
            set => SetValue(IsValueValidProperty, value);
        }

        public string ValidationErrorMessage
        {
            get => (string)GetValue(ValidationErrorMessageProperty);
            set => SetValue(ValidationErrorMessageProperty, value);
        }

        public Brush FocusedBorderBrush
        {
            get => (Brush)GetValue(FocusedBorderBrushProperty);
            set => SetValue(FocusedBorderBrushProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }

    /// <summary>A Border whose color, per-side thickness and corners are given as Telerik does.</summary>
    public class RadBorder : Border
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RadBorder), null,
                propertyChanged: (b, o, n) => ((RadBorder)b).Stroke = n is Color c ? new SolidColorBrush(c) : null);
        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(RadBorder), default(Thickness),
                propertyChanged: (b, o, n) =>
                {
                    // A Border draws one stroke width: the widest side is used.
                    var t = (Thickness)n;
                    ((RadBorder)b).StrokeThickness = Math.Max(Math.Max(t.Left, t.Top), Math.Max(t.Right, t.Bottom));
                });
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(RadBorder), default(Thickness),
                propertyChanged: (b, o, n) =>
                {
                    var t = (Thickness)n;
                    ((RadBorder)b).StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(t.Left, t.Top, t.Bottom, t.Right) };
                });

        public RadBorder()
        {
            StrokeThickness = 0;
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Thickness BorderThickness
        {
            get => (Thickness)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public Thickness CornerRadius
        {
            get => (Thickness)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }

    /// <summary>The busy animations the app picks (only the one it sets).</summary>
    public enum AnimationType
    {
        Animation10
    }

    /// <summary>A ContentView that shows a running activity indicator instead of its Content while busy.</summary>
    public class RadBusyIndicator : ContentView
    {
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator), false, propertyChanged: OnChanged);
        public static readonly BindableProperty AnimationTypeProperty =
            BindableProperty.Create(nameof(AnimationType), typeof(AnimationType), typeof(RadBusyIndicator), AnimationType.Animation10);
        public static readonly BindableProperty AnimationContentColorProperty =
            BindableProperty.Create(nameof(AnimationContentColor), typeof(Color), typeof(RadBusyIndicator), null, propertyChanged: OnChanged);
        public static readonly BindableProperty AnimationContentWidthRequestProperty =
            BindableProperty.Create(nameof(AnimationContentWidthRequest), typeof(double), typeof(RadBusyIndicator), -1d, propertyChanged: OnChanged);
        public static readonly BindableProperty AnimationContentHeightRequestProperty =
            BindableProperty.Create(nameof(AnimationContentHeightRequest), typeof(double), typeof(RadBusyIndicator), -1d, propertyChanged: OnChanged);

        readonly ActivityIndicator _animation = new();
        readonly ContentPresenter _presenter = new();

        public RadBusyIndicator()
        {
            ControlTemplate = new ControlTemplate(() => new Grid { Children = { _presenter, _animation } });
            Update();
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public AnimationType AnimationType
        {
            get => (AnimationType)GetValue(AnimationTypeProperty);
            set => SetValue(AnimationTypeProperty, value);
        }

        public Color AnimationContentColor
        {
            get => (Color)GetValue(AnimationContentColorProperty);
            set => SetValue(AnimationContentColorProperty, value);
        }

        public double AnimationContentWidthRequest
        {
            get => (double)GetValue(AnimationContentWidthRequestProperty);
            set => SetValue(AnimationContentWidthRequestProperty, value);
        }

        public double AnimationContentHeightRequest
        {
            get => (double)GetValue(AnimationContentHeightRequestProperty);
            set => SetValue(AnimationContentHeightRequestProperty, value);
        }

        static void OnChanged(BindableObject bindable, object oldValue, object newValue) => ((RadBusyIndicator)bindable).Update();

        void Update()
        {
            _animation.IsRunning = _animation.IsVisible = IsBusy;
            _presenter.IsVisible = !IsBusy;
            _animation.Color = AnimationContentColor;
            _animation.WidthRequest = AnimationContentWidthRequest;
            _animation.HeightRequest = AnimationContentHeightRequest;
        }
    }
}

namespace Telerik.Maui.Controls.Compatibility
{
    public static class HostingExtensions
    {
        /// <summary>Registers the Telerik controls; these stand-ins need no handlers of their own.</summary>
        public static MauiAppBuilder UseTelerik(this MauiAppBuilder builder) => builder;
    }
}
