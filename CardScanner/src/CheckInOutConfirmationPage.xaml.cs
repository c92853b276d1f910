/*
 * Sets up the check-in/out confirmation page, binds it to the injected page model, and enlarges
 * two labels when App.IsJOYADevice is true.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Markup;
using EpsilonHR.API.Security;
using TinyMvvm;

namespace CardScanner;

public partial class CheckInOutConfirmationPage : TinyView
{
	public CheckInOutConfirmationPageModel viewModel;

    public CheckInOutConfirmationPage(CheckInOutConfirmationPageModel checkInOutConfirmationPageModel)
	{
		InitializeComponent();
		viewModel = checkInOutConfirmationPageModel;
		BindingContext = viewModel;

		// This has to run after InitializeComponent, because that call creates the labels it
		// resizes.
		if (App.IsJOYADevice) SetupJOYATouchA6Device();
    }

	void SetupJOYATouchA6Device()
	{
		lblEmployeeActionText.FontSize = 42;
		lblEmployeeFullName.FontSize = 24;
    }
}
