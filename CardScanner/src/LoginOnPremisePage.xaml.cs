/*
 * Code-behind for a login page that takes a server URL and credentials. The constructor takes an
 * injected page model and sets it as the binding context, so the page's bindings read and write
 * that model, and it keeps content inside the iOS safe area. Handlers wired from the markup only
 * change visuals. A tap hides the soft keyboard, the top logo's margin depends on the device, and
 * the password field's border highlights while focused.
 */
using CommunityToolkit.Maui.Core.Platform;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using TinyMvvm;

namespace CardScanner;

public partial class LoginOnPremisePage : TinyView
{
	private LoginOnPremisePageModel _viewModel;

	public LoginOnPremisePage(LoginOnPremisePageModel loginOnPremisePageModel)
	{
		InitializeComponent();
		_viewModel = loginOnPremisePageModel;
		BindingContext = _viewModel;
		this.On<iOS>().SetUseSafeArea(true);
	}
	private async void CloseSoftKeyboard_Tapped(object sender, TappedEventArgs e)
	{
		// Only the serverUrl entry is asked about and told to hide the keyboard.
		if (serverUrl.IsSoftKeyboardShowing())
		{
			await serverUrl.HideKeyboardAsync();
		}
	}
	protected override void OnAppearing()
	{
		base.OnAppearing();

		// Runs on every appearance. Devices where App.IsJOYADevice is true get an 8-unit left
		// margin, and others get none.
		imgTopLogo.Margin = !App.IsJOYADevice? new (0, 0, 0, 0) : new(8, 0, 0, 0);
	}
	private void serverUrl_Focused(object sender, FocusEventArgs e)
	{

	}

	private void serverUrl_Unfocused(object sender, FocusEventArgs e)
	{

	}

	private void companyTin_Focused(object sender, FocusEventArgs e)
	{

	}

	private void companyTin_Unfocused(object sender, FocusEventArgs e)
	{

	}

	private void branchCode_Focused(object sender, FocusEventArgs e)
	{

	}

	private void branchCode_Unfocused(object sender, FocusEventArgs e)
	{

	}

	private void username_Focused(object sender, FocusEventArgs e)
	{

	}

	private void username_Unfocused(object sender, FocusEventArgs e)
	{

	}

	private void password_Focused(object sender, FocusEventArgs e)
	{
		// A phone gets a 2-unit bottom border and other idioms get 4. Each is one unit more than
		// its unfocused width (1 or 3), so focus shows as a thicker line.
		if (DeviceInfo.Idiom == DeviceIdiom.Phone)
			showPassBtnBorder.BorderThickness = new Thickness(0, 0, 0, 2.0);
		else
			showPassBtnBorder.BorderThickness = new Thickness(0, 0, 0, 4.0);
		// The highlight color is read from the application-wide resource named btnBlue.
		Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue("btnBlue", out var color);
		showPassBtnBorder.BorderColor = (Color)color;
	}

	private void password_Unfocused(object sender, FocusEventArgs e)
	{
		if (DeviceInfo.Idiom == DeviceIdiom.Phone)
			showPassBtnBorder.BorderThickness = new Thickness(0, 0, 0, 1.0);
		else
			showPassBtnBorder.BorderThickness = new Thickness(0, 0, 0, 3.0);
		// Focus loss resets the color to grey, undoing the blue set on focus.
		showPassBtnBorder.BorderColor = Colors.Grey;
	}
	private void ResizeContentWithKeyboardOn()
	{
		if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
		{
			switch (DeviceDisplay.MainDisplayInfo.Orientation)
			{
				case DisplayOrientation.Landscape:
					{
						mainContent.TranslateTo(0, -120, 50);
					}
					break;
				case DisplayOrientation.Portrait:
					{
						mainContent.TranslateTo(0, -120, 50);
					}
					break;
				default:
					break;
			}
		}
	}
	private void ResizeContentWithKeyboardOff()
	{
		if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
		{
			mainContent.TranslateTo(0, 0, 50);
		}
	}
}
