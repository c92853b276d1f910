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

        public Brush FocusedBorderBrush { get; set; }

        public CornerRadius CornerRadius { get; set; }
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
        readonly ActivityIndicator _animation = new() { IsVisible = false };
        readonly ContentPresenter _presenter = new();

        public RadBusyIndicator()
        {
            ControlTemplate = new ControlTemplate(() => new Grid { Children = { _presenter, _animation } });
        }

        public bool IsBusy
        {
            get => _animation.IsRunning;
            set
            {
                _animation.IsRunning = _animation.IsVisible = value;
                _presenter.IsVisible = !value;
            }
        }

        public AnimationType AnimationType { get; set; }

        public Color AnimationContentColor
        {
            get => _animation.Color;
            set => _animation.Color = value;
        }

        public double AnimationContentWidthRequest
        {
            get => _animation.WidthRequest;
            set => _animation.WidthRequest = value;
        }

        public double AnimationContentHeightRequest
        {
            get => _animation.HeightRequest;
            set => _animation.HeightRequest = value;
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
