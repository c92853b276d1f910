using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Color = Microsoft.Maui.Graphics.Color;

namespace CardScanner.Services.CustomAlert
{
    public static class CustomAlertHandler
    {
        /// <summary>
        /// The method is not async even though its name says so: it queues the snackbar on the main
        /// thread and returns at once.
        /// </summary>
        public static void DisplayCustomSnackBarAsync(AlertType alertType, string? message = null, int? duration = null, Action? action = null, string actionCaption = "OK")
        {
            // Defaults to 2 seconds when no duration is given.
            duration ??= 2;

            string snackBarMessage = string.Empty;
            snackBarMessage = message;

            var page = Application.Current.MainPage;

            var snackbarOptions = new SnackbarOptions
            {
                TextColor = Microsoft.Maui.Graphics.Colors.White,
                ActionButtonTextColor = Microsoft.Maui.Graphics.Colors.White
            };
            // Alert types not listed here keep the snackbar's default background.
            switch (alertType)
            {
                case AlertType.Info:
                    // Colours come from app resources by key; a missing key makes the cast throw.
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
            var snackbar = Snackbar.Make(snackBarMessage, action, actionCaption, TimeSpan.FromSeconds(duration.Value), snackbarOptions);

            MainThread.BeginInvokeOnMainThread(async () => await snackbar.Show());
        }
    }
}
