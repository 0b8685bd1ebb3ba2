/*
 * Builds a four-tab main page and warns about unsubmitted schedule changes when the user moves off
 * the scheduled tab. The constructor gives each tab an icon and a title taken from an enum name,
 * then hooks the page-changed handler, which compares the new tab's title with that enum name and
 * reads the shared static flag on SchedulesGroup.
 */
using System;
using SydeVex.Enums;
using SydeVex.Models;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using TabbedPage = Xamarin.Forms.TabbedPage;
using Android = Xamarin.Forms.PlatformConfiguration.Android;

namespace SydeVex.Views
{
    /// <summary>
    /// TabbedPage content page
    /// </summary>
    public class TabbedMainPage : TabbedPage
    {

        /// <summary>
        /// tabbedPage
        /// </summary>
        public TabbedMainPage()
        {
            var overView = new OverviewPage
            {
                Icon = "overview.png",
                Title = PageTitleType.Overview.ToString()
            };

            var scheduled = new SchedulePage
            {
                Icon = "scheduled.png",
                Title = PageTitleType.Scheduled.ToString()
            };

            var completed = new CompletedTransactions
            {
                Icon = "completed.png",
                Title = PageTitleType.Completed.ToString()
            };

            var myAccount = new AccountSettings
            {
                Icon = "myaccount.png",
                Title = PageTitleType.MyAccount.ToString().Insert(2, " ")
            };

            Children.Add(overView);
            Children.Add(scheduled);
            Children.Add(completed);
            Children.Add(myAccount);

            // Puts the tab bar at the bottom; this platform-specific setting applies only on
            // Android.
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);

            NavigationPage.SetHasNavigationBar(this, false);

            CurrentPageChanged += CurrentPageHasChangedAsync;
        }

        string lastTitle;

        async void CurrentPageHasChangedAsync(object sender, EventArgs e)
        {
            var tabbedPage = (TabbedPage)sender;
            // Removing spaces turns My Account back into MyAccount so titles match enum names. The
            // alert appears after the tab has already changed from the scheduled tab and does not
            // send the user back to it.
            var title = tabbedPage.CurrentPage.Title.Replace(" ", "");
            var previousTitle = lastTitle;
            lastTitle = title;
            if (title != PageTitleType.Scheduled.ToString() && previousTitle == PageTitleType.Scheduled.ToString())
            {
                if (SchedulesGroup.IsNotSubmitted)
                {
                    await DisplayAlert("", "Change(s) are not submitted", "Ok");
                }
                else
                {
                    SchedulesGroup.IsNotSubmitted = false;
                }
            }
        }
    }
}
