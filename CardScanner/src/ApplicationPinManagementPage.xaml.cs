/*
 * Page that stores its injected page model, uses it as the binding context and shifts the top logo
 * 60 units left.
 */
using TinyMvvm;

namespace CardScanner;

public partial class ApplicationPinManagementPage : TinyView
{
    public ApplicationPinManagementPageModel viewModel;

    public ApplicationPinManagementPage(ApplicationPinManagementPageModel applicationPinManagementPageModel)
    {
        InitializeComponent();
        viewModel = applicationPinManagementPageModel;
        BindingContext = viewModel;
        topImgLogo.Margin = new Thickness(-60, 0, 0, 0);
    }
}
