/*
 * A popup built from its XAML layout that outside taps cannot dismiss.
 */
namespace CardScanner;

public partial class LoaderPopupPage : CommunityToolkit.Maui.Views.Popup
{
    public LoaderPopupPage()
	{
		InitializeComponent();
		CanBeDismissedByTappingOutsideOfPopup = false;
	}

}
