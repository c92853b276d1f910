/*
 * Code-behind for a page that binds to the view model it receives, thickens and recolours the
 * underline of the show-password border while the password entry has focus, and hides the soft
 * keyboard on a tap.
 */
using System.Threading;
using CommunityToolkit.Maui.Core.Platform;

namespace CardScanner;

public partial class PinLoginCredentialsConfirmationPage : TinyMvvm.TinyView
{
    private async void CloseSoftKeyboard_Tapped(object sender, TappedEventArgs e)
    {
        // Hides the keyboard only when it is showing, so a tap without a keyboard does nothing.
        if (password.IsSoftKeyboardShowing())
        {
            await password.HideKeyboardAsync(CancellationToken.None);
        }

    }

    private void password_Focused(object sender, FocusEventArgs e)
    {
        // Only the bottom edge gets a width, so the border draws as an underline: 3 when focused,
        // 2 when not.
        showPassBtnBorder.BorderThickness = new Thickness(0, 0, 0, 3);
        Application.Current.Resources.TryGetValue("btnBlue", out var newColor);
        showPassBtnBorder.BorderColor = (Color)newColor;
    }

    private void password_Unfocused(object sender, FocusEventArgs e)
    {
        showPassBtnBorder.BorderThickness = new Thickness(0, 0, 0, 2);
        showPassBtnBorder.BorderColor = Colors.Grey;
    }

    public PinLoginCredentialsConfirmationPageModel viewModel;
    public PinLoginCredentialsConfirmationPage(PinLoginCredentialsConfirmationPageModel pinLoginCredentialsConfirmationPageModel)
    {
        this.InitializeComponent();
        this.viewModel = pinLoginCredentialsConfirmationPageModel;
        this.BindingContext = this.viewModel;

        topImgLogo.Margin = new(-60, 0, 0, 0);
    }
}
