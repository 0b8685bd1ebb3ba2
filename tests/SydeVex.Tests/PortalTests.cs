/*
 * End-to-end tests drive the headless app through its tabbed pages after logging in. Each test
 * gets a fresh seeded API, an empty local database and a newly started app from Session. The tests
 * tap, type and pick through the shared driver. They read results back with Session's Page, Text,
 * Shows and Alert helpers. Tests that stop the API or restart the app check how requests fail and
 * what state is kept.
 */
using System.IO;
using System.Linq;
using SydeVex.Host;
using Xamarin.Forms;
using Xunit;

namespace SydeVex.Tests
{
    public class PortalTests : Session
    {
        /// <summary>
        /// The base Session constructor runs first, so logging in here reaches OverviewPage against
        /// the fresh API before each test body.
        /// </summary>
        public PortalTests() => LogInToTabs();

        [Fact]
        public void Tabs_join_overview_scheduled_completed_and_account_settings()
        {
            // The current page's parent is cast to TabbedPage, and titles are compared in order,
            // so reordering the tabs fails this check.
            var tabs = (TabbedPage)driver.CurrentPage.Parent;
            Assert.Equal(new[] { "Overview", "Scheduled", "Completed", "My Account" }, tabs.Children.Select(page => page.Title));
            driver.Tab("My Account");
            Assert.Equal("AccountSettings", Page);
        }

        [Fact]
        public void Overview_sums_up_the_account_and_logs_out()
        {
            // Shows needs a Label whose text matches exactly, so currency and number formatting
            // must match character for character.
            Assert.True(Shows("1002003004005006") && Shows("$2,500.75") && Shows("Active"));
            Assert.Equal("2", Text("pendingPayments"));
            Assert.Equal("1", Text("pendingDrafts"));
            Assert.Equal("Authorization Required", Text("recentlyTransactionLbl"));
            Assert.Equal("3", Text("recentlyCompleted"));
            Assert.Equal("App Version: 1.0.0.00", Text("appVersionText"));

            // Answering No must leave the overview open. Answering Yes must return to LoginPage
            // and clear the stored login user.
            driver.Tap("logout.png");
            Alert("Are you sure you want to logout?", "No");
            Assert.Equal("OverviewPage", Page);
            driver.Tap("logout.png");
            Alert("Are you sure you want to logout?", "Yes");
            Assert.Equal("LoginPage", Page);
            Assert.Null(App.Database.GetLoginUser());
        }

        [Fact]
        public void Completed_lists_filters_expands_and_prints_a_statement()
        {
            driver.Tab("Completed");
            Assert.Equal("Displaying 1- 4 of 4 Completed Transactions", Text("headingText"));
            // Row details stay hidden until a row is tapped, as the City Credit tap below shows
            // with Settlement.
            Assert.False(Shows("Internal transfer"));

            driver.Tap("City Credit");
            Assert.True(Shows("Settlement"));

            // Choosing Payment narrows the list from 4 rows to 1. The later passes also choose Fee
            // and tap Payment again, after which Settlement is no longer shown.
            driver.Tap("filter.png");
            driver.Tap("Payment");
            driver.Tap("Apply");
            Assert.Equal("Displaying 1- 1 of 1 Completed Transactions", Text("headingText"));
            driver.Tap("City Credit");
            Assert.True(Shows("Settlement"));
            driver.Tap("filter.png");
            driver.Tap("Fee");
            driver.Tap("Apply");
            driver.Tap("filter.png");
            driver.Tap("Payment");
            driver.Tap("Apply");
            Assert.False(Shows("Settlement"));

            driver.Tap("download.png");
            // Downloads.Last() is taken as the newest saved file, and a PDF starts with the "%PDF"
            // header.
            Assert.Equal("%PDF", File.ReadAllText(Phone.Downloads.Last()).Substring(0, 4));
        }

