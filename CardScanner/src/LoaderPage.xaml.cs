using CardScanner.ViewModels.Login;
using TinyMvvm;

namespace CardScanner;

/// <summary>
/// Shown while App.OnStart loads the services and stored data, until the first real page replaces
/// it.
/// </summary>
public partial class LoaderPage : TinyView
{
    public LoaderPage(LoaderPageModel loaderPageModel)
    {
        InitializeComponent();
        BindingContext = loaderPageModel;
    }
}
