/*
 * Backs the usage instructions popup, whose only behavior is a command that closes the topmost
 * popup with animation.
 */
using CommunityToolkit.Mvvm.Input;
using Mopups.Services;

namespace CardScanner;

public partial class UsageInstructionsPopupPageModel : BaseHRPageModel
{
    #region Constructors

    public UsageInstructionsPopupPageModel()
    {
    }

    #endregion

    #region Commands

    [RelayCommand]
    void CloseInstructionsPopup() => MopupService.Instance.PopAsync(true);

    #endregion
}
