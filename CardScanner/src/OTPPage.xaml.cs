/*
 * Builds the XAML page and pulls a logo 60 units left; the second constructor also binds the
 * supplied page model.
 */
namespace CardScanner;

using TinyMvvm;

public partial class OTPPage : TinyView
{
    private OTPPageModel _viewModel;

    public OTPPage()
    {
        InitializeComponent();

        topImgLogo.Margin = new Thickness(-60 , 0 , 0 ,0);
        
    }

    public OTPPage(OTPPageModel otpPageModel)
    {

        InitializeComponent();
        _viewModel = otpPageModel;
        
        // Without this, XAML bindings have no source; the parameterless constructor never sets
        // one.
        BindingContext = _viewModel ;

        topImgLogoShell.Margin = new Thickness(-60, 0, 0, 0);

    }

}
