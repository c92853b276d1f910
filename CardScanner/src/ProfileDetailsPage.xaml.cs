/*
 * Binds the page to the injected ProfileDetailsPageModel, keeps it in viewModel and moves the top
 * logo 60 units left.
 */
using TinyMvvm;

namespace CardScanner;

public partial class ProfileDetailsPage : TinyView
{
    public ProfileDetailsPageModel viewModel;

    public ProfileDetailsPage(ProfileDetailsPageModel profileDetailsPageModel)
    {
        InitializeComponent();
        viewModel = profileDetailsPageModel;
        BindingContext = viewModel;
        topImgLogo.Margin = new Thickness(-60, 0, 0, 0);
    }
}