        [Fact]
        public void Scheduled_authorizes_payments_and_prints_a_statement()
        {
            driver.Tab("Scheduled");
            Assert.Equal("Displaying 1- 4 of 4 Scheduled Transactions", Text("headingText"));
            // One box is checked before filtering. After the Payment filter, no empty box remains
            // among the visible views.
            driver.Tap("check_box_empty.png");
            driver.Tap("filter.png");
            driver.Tap("Payment");
            driver.Tap("Apply");
            Assert.DoesNotContain(driver.Views(), view => ((view.Element as Image)?.Source as FileImageSource)?.File == "check_box_empty.png");
            driver.Tap("filter.png");
            driver.Tap("Fee");
            driver.Tap("Apply");
            driver.Tap("Save");
            Alert("Authorization(s) request submitted successfully.", "Ok");

            // Restarting the app reloads the Scheduled list, so the count of 2 empty boxes
            // reflects what the submitted authorization changed.
            driver.Start();
            driver.Tab("Scheduled");
            Assert.Equal(2, driver.Views().Count(view => ((view.Element as Image)?.Source as FileImageSource)?.File == "check_box_empty.png"));

            driver.Tap("download.png");
            Assert.EndsWith("scheduled-transactions.pdf", Phone.Downloads.Last());
            Assert.Equal("%PDF", File.ReadAllText(Phone.Downloads.Last()).Substring(0, 4));
        }

        [Fact]
        public void Settings_update_contact_and_address_after_checks()
        {
            driver.Tab("My Account");
            // "6060" has four digits, one short of the five the zip check needs.
            driver.Type("txtPinCode", "6060");
            driver.Tap("Update");
            Alert("The Zip Code must be 5 characters long.");

            driver.Type("txtPhone", "5550100777");
            driver.Type("txtEmail", "jane+1@example.com");
            driver.Type("txtCity", "Chicago");
            driver.Type("txtPinCode", "60601");
            driver.Pick("pickerState", "Indiana");
            driver.Tap("Update");
            Alert("An email has been sent to Customer Support with your change request.");

            driver.Tap("Account");
            driver.Tap("Contact");
            Assert.Equal("Chicago", Text("txtCity"));
            // The picked state "Indiana" reads back as "IN", and the typed digits read back
            // formatted as a phone number.
            Assert.Equal("IN", Text("chooseStateLbl"));
            Assert.Equal("(555) 010-0777", Text("txtPhone"));
            Assert.Equal("jane+1@example.com", Text("txtEmail"));
        }

        [Fact]
        public void Settings_show_bank_and_account_names()
        {
            driver.Tab("My Account");
            driver.Tap("Bank");
            // Only the last four digits of the seeded account number are shown.
            Assert.Equal("********6789", Text("txtBankAccountNo"));
            Assert.Equal("Checking", Text("chooseBankAccountTypeLbl"));
            driver.Tap("Account");
            Assert.Equal("Jane", Text("txtFirstName1"));
        }

        [Fact]
        public void Settings_update_security_answers_and_change_password()
        {
            driver.Tab("My Account");
            driver.Tap("Security");
            Assert.Equal("Rex", Text("txtAns1"));
            driver.Tap("chooseQstn1Lbl");
            driver.Pick("chooseQstn1", "What was your first car?");
            driver.Type("txtAns1", "Beetle");
            driver.Tap("saveBtn");
            Alert("Update Successful");

            // A whitespace-only new password fails the rules check, so only the message prefix is
            // compared.
            ChangePassword("Secret#2026", "   ", "Changed#2027");
            Assert.StartsWith("Your Password should include", driver.Alert);
            driver.Answer("OK");

            // The new entries stay filled after the wrong-password alert, so fixing only the
            // current password is enough to succeed.
            ChangePassword("Wrong#2026", "Changed&2027+", "Changed&2027+");
            Alert("The current password is incorrect.");
            driver.Type("txtCurrentPswrd", "Secret#2026");
            driver.Tap("changePasswordBtn");
            Alert("Your password was updated successfully!");
            Assert.Equal("LoginPage", Page);

            LogIn("jdoe", "Changed&2027+");
            // The login question is chosen at random, so any of the three questions passes.
            Assert.Contains(Text("questionText"), new[] { "What was your first car?", "In what city were you born?", "What is your favorite color?" });
        }

        [Fact]
        public void Settings_show_a_failed_request_and_keep_running()
        {
            driver.Tab("My Account");
            driver.Tap("Security");
            // With the API stopped, each request fails, and the alert starts with the exception's
            // type name. The app must stay on AccountSettings.
            StopApi();
            ChangePassword("Secret#2026", "Changed#2027", "Changed#2027");
            FailedRequestAlert();

            driver.Type("txtAns1", "Beetle");
            driver.Tap("saveBtn");
            FailedRequestAlert();
            Assert.Equal("AccountSettings", Page);
        }
    }
}
