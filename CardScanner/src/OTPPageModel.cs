using System.Net;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CardScanner.Models.Entities;
using CardScanner.Resources.Languages;
using CardScanner.Services.CustomAlert;
using CardScanner.Services.Kronos;

namespace CardScanner;

public partial class OTPPageModel : BaseHRPageModel
{
	[ObservableProperty]
	string wrongCredentialsExplanationText;


	[ObservableProperty]
	string pinCodePageTitle;

	[ObservableProperty]
	string pinCodePageExplanationText;

	[ObservableProperty]
	bool areCredentialsInvalid;

	[ObservableProperty]
	Color digit1FocusedColor;

	[ObservableProperty]
	Color digit2FocusedColor;

	[ObservableProperty]
	Color digit3FocusedColor;

	[ObservableProperty]
	Color digit4FocusedColor;

	[ObservableProperty]
	Color digit5FocusedColor;

	[ObservableProperty]
	Color digit6FocusedColor;

	[ObservableProperty]
	bool digit1IsCompleted;

	[ObservableProperty]
	bool digit2IsCompleted;

	[ObservableProperty]
	bool digit3IsCompleted;

	[ObservableProperty]
	bool digit4IsCompleted;

	[ObservableProperty]
	bool digit5IsCompleted;

	[ObservableProperty]
	bool digit6IsCompleted;

	private LoginSSOPageModel loginViewModel;
	private PinLoginCredentialsConfirmationPageModel pinViewModel;

	public string DecreptedPinCode;

	public string DecreptedPinCodeToCompate;
	private KronosAccessInfo returnedData;
	private Tuple<object, string> navigationOtpData;
	private string _otpAuthorizationCode;
	private readonly IKronosService _kronosService;

	private Tuple<LoginSSOPageModel, object> _navigationOtpParam;


	public OTPPageModel(IKronosService kronosService)
	{
		// The indicators are set before the page binds, so digit 1 shows the active colour and the
		// others inactive.
		InitDigitStatuses();
		_kronosService = kronosService;
	}

	public override Task Initialize()
	{
		// The parameter is set only for the SSO flow. Item2 must be a KronosAccessInfo, or the
		// cast throws.
		if (_navigationOtpParam is not null)
		{
			loginViewModel = _navigationOtpParam.Item1;
			returnedData = (KronosAccessInfo)_navigationOtpParam.Item2;
			_otpAuthorizationCode = returnedData?.ΑuthorizationCode;
			PinCodePageExplanationText = AppResources.EnterOTPCode + FilterString(returnedData?.ΤwoFactorRecipient);
		}

		return base.Initialize();
	}

	public override Task OnParameterSet()
	{
		// This is the PIN confirmation flow, and it runs only when the parameter has this exact
		// tuple type.
		if (NavigationParameter is Tuple<PinLoginCredentialsConfirmationPageModel, KronosAccessInfo> returnedParameter)
		{
			pinViewModel = returnedParameter.Item1;
			returnedData = returnedParameter.Item2;
			_otpAuthorizationCode = returnedData?.ΑuthorizationCode;
			PinCodePageExplanationText = AppResources.EnterOTPCode + FilterString(returnedData?.ΤwoFactorRecipient);
		}

		return base.OnParameterSet();
	}

	public Tuple<LoginSSOPageModel, object> NavigationOtpParam
	{
		get => _navigationOtpParam;
		set => SetProperty(ref _navigationOtpParam, value);
	}

	#region Commands
	/// <summary>
	/// Implements the Zero numeric key a user can press in the digital keypad.
	/// </summary>
	[RelayCommand]
	void ValueZero()
		=> OnDigitAdded("0");

	/// <summary>
	/// Implements the One numeric key a user can press in the digital keypad.
	/// </summary>
	[RelayCommand]
	void ValueOne()
		=> OnDigitAdded("1");

	/// <summary>
	/// Implements the Two numeric key a user can press in the digital keypad.
	/// </summary>
	[RelayCommand]
	void ValueTwo()
		=> OnDigitAdded("2");

	/// <summary>
	/// Implements the Three numeric key a user can press in the digital keypad.
	/// </summary>
	[RelayCommand]
	void ValueThree()
		=> OnDigitAdded("3");

	/// <summary>
	/// Implements the Four numeric key a user can press in the digital keypad.
	/// </summary>
	[RelayCommand]
	void ValueFour()
		=> OnDigitAdded("4");

	/// <summary>
	/// Implements the Five numeric key a user can press in the digital keypad.
	/// </summary>
	[RelayCommand]
	void ValueFive()
		=> OnDigitAdded("5");

	/// <summary>
	/// Implements the Six numeric key a user can press in the digital keypad.
	/// </summary>
	[RelayCommand]
	void ValueSix()
		=> OnDigitAdded("6");

	/// <summary>
	/// Implements the Seven numeric key a user can press in the digital keypad.
	/// </summary>
	[RelayCommand]
	void ValueSeven()
		=> OnDigitAdded("7");

