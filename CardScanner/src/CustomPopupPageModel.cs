/*
 * Drives a generic alert popup. The constructor turns an alert type, a message and action-button
 * text into an animation file name and button visibility. The commands then close the popup,
 * logging out first in the error-and-exit case. Nothing is set when the parameter is not a
 * Tuple<AlertType, string, string, string>.
 */
using CardScanner.Utilities;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Mopups.Services;

namespace CardScanner;

public partial class CustomPopupPageModel : BaseHRPageModel
{
    private readonly AlertType _alertType;
    
    [ObservableProperty]
    string lottieIcon;

    [ObservableProperty]
    string errorMessage;

    [ObservableProperty]
    bool isActionButtonVisible;

    [ObservableProperty]
    bool isOkButtonVisible;

    [ObservableProperty]
    string actionButtonMessage;

    #region Constructors


    public CustomPopupPageModel()
    {
    }

    public CustomPopupPageModel(object navParameter)
    {
        if (navParameter is Tuple<AlertType, string, string, string> passedParameters)
        {

            // Kept for ActionPopup, which branches on it after construction.
            _alertType = passedParameters.Item1;
            ActionButtonMessage = passedParameters.Item3;

            //assign navigation params to their respective properties
            switch (passedParameters.Item1)
            {
                // Error shows only OK, and the action button keeps its default of false.
                case AlertType.Error:
                    LottieIcon =  "error.json";
                    IsOkButtonVisible = true;
                    break;
                case AlertType.ErrorAndExit:
                    LottieIcon = "error.json";
                    IsActionButtonVisible = true;
                    IsOkButtonVisible = false;
                    break;
                case AlertType.Warning:
                    LottieIcon = "warning.json";
                    IsActionButtonVisible = true;
                    break;
                // Any other type, such as Info, gets no animation and neither button.
                default:
                    LottieIcon = string.Empty;
                    break;
            }

            ErrorMessage = passedParameters.Item2;
        }
    }

    #endregion

    #region Commands
    /// <summary>
    /// The pop is not awaited, so the command returns before the closing animation ends.
    /// </summary>
    [RelayCommand]
    static void ClosePopup() => MopupService.Instance.PopAsync(true);

    [RelayCommand]
    async Task ActionPopup()
    {
        switch (_alertType)
        {
            case AlertType.Error:
                ClosePopup();
                break;
            case AlertType.ErrorAndExit:
                // Logout is awaited before the popup closes.
                await Utils.LogOutActionAsync();
                ClosePopup();
                break;
            // A warning shows only the action button, which closes it.
            case AlertType.Warning:
                ClosePopup();
                break;
            // Info leaves the popup open.
            case AlertType.Info:
                break;

        }
        await Task.Delay(10);
    }

    #endregion
}
