/*
 * Backs the statements page information popup, whose only behavior is a command that closes the
 * topmost popup with animation.
 */
using CommunityToolkit.Mvvm.Input;
using Mopups.Services;

namespace CardScanner;

public partial class StatementsPageInfosPopupPageModel : BaseHRPageModel
{
    #region Constructors

    public StatementsPageInfosPopupPageModel()
    {
    }

    #endregion

    #region Commands

    [RelayCommand]
    void CloseStatementsPageInfosPopup() => MopupService.Instance.PopAsync(true);

    #endregion
}
