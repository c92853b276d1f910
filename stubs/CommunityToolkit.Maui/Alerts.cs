// Stand-in for CommunityToolkit.Maui's Snackbar: Show() hands the alert to whoever shows alerts to the
// user through the static Shown event; the snackbar's Action is run by its button.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public class SnackbarOptions
    {
        public Color TextColor { get; set; }
        public Color ActionButtonTextColor { get; set; }
        public Color BackgroundColor { get; set; }
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Snackbar
    {
        public static event Action<Snackbar> Shown;

        public string Text { get; init; }
        public string ActionButtonText { get; init; }
        public Action Action { get; init; }
        public TimeSpan Duration { get; init; }

        public static Snackbar Make(string message, Action action, string actionButtonText, TimeSpan duration, SnackbarOptions visualOptions) =>
            new Snackbar { Text = message, Action = action, ActionButtonText = actionButtonText, Duration = duration };

        public Task Show()
        {
            Shown?.Invoke(this);
            return Task.CompletedTask;
        }
    }
}
