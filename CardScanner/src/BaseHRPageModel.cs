/*
 * Base page model that supplies navigation, the client logo, a connectivity flag and the
 * check-in/out flow to the pages built on it. The constructor takes its services from
 * App.ServiceProvider. The NoNetworkDetected flag is first copied from
 * App.isThereConnectivityProblem, then kept current by ConnectivityMessage while the page is
 * visible. CheckInOutAsync shows a loader popup on the main thread, awaits the check-in/out
 * service and closes the loader. It then picks the next page on the main thread from the login
 * type and the returned HTTP status. IsBusyFor keeps a counter so that overlapping work reports
 * busy until the last piece finishes.
 */
using CardScanner.Services.Functional;
using CardScanner.Resources.Languages;
using System.Net;
using CardScanner.Utilities;
using HRMobileAPIs.Entities;
using HRMobileAPIs.Commons;
using CardScanner.Services.InOutService;
using CardScanner.Services.Navigation;
using Mopups.Services;
using CardScanner.Models.Navigation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Graphics.Text;
using CardScanner.Extensions;
using CardScanner.ViewModels.Base;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CardScanner.Models.Messages;
using CommunityToolkit.Maui.Views;
using Mopups.Pages;
using HRMobileAPIs.DTO;

namespace CardScanner;

public partial class BaseHRPageModel : TinyViewModel, IViewModelBase
{
    /// <summary>
    /// Used only by the constructor, to fill ClientLogo.
    /// </summary>
    private readonly ILogoService _logoService;
    private readonly ICheckInOutService _checkInOutService;

    /// <summary>
    /// Reads through Interlocked, so callers on any thread see a whole 64-bit count; true while at
    /// least one IsBusyFor call is still running.
    /// </summary>
    public bool GetIsBusy() => Interlocked.Read(ref _busyCount) > 0;


    /// <summary>
    /// Number of IsBusyFor calls in flight; changed only through Interlocked.
    /// </summary>
    private long _busyCount;

    #region Properties

    public INavigationRouteService NavigationService { get; }

    public IAsyncRelayCommand InitializeAsyncCommand { get; }

    /// <summary>
    /// These four widths are copied from App's static values when the model is built, so later
    /// changes to those values don't reach an existing model.
    /// </summary>
    [ObservableProperty]
    private double portraitWidth = App.desiredPortraitWidth;

    [ObservableProperty]
    private double landscapeWidth = App.desiredLandscapeWidth;

    [ObservableProperty]
    private double fullPortraitWidth = App.fullPortraitWidth;

    [ObservableProperty]
    private double fullLandscapeWidth = App.fullLandscapeWidth;

    [ObservableProperty]
    private string clientLogo;

    [ObservableProperty]
    string title;

    [ObservableProperty]
    private bool noNetworkDetected;

    [ObservableProperty]
    private bool isInitialized;

    #endregion

    #region Constructor

    /// <summary>
    /// GetService returns null for an unregistered service, and _logoService is used on the next
    /// lines, so ILogoService must be registered before any page model is built.
    /// </summary>
    public BaseHRPageModel()
    {
        NavigationService = App.ServiceProvider.GetService<INavigationRouteService>();
        _logoService = App.ServiceProvider.GetService<ILogoService>();
        _checkInOutService = App.ServiceProvider.GetService<ICheckInOutService>();
        ClientLogo = _logoService.LoadLogoFromDevice();

        // Registered per instance, removed in OnDisappearing and registered again in OnAppearing.
        WeakReferenceMessenger.Default.Register<ConnectivityMessage>(this, (_, message) =>
        {
            NoNetworkDetected = message.Value;
        });
    }

    #endregion

    #region Base MVVM Methods

    /// <summary>
    /// Sets the flag before base initialization, since the messenger only delivers changes that
    /// happen after registration.
    /// </summary>
    public override Task Initialize()
    {
        CheckForConnectivityIcon();
        return base.Initialize();
    }

    public override Task OnAppearing()
    {
        // A page shown again missed the messages sent while it was hidden.
        if (!WeakReferenceMessenger.Default.IsRegistered<ConnectivityMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ConnectivityMessage>(this, (_, message) =>
            {
                NoNetworkDetected = message.Value;
            });
            CheckForConnectivityIcon();
        }
        return base.OnAppearing();
    }

    public override Task OnDisappearing()
    {
        WeakReferenceMessenger.Default.Unregister<ConnectivityMessage>(this);
        return base.OnDisappearing();
    }

