/*
 * Shows a snackbar whose background color comes from an app resource chosen by alert type. The
 * snackbar is built here and its display is posted to the main thread.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Color = Microsoft.Maui.Graphics.Color;

namespace CardScanner.Services.CustomAlert
{
    public static class CustomAlertHandler
    {
        /// <summary>
        /// The returned Task completes at once: the snackbar is only queued on the main thread.
        /// </summary>
        public static async Task DisplayCustomSnackBarAsync(AlertType alertType, string? message = null, int? duration = null, Action? action = null, string okButtonText = "OK")
        {
            // When no duration is given the snackbar lasts 2 seconds. For example, passing 5 gives
            // TimeSpan.FromSeconds(5).
            duration ??= 2;

            var page = Application.Current.MainPage;

            var snackbarOptions = new SnackbarOptions
            {
                TextColor = Microsoft.Maui.Graphics.Colors.White,
                ActionButtonTextColor = Microsoft.Maui.Graphics.Colors.White
            };
            // Each handled alert type reads its own resource key: btnBlue, ErrorColor,
            // WarningColor or SuccessColor. A type not listed here keeps the options' default
            // background, while text and button text stay white in every case.
            switch (alertType)
            {
                case AlertType.Info:
                    Application.Current.Resources.TryGetValue("btnBlue", out object btnBlue);
                    snackbarOptions.BackgroundColor = (Color)btnBlue;
                    break;
                case AlertType.Error:
                    Application.Current.Resources.TryGetValue("ErrorColor", out object Error);
                    snackbarOptions.BackgroundColor = (Color)Error;
                    break;
                case AlertType.Warning:
                    Application.Current.Resources.TryGetValue("WarningColor", out object Warning);
                    snackbarOptions.BackgroundColor = (Color)Warning;
                    break;
                case AlertType.Success:
                    Application.Current.Resources.TryGetValue("SuccessColor", out object Success);
                    snackbarOptions.BackgroundColor = (Color)Success;
                    break;
            }
            // The optional action runs when the button labelled okButtonText is tapped. The button
            // text defaults to "OK".
            var snackbar = Snackbar.Make(message, action, okButtonText, TimeSpan.FromSeconds(duration.Value), snackbarOptions);

            // Show is awaited inside the posted lambda, so any exception from showing is not seen
            // by the caller.
            MainThread.BeginInvokeOnMainThread(async () => await snackbar.Show());
        }
    }
}
