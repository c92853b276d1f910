/*
 * Binds the injected page model to the page and shifts the top logo left.
 */
using TinyMvvm;

namespace CardScanner;

public partial class PinPage : TinyView
{
	PinPageModel _viewModel;
	public PinPage(PinPageModel pinPageModel)
	{
		// Creates topImgLogo, so it has to run before the margin change below.
		InitializeComponent();

		_viewModel=pinPageModel;
		BindingContext = _viewModel;

		topImgLogo.Margin = new Thickness(-60, 0, 0, 0);
	}
}
