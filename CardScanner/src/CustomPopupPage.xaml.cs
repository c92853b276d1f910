/*
 * Shows a Mopups popup whose XAML bindings resolve against the view model passed to the
 * constructor.
 */
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Mopups.Pages;
using CardScanner.Views;

namespace CardScanner;

public partial class CustomPopupPage : PopupPage
{
    private CustomPopupPageModel viewModel;
    public CustomPopupPage(CustomPopupPageModel customPopupPageModel)
    {
        InitializeComponent();

        this.viewModel = customPopupPageModel;
        BindingContext = viewModel;

        // Turns off iOS safe-area padding, so the popup can draw under the notch and home
        // indicator.
        On<iOS>().SetUseSafeArea(false);
    }

}
