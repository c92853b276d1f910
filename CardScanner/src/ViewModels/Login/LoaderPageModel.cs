/*
 * Page model for the loader page, with no members beyond its base class.
 */
using CardScanner.Workers;

namespace CardScanner.ViewModels.Login;

public class LoaderPageModel : BaseHRPageModel
{
}
