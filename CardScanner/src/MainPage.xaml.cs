/*
 * Code-behind for the main page: the constructor takes the page model and a theme service, makes
 * the model the binding target, turns on the iOS safe area and sets the status bar colour. When
 * App.IsJOYADevice is true it also enlarges the time label, gives the arrival and leave buttons
 * code-built visual states and shrinks the usage button. OnAppearing resizes the two logos each
 * time the page is shown.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using TinyMvvm;
using CardScanner.Services.Theme;
using iOS = Microsoft.Maui.Controls.PlatformConfiguration.iOS;
using iOSPage = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;

namespace CardScanner;

public partial class MainPage : TinyView
{
    public MainPageModel _viewModel;

    private readonly IThemeHR _themeHR;

    public MainPage(MainPageModel mainPageModel, IThemeHR themeHR)
    {
        InitializeComponent();

        _themeHR = themeHR;

        _viewModel = mainPageModel;
        // Set after InitializeComponent so the XAML bindings of the controls it created resolve
        // against this model.
        BindingContext = _viewModel;

        // Platform-specific setting that keeps iOS content clear of system areas such as the
        // notch; other platforms ignore it.
        iOSPage.SetUseSafeArea(On<iOS>(), true);

        // The page itself is passed so the theme service can colour its status bar.
        _themeHR.SetStatusBarColor(this);

        // Only this device gets the code-built layout; on any other device the XAML layout stands
        // unchanged.
        if (App.IsJOYADevice)
        {
            SetupJOYATouchA6Device();
        }
    }
    private void SetupJOYATouchA6Device()
    {
        labelTime.FontSize = 54;

        SetupButtonArrivalForJoya();

        SetupButtonLeaveForJoya();

        buttonUsage.HeightRequest = 40;
    }
    private void SetupButtonArrivalForJoya()
    {
        // The group holds a single "Portrait" state, so once entered nothing switches the button
        // out of it.
        VisualStateGroup vsgArrival = new VisualStateGroup();

        VisualState portraitStateArrival = new VisualState
        {
            Name = "Portrait",
            Setters =
            {

                new Setter
                {
                    // These setters put the arrival button in grid row 1 across 2 columns, 70
                    // high, with padding of 15 on top and 25 below and a 40 bottom margin.
                    Property = VisualElement.HeightRequestProperty,
                    Value = 70
                },
                new Setter
                {
                    Property = Grid.ColumnSpanProperty,
                    Value = 2
                },
                new Setter
                {
                    Property = Grid.RowProperty,
                    Value = 1
                },

                new Setter
                {
                    Property = Border.PaddingProperty,
                    Value = new Thickness(0, 15, 0, 25)
                },

                new Setter
                {
                    Property = View.MarginProperty,
                    Value = new Thickness(0, 0, 0, 40)
                },
            }
        };


        vsgArrival.States.Add(portraitStateArrival);

        var visualStatesArrival = new VisualStateGroupList
        {
            vsgArrival
        };

        // A new group list is assigned to the button, and GoToState is what applies the setters,
        // as no other code enters this state.
        VisualStateManager.SetVisualStateGroups(buttonArrival, visualStatesArrival);

        VisualStateManager.GoToState(buttonArrival, "Portrait");
    }

    private void SetupButtonLeaveForJoya()
    {
        VisualStateGroup vsgLeave = new VisualStateGroup();

        // Same as the arrival state except row 2 and no bottom margin, so the leave button sits
        // directly below it.
        VisualState portraitStateLeave = new VisualState
        {
            Name = "Portrait",
            Setters =
            {

                new Setter
                {
                    Property = VisualElement.HeightRequestProperty,
                    Value = 70
                },
                new Setter
                {
                    Property = Grid.ColumnSpanProperty,
                    Value = 2
                },
                new Setter
                {
                    Property = Grid.RowProperty,
                    Value = 2
                },
                new Setter
                {
                    Property = Border.PaddingProperty,
                    Value = new Thickness(0, 15, 0, 25)
                },
            }
        };


        vsgLeave.States.Add(portraitStateLeave);

        var visualStatesLeave = new VisualStateGroupList
        {
            vsgLeave
        };

        VisualStateManager.SetVisualStateGroups(buttonLeave, visualStatesLeave);

        VisualStateManager.GoToState(buttonLeave, "Portrait");
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The negative left margin pulls the logo 60 units left.
        topImgLogo.Margin = new Thickness(-60, 0, 0, 0);
        bottomEpsilonLogo.WidthRequest = 260;
    }
}
