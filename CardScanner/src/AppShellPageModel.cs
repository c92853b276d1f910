/*
 * Page model for the app shell. It adds nothing to what it inherits from BaseHRPageModel.
 */
namespace CardScanner;

public class AppShellPageModel : BaseHRPageModel
{
    public AppShellPageModel()
    {
    }
}
