// Stand-in for CommunityToolkit.Maui.Core.Platform's KeyboardExtensions: the soft keyboard is up
// while a text input has the focus, and hiding it takes the focus away.
using CommunityToolkit.Maui.Core.Extensions;

namespace CommunityToolkit.Maui.Core.Platform
{
    public static class KeyboardExtensions
    {
        public static bool IsSoftKeyboardShowing(this ITextInput targetView) => targetView.AsFocusedElement() is not null;

        // The app calls this with and without a token.
        public static Task<bool> HideKeyboardAsync(this ITextInput targetView, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            if (targetView.AsFocusedElement() is not { } element)
                return Task.FromResult(false);
            element.Unfocus();
            return Task.FromResult(true);
        }
    }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    static class TextInputExtensions
    {
        internal static VisualElement AsFocusedElement(this ITextInput input) => input is VisualElement { IsFocused: true } e ? e : null;
    }
}
