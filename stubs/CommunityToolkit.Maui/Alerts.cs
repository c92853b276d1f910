// Stand-in for CommunityToolkit.Maui's Snackbar and Toast: Show() hands the alert to whoever shows
// alerts to the user through the static Shown events; the snackbar's Action is run by its button.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public interface IAlert
    {
        string Text { get; }
        Task Show(CancellationToken token = default);
    }

    public interface ISnackbar : IAlert
    {
        string ActionButtonText { get; }
        Action Action { get; }
    }

    public class SnackbarOptions
    {
        public Color TextColor { get; set; } = Colors.Black;
        public Color ActionButtonTextColor { get; set; } = Colors.Black;
        public Color BackgroundColor { get; set; } = Colors.LightGray;
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Snackbar : ISnackbar
    {
        public static event Action<Snackbar> Shown;

        public string Text { get; init; }
        public string ActionButtonText { get; init; }
        public Action Action { get; init; }
        public TimeSpan Duration { get; init; }
        public SnackbarOptions VisualOptions { get; init; }

        public static ISnackbar Make(string message, Action action = null, string actionButtonText = "OK",
            TimeSpan? duration = null, SnackbarOptions visualOptions = null) => new Snackbar
        {
            Text = message,
            Action = action,
            ActionButtonText = actionButtonText,
            Duration = duration ?? TimeSpan.FromSeconds(3),
            VisualOptions = visualOptions ?? new SnackbarOptions(),
        };

        public Task Show(CancellationToken token = default)
        {
            Shown?.Invoke(this);
            return Task.CompletedTask;
        }
    }

    public class Toast : IAlert
    {
        public static event Action<Toast> Shown;

        public string Text { get; init; }

        public static IAlert Make(string message) => new Toast { Text = message };

        public Task Show(CancellationToken token = default)
        {
            Shown?.Invoke(this);
            return Task.CompletedTask;
        }
    }
}
