using CardScanner.Models.Entities.Flyout;
using CardScanner.Views.Flyouts;
using Microsoft.Extensions.DependencyInjection;
using TinyMvvm;

namespace CardScanner
{
    public partial class FlyoutMasterPage : TinyView
    {
        // I'm tracking component loading state to control UI interactions
        private bool _isLoading = false;

        // My ViewModel instance for accessing menu data
        private FlyoutMasterPageModel _viewModel;

        public FlyoutMasterPage()
        {
            // I'm initializing this partial class first to parse all XAML-defined controls
            InitializeComponent();

            // I'm retrieving my ViewModel instance from the DI container and assigning it as this page's BindingContext
            // This makes all ViewModel properties (MenuItems, etc) available for XAML binding
            _viewModel = App.ServiceProvider.GetService<FlyoutMasterPageModel>();
            BindingContext = _viewModel;

            // I'm checking if running on JOYA Touch A6 device and adjusting UI sizes
            if (App.IsJOYADevice)
            {
                SetupJOYATouchA6Device();
            }
        }

        private void SetupJOYATouchA6Device()
        {
            // I'm centering the top stack layout on the flyout.
            imgTopLogoStacklayout.HorizontalOptions = LayoutOptions.Center;

            imgTopLogo.HorizontalOptions = LayoutOptions.Center;
            imgTopLogo.HeightRequest = 20;
            imgTopLogo.WidthRequest = 200;
            // The XAML gives the bottom logo only a height of 26, so this also gives it a fixed
            // width for the first time.
            imgBottomLogo.HeightRequest = 20;
            imgBottomLogo.WidthRequest = 200;
        }

        // Event handler for flyout menu item taps—routes to appropriate page navigation
        async void OnMenuItemSelected_Clicked(object sender, TappedEventArgs e)
        {
            // Prevent multiple simultaneous menu selections
            if (_isLoading)
                return;
            _isLoading = true;

            // Get the selected menu item data from the command parameter
            if (e.Parameter is HRFlyoutPageFlyoutMenuItem item)
            {
                _viewModel.OnMenuItemSelected(item.TargetType);

            }

            await Task.Delay(500);
            _isLoading = false;
        }
    }
}
