/*
 * Popup page that uses the view model passed to its constructor as its binding source and lets its
 * content fill the full iOS screen.
 */
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Mopups.Pages;

namespace CardScanner;

public partial class StatementsPageInfosPopupPage : PopupPage
{
	private StatementsPageInfosPopupPageModel viewModel;

	public StatementsPageInfosPopupPage(StatementsPageInfosPopupPageModel statementsPageInfosPopupPageModel)
	{
		InitializeComponent();

		viewModel = statementsPageInfosPopupPageModel;
		BindingContext = viewModel;

		// With the safe area off, iOS does not pad the page away from the notch or status bar.
		On<iOS>().SetUseSafeArea(false); 
    }
}