	/// <summary>
	/// Implements the Eight numeric key a user can press in the digital keypad.
	/// </summary>
	[RelayCommand]
	void ValueEight()
		=> OnDigitAdded("8");

	/// <summary>
	/// Implements the Nine numeric key a user can press in the digital keypad.
	/// </summary>
	[RelayCommand]
	void ValueNine()
		=> OnDigitAdded("9");

	/// <summary>
	/// Implements the Back numeric key a user can press in the digital keypad.
	/// Reremoves the last decripted digit if any.
	/// </summary>
	[RelayCommand]
	void ValueBack()
	{
		// The indicators are updated before the length check, so they step back even when the
		// stored code is null or empty.
		OnDigitRemoved();

		if (DecreptedPinCode is null || DecreptedPinCode?.Length == 0)
			return;

		DecreptedPinCode = DecreptedPinCode.Remove(DecreptedPinCode.Length - 1, 1);
	}

	[RelayCommand]
	private async Task GenerateOtpToken()
	{
		// The previous error is cleared before the request, so it no longer shows while a new code
		// is requested.
		AreCredentialsInvalid = false;
		WrongCredentialsExplanationText = string.Empty;
		var response = await _kronosService.GenerateOtpToken(_otpAuthorizationCode);
		// The stored authorization code is replaced only on HTTP 200; any other status leaves it
		// unchanged and shows no message.
		if (response.HttpStatus == (int)HttpStatusCode.OK)
		{
			returnedData.ΑuthorizationCode = response.Data.RawString;
			_otpAuthorizationCode = response.Data.RawString;
			CustomAlertHandler.DisplayCustomSnackBarAsync(AlertType.Success, AppResources.NewCodeSentTo + FilterString(returnedData?.ΤwoFactorRecipient), 5, null, "OK");
		}
	}

	#endregion

	#region Methods
	/// <summary>
	/// After the removal of a digit, the status of each one of the 6 digit is checked and has its style updated accordingly.
	/// </summary>
	private void OnDigitRemoved()
	{
		// The first empty digit is found, and the digit before it is cleared and made inactive
		// again. With all six entered, the sixth is cleared. With nothing entered, nothing changes.
		if (!Digit1IsCompleted)
			return;

		else if (!Digit2IsCompleted)
		{
			Digit1IsCompleted = false;

			Digit2FocusedColor = Color.FromArgb("#cbcbcb");

			return;
		}

		else if (!Digit3IsCompleted)
		{
			Digit2IsCompleted = false;

			Digit3FocusedColor = Color.FromArgb("#cbcbcb");

			return;
		}

		else if (!Digit4IsCompleted)
		{
			Digit3IsCompleted = false;

			Digit4FocusedColor = Color.FromArgb("#cbcbcb");

			return;
		}

		else if (!Digit5IsCompleted)
		{
			Digit4IsCompleted = false;

			Digit5FocusedColor = Color.FromArgb("#cbcbcb");

			return;
		}

		else if (!Digit6IsCompleted)
		{
			Digit5IsCompleted = false;

			Digit6FocusedColor = Color.FromArgb("#cbcbcb");

			return;
		}

		else
		{
			Digit6IsCompleted = false;
		}
	}

	/// <summary>
	/// After a digit is added, the info is decrepted and stored within the viewmodel.
	/// </summary>
	/// <param name="newDigit">The decripted value of the pressed button.</param>
	private void OnDigitAdded(string newDigit)
	{
		// The first digit that is not yet completed is filled, and the one after it gets the
		// active colour. The sixth digit has no successor to highlight.
		if (!Digit1IsCompleted)
		{
			Digit1IsCompleted = true;

			Digit2FocusedColor = Color.FromArgb("#715fb9");
		}
		else if (!Digit2IsCompleted)
		{
			Digit2IsCompleted = true;

			Digit3FocusedColor = Color.FromArgb("#715fb9");
		}
		else if (!Digit3IsCompleted)
		{
			Digit3IsCompleted = true;

			Digit4FocusedColor = Color.FromArgb("#715fb9");
		}
		else if (!Digit4IsCompleted)
		{
			Digit4IsCompleted = true;

			Digit5FocusedColor = Color.FromArgb("#715fb9");
		}
		else if (!Digit5IsCompleted)
		{
			Digit5IsCompleted = true;

			Digit6FocusedColor = Color.FromArgb("#715fb9");
		}
		else if (!Digit6IsCompleted)
		{
			Digit6IsCompleted = true;
		}

		UpdatePinCode(newDigit);
	}

