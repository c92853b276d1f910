// Stand-in for Mopups' MopupService: the stack of open popup pages. Pushing shows a popup above the
// app's pages (it appears), popping or removing takes it away (it disappears).
using Mopups.Pages;

namespace Mopups.Services
{
    public sealed class MopupService
    {
        public static MopupService Instance { get; } = new MopupService();

        readonly List<PopupPage> stack = new();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (stack) return stack.ToArray(); }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (stack)
            {
                if (stack.Contains(page))
                    throw new InvalidOperationException("The popup is already shown.");
                stack.Add(page);
            }
            // Like a modal page, the popup belongs to the window while it is shown; a page only
            // appears inside a window.
            page.Parent = Application.Current?.Windows.FirstOrDefault();
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage top;
            lock (stack)
                top = stack.LastOrDefault();
            return top is null ? Task.CompletedTask : RemovePageAsync(top, animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate)
        {
            lock (stack)
            {
                if (!stack.Remove(page))
                    return Task.CompletedTask;
            }
            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}
