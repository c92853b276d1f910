/*
 * Shows a countdown confirmation for an employee's check-in or check-out and then records it. A
 * one-second timer starts when the page model is built. OnParameterSet fills in the employee, the
 * action and the timestamp from a NavDataObject. When the countdown reaches zero, the same values
 * go to CheckInOutAsync. Cancelling returns to the main page or a scanner page instead.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HRMobileAPIs.Entities;
using CardScanner.Models.Navigation;
using CardScanner.Utilities;
using CardScanner.Resources.Languages;

namespace CardScanner;

public partial class CheckInOutConfirmationPageModel : BaseHRPageModel
	{
	/// <summary>
	/// These three fields are set in OnParameterSet and sent unchanged to CheckInOutAsync; the
	/// action is also passed back to the scanner page on cancel.
	/// </summary>
	private EmployeeAction _employeeAction;
	private Employee _employee;
	private DateTime _deviceTimestampCheck;
	private IDispatcherTimer timer;
	private int _remainingTimeForExecution;


	[ObservableProperty]
	string remainingTimeForExecutionFullText;
	
	[ObservableProperty]
	string employeeActionText;
	
	[ObservableProperty]
	bool canExecute;
	
	[ObservableProperty]
	string checkInOutDate;
	
	[ObservableProperty]
	string checkInOutTime;
	
	[ObservableProperty]
	string employeeFullName;

	[ObservableProperty]
	bool showCancelButton;

	public CheckInOutConfirmationPageModel()
		{
		// The countdown starts here, when the page model is built, not when parameters arrive.
		InitTimer();
		}

	public override Task Initialize()
		{
		CanExecute = true;
		return base.Initialize();
		}

	public override Task OnParameterSet()
		{

		object navParam = this.NavigationParameter;
		ShowCancelButton = true;
		// A null parameter or one that isn't a NavDataObject only shows the cancel button and
		// keeps the earlier field values.
		if (navParam != null)
			{
			if (navParam is NavDataObject navObj)
				{
				_employeeAction = navObj.EmployeeAction;
				_employee = navObj.Employee;
				EmployeeFullName = _employee.ln + " " + _employee.nm;
				EmployeeActionText = _employeeAction.Equals(EmployeeAction.Arrival)
					? AppResources.AttendanceQuickMode
					: AppResources.CheckoutQuickMode;
				_deviceTimestampCheck = navObj.DeviceTimestampCheck;

				string dayName = Utils.WhichLanguageToSet().DateTimeFormat.GetDayName(_deviceTimestampCheck.DayOfWeek);
				// "d/M" does not pad the day or month, and the day name follows the culture that
				// Utils.WhichLanguageToSet returns.
				CheckInOutDate = dayName + " " + _deviceTimestampCheck.ToString("d/M");
				CheckInOutTime = _deviceTimestampCheck.ToString("HH:mm");
				}
			}

		return base.OnParameterSet();
		}

	public override Task OnDisappearing()
		{
		// Stopping the timer here means no tick, and so no check-in, runs after the page
		// disappears.
		timer.Stop();
		return base.OnDisappearing();
		}

	public int RemainingTimeForExecution
		{
		get => _remainingTimeForExecution;
		set
			{
			_remainingTimeForExecution = value;
			OnPropertyChanged();
			// Every assignment, including the first value of 5, refreshes the bound countdown
			// text.
			RemainingTimeForExecutionFullText = Utils.ConvertRemainingTimeToFullText(RemainingTimeForExecution);
			}
		}

	[RelayCommand]
	void CancelCheckInOut()
		{
		
		// Without quick mode, cancel sets App.isFirstTime and goes back to the main page instead
		// of a scanner page.
		if (!App.settingsData.IsQuickModeEnabled)
			{
			App.isFirstTime = true;
			MainThread.BeginInvokeOnMainThread(async () => await Navigation.NavigateTo("//MainPage"));
			return;
			}
		
		// A CameraViewType of 0 picks the native scanner page; any other value picks the other
		// scanner page, as does a Datalogic device. Both get the same action back.
		if (App.settingsData.CameraViewType == (int)CameraViewType.Native && !Utils.IsDatalogicDevice())
			{
			MainThread.BeginInvokeOnMainThread(async () => await Navigation.NavigateTo("//MainPage/ScanNewQRCodeWithNativePage", _employeeAction));
			}
		else
			{
			MainThread.BeginInvokeOnMainThread(async () => await Navigation.NavigateTo("//MainPage/ScanNewQRCodePage", _employeeAction));
			}
		
		}

	void InitTimer()
		{
		RemainingTimeForExecution = 5;
		timer = Application.Current.Dispatcher.CreateTimer();
		timer.Interval = TimeSpan.FromMilliseconds(1000);
		timer.Tick += Timer_Tick;
		timer.Start();
		}

	async void Timer_Tick(object sender, EventArgs e)
		{
		// Starting at 5 with a 1000 ms interval, the fifth tick reaches 0 about five seconds after
		// start. Only that tick stops the timer and hides cancel.
		RemainingTimeForExecution--;
		if (RemainingTimeForExecution == 0)
			{
			timer.Stop();
			ShowCancelButton = false;
			await NavigateToBarcodeResultPage();
			}
		}

	public async Task NavigateToBarcodeResultPage()
		{
		// CanExecute is set true in Initialize; while it is false, nothing is recorded.
		if (!CanExecute)
			return;

		await CheckInOutAsync(_employee, _employeeAction, _deviceTimestampCheck, 0);
		}
	}
