/*
 * Binds the page to the injected SettingsPageModel, keeps it in viewModel and moves the top logo
 * 60 units left.
 */
using TinyMvvm;

namespace CardScanner;

public partial class SettingsPage : TinyView
{
    public SettingsPageModel viewModel;

    public SettingsPage(SettingsPageModel settingsPageModel)
    {
        InitializeComponent();
        viewModel = settingsPageModel;
        BindingContext = viewModel;
        topImgLogo.Margin = new Thickness(-60, 0, 0, 0);
    }
}
