/*
 * Shows a Mopups popup whose XAML content binds to the injected usage-instructions view model, and
 * lets it extend under iOS safe-area insets.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Mopups.Pages;
using Microsoft.Maui.Controls.Xaml;


namespace CardScanner
{
    public partial class UsageInstructionsPopupPage : PopupPage
    {
        UsageInstructionsPopupPageModel viewModel;
        
        public UsageInstructionsPopupPage(UsageInstructionsPopupPageModel usageInstructionsPopupPageModel)
        {
            InitializeComponent();
            viewModel = usageInstructionsPopupPageModel;
            BindingContext = viewModel;

            // With the safe area off, iOS lays the page out into the notch and home-indicator
            // regions instead of insetting it.
            On<iOS>().SetUseSafeArea(false);
        }
    }
}