	/// <summary>
	/// Updates the decripted pin and calls the confirm pin method if the pin has 6 digits.
	/// </summary>
	/// <param name="newDigit">The decripted value of the pressed button</param>
	private async void UpdatePinCode(string newDigit)
	{
		// Appending to a null string gives just the digit, so the first keypress needs no
		// initialisation.
		DecreptedPinCode += newDigit;

		// Verification starts only when the length is exactly 6. Keys pressed while verification
		// is pending make the code longer than 6, so it does not run again.
		if (DecreptedPinCode.Length == 6)
		{
			// The continuation changes nothing unless verification ran to completion. If it throws
			// or is cancelled, the indicators and the entered code are left as they were.
			await OnPinCodeCompleted()
				.ContinueWith(x =>
				{
					if (!x.IsCompletedSuccessfully)
						return;

					// The continuation may run off the UI thread, so bound properties are updated
					// through the main thread.
					MainThread.BeginInvokeOnMainThread(() =>
					{
						if (!x.Result)
						{
							// On failure every indicator is reset and the entry is cleared, so the
							// next keypress starts again at digit 1.
							Digit1IsCompleted = false;
							Digit2IsCompleted = false;
							Digit3IsCompleted = false;
							Digit4IsCompleted = false;
							Digit5IsCompleted = false;
							Digit6IsCompleted = false;

							Digit1FocusedColor = Color.FromArgb("#715fb9");
							Digit2FocusedColor = Color.FromArgb("#cbcbcb");
							Digit3FocusedColor = Color.FromArgb("#cbcbcb");
							Digit4FocusedColor = Color.FromArgb("#cbcbcb");
							Digit5FocusedColor = Color.FromArgb("#cbcbcb");
							Digit6FocusedColor = Color.FromArgb("#cbcbcb");

							DecreptedPinCode = string.Empty;

							AreCredentialsInvalid = true;
							WrongCredentialsExplanationText = AppResources.IncorrectOTP;
						}
						else
						{
							AreCredentialsInvalid = false;
							WrongCredentialsExplanationText = string.Empty;
						}
					});
				}).ConfigureAwait(true);
		}
	}

	/// <summary>
	/// Initializing the focus status of every digit.
	/// </summary>
	private void InitDigitStatuses()
	{
		Digit1FocusedColor = Color.FromArgb("#715fb9");
		Digit2FocusedColor = Color.FromArgb("#cbcbcb");
		Digit3FocusedColor = Color.FromArgb("#cbcbcb");
		Digit4FocusedColor = Color.FromArgb("#cbcbcb");
		Digit5FocusedColor = Color.FromArgb("#cbcbcb");
		Digit6FocusedColor = Color.FromArgb("#cbcbcb");

		Digit1IsCompleted = false;
		Digit2IsCompleted = false;
		Digit3IsCompleted = false;
		Digit4IsCompleted = false;
		Digit5IsCompleted = false;
		Digit6IsCompleted = false;
	}

	/// <summary>
	/// In case that "SSO Login" was executed the corresponding AtemptToAuthenticateOnSSO method will be called.
	/// If not the IsConfirmedLoginSSOAsync method will be called. Either way the returned value
	/// indicates if the login was successful or not
	/// </summary>
	public async Task<bool> OnPinCodeCompleted()
	{
		// The callee's result is stored as "credentials invalid", so true from it means failure
		// and this method then returns false; true here means the code was accepted.
		navigationOtpData = new Tuple<object, string>(returnedData, DecreptedPinCode);

		// An SSO login passes its page model through NavigationOtpParam and a PIN login passes its
		// model through NavigationParameter, so whichever is set decides which flow verifies the
		// code.
		if (loginViewModel is not null)
		{
			AreCredentialsInvalid = await loginViewModel.AtemptToAuthenticateOnSSO(navigationOtpData);
		}
		else
		{
			AreCredentialsInvalid = await pinViewModel.IsConfirmedLoginSSOAsync(navigationOtpData);
		}

		if (AreCredentialsInvalid)
		{
			return await Task.FromResult(false);
		}
		return await Task.FromResult(true);

	}

	/// <summary>
	/// Masking the sensitive credentials through a specific replacement method for Email and Cellphone Number
	/// </summary>
	/// <param name="inputString"></param>
	/// <returns></returns>
	private string FilterString(string inputString)
	{
		if (inputString.Contains('@'))
		{
			// Split the email into local part and domain part
			var parts = inputString.Split('@');
			var localPart = parts[0];
			var domain = parts[1];

			// Replace characters in the local part with asterisks, keeping at most the first three characters
			return localPart.Substring(0, Math.Min(3, localPart.Length)) + new string('*', Math.Max(0, localPart.Length - 3)) + "@" + domain;
		}
		else
		{
			// Split the phone number into its components
			var parts = inputString.Split();

			// Find the phone number within the parts
			foreach (var part in parts)
			{
				if (part.Contains('#'))
				{
					// Replace everything between "#" and the last three bytes with "*"
					var indexOfHash = part.IndexOf('#');
					// For "30#6912345678" the hash is at index 2, so this takes "30#69" and gives
					// "+3069". Five asterisks and the last three characters are then added, giving
					// "+3069*****678".
					var masked = "+" + part.Substring(0, indexOfHash + 3);

					masked = masked.Replace("#", "");
					var replacement = new string('*', 5);
					var last = part.Substring(part.Length - 3);
					parts[Array.IndexOf(parts, part)] = masked + replacement + last;
					// Only the first part that contains '#' is masked.
					break;
				}
			}

			// Join the parts back into a string
			return string.Concat(parts);
		}
	}



	#endregion
}
