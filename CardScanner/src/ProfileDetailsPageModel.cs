/*
 * View model for the profile details page. On initialization it copies the app-wide company, login
 * type and profile or server data into bindable properties, filling the SSO or on-premise set
 * according to App.loginType. RefreshCompany fetches company data from the stored server endpoint
 * and saves it to local storage. It then updates the branch text and pushes the company into the
 * flyout's page model. Logout asks for confirmation before clearing the session and returning to
 * the selection page, and UI work after awaits is sent to the main thread.
 */
using System;
using System.Threading.Tasks;
using CardScanner.Models.LocalStorage;
using CardScanner.Resources.Languages;
using CardScanner.Services.CustomAlert;
using CardScanner.Services.Login;
using CardScanner.Utilities;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace CardScanner;

public partial class ProfileDetailsPageModel : BaseHRPageModel
{
    private readonly ILoginOnPremiseService _loginOnPremiseService;
    /// <summary>
    /// Holds the loader from when RefreshCompany shows it until it is closed, and is set back to
    /// null in the finally block so the next refresh creates a new one.
    /// </summary>
    private LoaderPopupPage loaderPopupPage;

    [ObservableProperty]
    CompanyView company;
    [ObservableProperty]
    bool isSSOLogin;
    [ObservableProperty]
    bool isOnPremiseLogin;
    [ObservableProperty]
    string email;
    [ObservableProperty]
    string subscriptionName;
    [ObservableProperty]
    string subscriptionExpirationDate;
    [ObservableProperty]
    string endpoint;
    [ObservableProperty]
    string branchCodeAndName;

    public ProfileDetailsPageModel(ILoginOnPremiseService loginOnPremiseService)
    {
        _loginOnPremiseService = loginOnPremiseService;
    }

    /// <summary>
    /// Does nothing unless the Shell's binding context is the flyout page model. The company object
    /// comes from the argument, but both texts are built from this model's Company; RefreshCompany
    /// passes Company itself, so the two agree.
    /// </summary>
    public void UpdateSyncDataAtFlyout(CompanyView companyView)
    {
        if (Shell.Current.BindingContext is not FlyoutMasterPageModel pageModel)
            return;

        pageModel.Company = companyView;
        pageModel.CompanyAfmFullText = $"{AppResources.VATNumber}{Company?.CompanyAFM}";
        pageModel.BranchNameFullText = $"{AppResources.Annex_} ({Company?.BranchΑΑ}) {Company?.BranchName}";
    }

    [RelayCommand]
    private async Task RefreshCompany()
    {
        loaderPopupPage = new LoaderPopupPage();
        try
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage.ShowPopup(loaderPopupPage);
            });

            // When the result or its Data is null, nothing is saved and no message appears, and
            // the finally block still closes the loader.
            var getCompanyDataResult = await _loginOnPremiseService.GetCompanyDataAsync(App.serverData.EndPoint);

            if (getCompanyDataResult is not null && getCompanyDataResult.Data is not null)
            {
                // The company is saved to the local company store before the UI is touched, so a
                // failed save goes to the catch block and shows the error snackbar instead of the
                // success one.
                Company = new CompanyView(getCompanyDataResult.Data);
                await App.dbStoreCompanyView.SaveCompany(Company);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    BranchCodeAndName = "(" + Company?.BranchΑΑ + ") " + Company?.BranchName;
                    UpdateSyncDataAtFlyout(Company);
                    CustomAlertHandler.DisplayCustomSnackBarAsync(AlertType.Success, AppResources.AccountDetailsUpdatedSuccessfully, okButtonText: "OK");
                });
            }
        }
        catch (Exception ex)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                CustomAlertHandler.DisplayCustomSnackBarAsync(AlertType.Error, AppResources.FailedUpdateAccountIInformation, okButtonText: "OK");
            });
            Serilog.Log.Error(ex, $"CardScanner - RefreshCompany Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
        }
        finally
        {
            // The loader is closed on success, on an empty result and on failure alike.
            if (loaderPopupPage != null)
            {
                loaderPopupPage.Close();
                loaderPopupPage = null;
            }
        }
    }

    [RelayCommand]
    private async Task Logout()
    {
        // DisplayAlert returns true only for the Yes button; choosing No leaves the session
        // untouched.
        if (await Application.Current.MainPage.DisplayAlert(AppResources.Caution, AppResources.NeedsCredentials, AppResources.Yes, AppResources.No))
        {
            await CardScanner.Utilities.Utils.LogOutActionAsync();
            CardScanner.Utilities.Utils.GoSelectionPage();
        }
    }

    public override Task Initialize()
    {
        InitializeBasicUIProperties();
        return base.Initialize();
    }

    private void InitializeBasicUIProperties()
    {
        if (App.CompanyView is not null)
        {
            Company = App.CompanyView;
        }

        // Login types other than SSO and OnPremise leave both flags false and fill neither set of
        // properties.
        switch (App.loginType)
        {
            case LoginType.SSO:
                IsSSOLogin = true;
                IsOnPremiseLogin = false;
                InitializeSSOUIProperties();
                break;
            case LoginType.OnPremise:
                InitializeOnPremiseUIProperties();
                IsSSOLogin = false;
                IsOnPremiseLogin = true;
                break;
        }
    }

    private void InitializeSSOUIProperties()
    {
        Email = App.profile?.Email;
        SubscriptionName = App.profile?.SubscriptionName;
        SubscriptionExpirationDate = App.profile?.SubscriptionExpirationDate.ToString();
    }

    private void InitializeOnPremiseUIProperties()
    {
        Endpoint = App.serverData?.EndPoint;
        BranchCodeAndName = "(" + Company?.BranchΑΑ + ") " + Company?.BranchName;
    }
}
