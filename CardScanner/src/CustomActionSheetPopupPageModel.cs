/*
 * Backs a selection popup shown during login. The tuple constructor fills the title and list from
 * either subscriptions or branches and keeps the login page model. The handlers report back to
 * that model: choosing an item closes every open popup and hands over the chosen object, while
 * closing cancels authentication.
 */
using CardScanner.Resources.Languages;
using CommunityToolkit.Mvvm.ComponentModel;
using HRMobileAPIs.DTO.SmartErgani;
using MvvmHelpers;
using Mopups.Services;
using CardScanner.Models.LocalStorage;
using HRMobileAPIs.Commons;

namespace CardScanner;

public partial class CustomActionSheetPopupPageModel : BaseHRPageModel
{
    [ObservableProperty]
    ObservableRangeCollection<IPopupSelectorItem> items;

    [ObservableProperty]
    string popupTitle;

    /// <summary>
    /// Set only when the tuple constructor receives a subscription or branch list, and both
    /// handlers below rely on it.
    /// </summary>
    public LoginSSOPageModel oldViewModel;

    #region Constructors
    public CustomActionSheetPopupPageModel()
    {
    }

    //Initialize in CustomActionSheetPopupPage.xaml.cs
    public CustomActionSheetPopupPageModel(Tuple<LoginSSOPageModel, object> tuple)
    {
        // A null tuple or any other payload falls to default, leaving Items, PopupTitle and
        // oldViewModel unset.
        switch (tuple?.Item2)
        {
            //used for Subscriptions
            case List<SubscriptionData> subscriptionData:
                oldViewModel = tuple.Item1;
                PopupTitle = AppResources.SelectSubscription;

                Items = new ObservableRangeCollection<IPopupSelectorItem>(subscriptionData);

                // Copies each source's display text into Name by position, so the item at index 2
                // gets subscriptionData[2].Name.
                foreach (IPopupSelectorItem item in Items)
                {
                    int index = Items.IndexOf(item);
                    item.Name = subscriptionData[index].Name;
                }

                break;

            //used for Branches
            case List<Branch> branches:
                oldViewModel = tuple.Item1;
                PopupTitle = AppResources.SelectBranch;

                Items = new ObservableRangeCollection<IPopupSelectorItem>(branches);

                foreach (IPopupSelectorItem item in Items)
                {
                    int index = Items.IndexOf(item);
                    // Branches show BranchName rather than a Name field.
                    item.Name = branches[index].BranchName;
                }

                break;
            default:
                break;
        }
    }

    #endregion

    public async Task CloseCustomActionSheetPopup()
    {
        await MopupService.Instance.PopAsync(true);

        //as pop up is opened when mfa is required pop old view
        if (App.isMfaEnabled)
        {
            await App.Current.MainPage.Navigation.PopAsync();
        }

        // Runs after both pops, so the login model hears of the cancellation once the popup is
        // gone.
        oldViewModel.OnAuthenticationCanceled();
    }

    public async void OnItemSelect(object param)
    {

        if (MopupService.Instance.PopupStack.Count > 0)
        {
            // Snapshot the stack first, since removing pages changes the collection being walked.
            var popupPages = MopupService.Instance.PopupStack.ToList();

            foreach (var page in popupPages)
            {
                await MopupService.Instance.RemovePageAsync(page, true);
            }
        }

        switch (oldViewModel)
        {
            // The type pattern matches only a non-null oldViewModel, so without one the selection
            // is dropped.
            case LoginSSOPageModel:
                if (param is SubscriptionData)
                {
                    oldViewModel.SelectedSubscription = param as SubscriptionData;
                }
                else if (param is Branch)
                {
                    oldViewModel.SelectedBranch = param as Branch;
                }

                break;

            default:
                break;
        }
    }
}
