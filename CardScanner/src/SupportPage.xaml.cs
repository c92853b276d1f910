/*
 * Binds the page to the injected SupportPageModel, which it also keeps in viewModel.
 */
using TinyMvvm;

namespace CardScanner;

public partial class SupportPage : TinyView
{
    public SupportPageModel viewModel;

    public SupportPage(SupportPageModel supportPageModel)
    {
        InitializeComponent();
        viewModel = supportPageModel;
        BindingContext = viewModel;
    }
}
