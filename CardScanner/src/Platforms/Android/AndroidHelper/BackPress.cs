/*
 * Handles the Android back button by closing the topmost layer first: a Mopups popup, then a modal
 * page, then the current page. On the root page with nothing over it, a first press shows a toast
 * and a quick second press ends the task and kills the process. backPressed holds the time of the
 * last handled press.
 */
using Android.App;
using Android.Widget;
using AndroidX.Activity;
using CardScanner.Resources.Languages;

namespace CardScanner.Platforms.Android.AndroidHelper
{
    public class BackPress : OnBackPressedCallback
    {
        private readonly Activity activity;
        private long backPressed;

        /// <summary>
        /// Passing true creates the callback enabled, so it receives back presses from the start.
        /// </summary>
        public BackPress(Activity activity) : base(true)
        {
            this.activity = activity;
        }

        public override void HandleOnBackPressed()
        {
            var nav = Microsoft.Maui.Controls.Application.Current?.MainPage?.Navigation;
            // With no navigation or an empty stack, the press is ignored and the timer is not
            // reset.
            if (nav != null && nav.NavigationStack.Count > 0)
            {
                if (nav.NavigationStack.Count <= 1 && nav.ModalStack.Count <= 0 && Mopups.Services.MopupService.Instance.PopupStack.Count <= 0)
                {
                    // A second press within 2000 ms of the last recorded one ends the task and
                    // kills the process. A press after 2000 ms only shows the toast again.
                    if (backPressed + 2000 > DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())
                    {
                        activity.FinishAndRemoveTask();
                        global::Android.OS.Process.KillProcess(global::Android.OS.Process.MyPid());
                    }
                    else
                    {
                        Toast.MakeText(activity, AppResources.AppCloses, ToastLength.Short)?.Show();
                        backPressed = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    }
                }
                else
                {
                    if (Mopups.Services.MopupService.Instance.PopupStack.Count >= 1)
                    {
                        Mopups.Services.MopupService.Instance.PopAsync(true);
                    }
                    else if (nav.ModalStack.Count >= 1)
                    {
                        nav.PopModalAsync();
                    }
                    else
                    {
                        // For OnPremise and SSO logins the page is left through Shell with the
                        // relative route ".."; other login types pop the navigation stack.
                        if (App.loginType == LoginType.OnPremise || App.loginType == LoginType.SSO)
                        {
                            _ = Shell.Current.GoToAsync("..");
                        }
                        else
                        {
                            nav.PopAsync();
                        }
                    }
                }

                // Stamped after every handled press, including pops. So a press on the root page
                // within 2000 ms of a pop exits at once, for example closing a modal and pressing
                // again after 1.5 s.
                backPressed = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            }

        }
    }
}