    public override Task OnApplicationResume()
    {
        return base.OnApplicationResume();
    }

    public override Task OnApplicationSleep()
    {
        return base.OnApplicationSleep();
    }

    public override Task OnFirstAppear()
    {
        return base.OnFirstAppear();
    }

    public override Task OnParameterSet()
    {
        return base.OnParameterSet();
    }

    #endregion

    #region Events

    /// <summary>
    /// Copies the app-wide flag directly; used when no message may have arrived yet.
    /// </summary>
    public void CheckForConnectivityIcon()
    {
        NoNetworkDetected = App.isThereConnectivityProblem;
    }

    /// <summary>
    /// The generator exposes this as ShowInternetNoAccessPopupCommand, for binding from XAML.
    /// </summary>
    [RelayCommand]
    public async Task ShowInternetNoAccessPopup()
    {
        await Application.Current.MainPage.DisplayAlert(AppResources.Caution, AppResources.NoInternetConnection,
            AppResources.Understood);
    }

    #endregion

    #region CheckInOut

    /// <summary>
    /// The count goes up before the work starts and comes down in finally, so a throwing unitOfWork
    /// still restores it. Example: two overlapping calls raise the count to 2, and GetIsBusy stays
    /// true until both have finished.
    /// </summary>
    public async Task IsBusyFor(Func<Task> unitOfWork)
    {
        Interlocked.Increment(ref _busyCount);
        try { await unitOfWork.Invoke(); }
        finally { Interlocked.Decrement(ref _busyCount); }
    }

    public async Task CheckInOutAsync(Employee employee, EmployeeAction employeeAction, DateTime dateTime, int CFR = 0)
    {
        NavDataObject parameter = null;
        // Show is queued with BeginInvokeOnMainThread, so the service call can start before the
        // popup is on screen.
        LoaderPopupPage loaderPopup = new LoaderPopupPage();

        MainThread.BeginInvokeOnMainThread(() =>
        {
            Application.Current.MainPage.ShowPopup(loaderPopup);
        });

        // If the service faults or is cancelled, parameter stays null, the loader is still closed,
        // and the result page is opened with null.
        await _checkInOutService.InOutService(employee, employeeAction, dateTime, false, CFR).ContinueWith((t) =>
        {
            parameter = t.IsCompletedSuccessfully ? t.Result : null;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                loaderPopup.Close(null);
                loaderPopup = null;
            });
        });

        Task.WaitAll();

        // The routing is queued and not awaited, so CheckInOutAsync returns before any navigation
        // or popup happens.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // A 403 is only treated as refused access for SSO logins: show the error, wait until
            // logout finishes, then go to selection.
            if (parameter != null && App.loginType == LoginType.SSO && parameter.PostResult != null && parameter.PostResult.HttpStatus == (int)HttpStatusCode.Forbidden)
            {
                await MopupService.Instance.PushAsync(new CustomPopupPage(new CustomPopupPageModel(Utils.ShowErrorHttp((HttpStatusCode)parameter.PostResult.HttpStatus, ""))), true);
                await Utils.LogOutActionAsync();
                Utils.GoSelectionPage();
            }
            else if (parameter != null && parameter.PostResult?.handleAction == HandleAction.OnPremiseLoginSimply && App.loginType == LoginType.OnPremise)
            {
                await MopupService.Instance.PushAsync(new CustomPopupPage(new CustomPopupPageModel(Utils.ShowErrorHttp((HttpStatusCode)parameter.PostResult.HttpStatus, ""))), true);
                await Utils.LogOutActionAsync();
                Utils.GoSelectionPage();
            }
            else if (parameter != null && parameter.PostResult?.HttpStatus == (int)HttpStatusCode.Conflict)
            {
                if (App.loginType == LoginType.OnPremise)
                {
                    if (parameter.PostResult?.RestObjectResult?.detail == AlertLevels.Warning.EnumToString())
                    {
                        await Navigation.NavigateTo(nameof(AlertPage), parameter);
                    }
                    else
                    {
                        await Navigation.NavigateTo(nameof(QRCodeResultPage), parameter);
                    }
                }
                else if(App.loginType == LoginType.SSO)
                {
                    await Navigation.NavigateTo(nameof(AlertPage), parameter);
                }
            }
            else
            {
                // Every remaining case comes here, including a null parameter after a failed or
                // cancelled service call.
                await Navigation.NavigateTo(nameof(QRCodeResultPage), parameter);
            }
        });
    }

    #endregion
}
