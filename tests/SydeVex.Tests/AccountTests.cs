/*
 * Tests the app's account flows end to end through the Session base class: login, registration, a
 * forgotten and then changed password, and choosing and then answering security questions. Each
 * test drives the screens with driver taps, typed text and picker choices. It then checks the
 * alert text it expects, the page name in Page, and what the app saved through App.Database. The
 * forgotten-password tests read the temporary password from ApiServer.Outbox. Some tests call
 * StopApi just before an action to check that a failed request shows an alert and leaves the user
 * on the same page.
 */
using System;
using System.Linq;
using SydeVex.Api;
using Xunit;

namespace SydeVex.Tests
{
    public class AccountTests : Session
    {
        [Fact]
        public void Start_routes_by_saved_login_answers_and_expiry()
        {
            Assert.Equal("LoginPage", Page);
            LogInToTabs();
            // driver.Start relaunches the app over whatever App.Database holds, so each block
            // below changes the saved data and then checks which page the start routes to.
            driver.Start();
            Assert.Equal("OverviewPage", Page);

            App.Database.ClearSecurityQuestionDetails();
            driver.Start();
            Assert.Equal("ChooseSecurityQuestions", Page);

            App.Database.SaveSecurityQuestionAnswer(new Models.SecurityQuestionsSaved { IsAnswered = true });
            var login = App.Database.GetLoginUser();
            // Moving the login time back by expires_in plus one second leaves the token just
            // expired: with expires_in 3600 the time becomes 3601 seconds ago. The start then
            // sends the user to LoginPage and removes the saved login.
            login.logged_in_time = DateTime.Now.AddSeconds(-login.expires_in - 1);
            App.Database.SaveLoggedUser(login);
            driver.Start();
            Assert.Equal("LoginPage", Page);
            Assert.Null(App.Database.GetLoginUser());
        }

        [Fact]
        public void Login_saves_token_and_rejects_empty_or_wrong_password()
        {
            // Nothing has been typed yet, so the user-name check is the first to refuse.
            driver.Tap("LOGIN");
            Alert("Please Enter User Name.");
            LogIn("jdoe", "wrong");
            Alert("The user name or password is incorrect.", "Ok");
            Assert.Null(App.Database.GetLoginUser());

            LogIn("jdoe");
            Assert.Equal("ChooseSecurityQuestions", Page);
            // A first login saves the token record with the account id the API returns for jdoe,
            // and it goes to choosing security questions because no answer is saved yet.
            Assert.Equal("1002003004005006", App.Database.GetLoginUser().account_id);
        }

        [Fact]
        public void Register_creates_a_login_once_account_and_ssn_match()
        {
            driver.Tap("Sign Up Here");
            driver.Type("txtUserName", "alee");
            // The verify field differs by one letter, so the user-name match check fires before
            // the password and account checks run.
            driver.Type("txtVerifyUserName", "alex");
            driver.Tap("SIGN UP");
            Alert("User Name and Verify User Name not matched.");
            driver.Type("txtVerifyUserName", "alee");
            driver.Type("txtPassword", "Secret&2026+");
            driver.Type("txtVerifyPassword", "Secret&2026+");
            // 300400 has 6 characters, short of the 16 the length check asks for. The 16-character
            // number typed next passes, and the SSN is then checked against the API's records.
            driver.Type("txtAccountNo", "300400");
            driver.Tap("SIGN UP");
            Alert("The Account Number must be 16 characters long.");
            driver.Type("txtAccountNo", "3004005006007008");
            driver.Type("txtSSN", "0000");
            driver.Tap("SIGN UP");
            Alert("The account number and SSN do not match our records.");

            driver.Type("txtSSN", "4444");
            driver.Tap("SIGN UP");
            Alert("Registration Successful");
            Assert.Equal("LoginPage", Page);
            LogIn("alee", "Secret&2026+");
            Assert.Equal("ChooseSecurityQuestions", Page);
        }

        [Fact]
        public void Forgot_password_mails_a_temporary_one_that_must_be_changed()
        {
            driver.Tap("Forgot Password?");
            // No account matches this entry, so the app shows the support-call message instead of
            // the mail-sent one.
            driver.Type("txtEmail", "nobody");
            driver.Tap("Send Reset Instructions");
            Assert.StartsWith("Please call customer support", driver.Alert);
            driver.Answer("OK");

            driver.Type("txtEmail", "jdoe");
            driver.Tap("Send Reset Instructions");
            Alert("An email has been sent containing the temporary password");
            // The last outbox mail for jdoe carries the temporary password as its text.
            var temporary = ApiServer.Outbox.Last(mail => mail.UserName == "jdoe").Text;

            LogIn("jdoe", temporary);
            // A login with the temporary password leads to ChangePasswordPage instead of the
            // security questions.
            Assert.Equal("ChangePasswordPage", Page);
            ChangePassword(temporary, "weak", "weak");
            Assert.StartsWith("Your Password should include", driver.Alert);
            driver.Answer("OK");

            // A new password of only spaces is refused by the same strength rule that refused
            // "weak".
            driver.Type("txtNewPswrd", "   ");
            driver.Tap("changePasswordBtn");
            Assert.StartsWith("Your Password should include", driver.Alert);
            driver.Answer("OK");

            driver.Type("txtNewPswrd", "Changed&2027+");
            driver.Type("txtConfirmNewPswrd", "Changed&2027+");
            driver.Tap("changePasswordBtn");
            Alert("Your password was updated successfully!");
            // A successful change clears the saved login, so the next login must use the new
            // password.
            Assert.Null(App.Database.GetLoginUser());
            LogIn("jdoe", "Changed&2027+");
            Assert.Equal("ChooseSecurityQuestions", Page);
        }

        [Fact]
        public void Change_password_page_shows_a_failed_request_and_keeps_running()
        {
            driver.Tap("Forgot Password?");
            driver.Type("txtEmail", "jdoe");
            driver.Tap("Send Reset Instructions");
            driver.Answer("OK");
            var temporary = ApiServer.Outbox.Last(mail => mail.UserName == "jdoe").Text;
            LogIn("jdoe", temporary);
            // The API is stopped after the login has succeeded, so only the change-password
            // request fails.
            StopApi();
            ChangePassword(temporary, "Changed#2027", "Changed#2027");
            FailedRequestAlert();
            Assert.Equal("ChangePasswordPage", Page);
        }

        [Fact]
        public void Security_questions_are_saved_then_verified_with_limited_attempts()
        {
            LogIn("jroe");
            driver.Tap("Save");
            Assert.Equal("ChooseSecurityQuestions", Page);
            driver.Tap("chooseQstn1Lbl");
            driver.Pick("chooseQstn1", "What was the name");
            driver.Tap("chooseQstn2Lbl");
            // Choosing a question already taken by another picker raises an alert, and the same
            // picker then accepts a different question.
            driver.Pick("chooseQstn2", "What was the name");
            Alert("Question already selected, Please select another option.");
            driver.Pick("chooseQstn2", "In what city");
            driver.Tap("chooseQstn3Lbl");
            driver.Pick("chooseQstn3", "What is your favorite");
            driver.Type("txtAns1", "Rex");
            driver.Type("txtAns2", "Rome");
            driver.Tap("Save");
            Alert("Please Enter Answer 3.");
            driver.Type("txtAns3", "Red");
            driver.Tap("Save");
            Alert("Update Successful");
            Assert.Equal("OverviewPage", Page);

            // A restart with the answers saved is followed by clearing the answer record, so the
            // next start asks for an answer to a stored question through txtAnswer.
            driver.Start();
            App.Database.ClearSecurityQuestionDetails();
            driver.Start();
            // Attempts 1 and 2 each report a wrong answer. The third wrong answer raises the two
            // lockout alerts in turn instead.
            for (var attempt = 1; attempt < 3; attempt++)
            {
                driver.Type("txtAnswer", "wrong");
                driver.Tap("Submit");
                Alert("The answer is incorrect.");
            }
            driver.Type("txtAnswer", "wrong");
            driver.Tap("Submit");
            Alert("You have exceeded the maximum number of attempts");
            Alert("Please contact customer service 800-555-0100");
            // After the lockout, the screen must offer a way out, found either as the text Logout
            // or as the LogOutBtn element.
            Assert.True(Shows("Logout") || driver.Find("LogOutBtn") != null);
        }

        [Fact]
        public void Right_answer_opens_the_tabs_and_is_remembered()
        {
            LogInToTabs();
            // The answered flag saved here is what lets a later start skip the questions and open
            // OverviewPage, as the first test checks.
            Assert.True(App.Database.GetSecurityQuestionAnswer().IsAnswered);
        }

        [Fact]
        public void Security_questions_show_a_failed_save_and_keep_running()
        {
            LogIn("jroe");
            driver.Tap("chooseQstn1Lbl");
            driver.Pick("chooseQstn1", "What was the name");
            driver.Tap("chooseQstn2Lbl");
            driver.Pick("chooseQstn2", "In what city");
            driver.Tap("chooseQstn3Lbl");
            driver.Pick("chooseQstn3", "What is your favorite");
            driver.Type("txtAns1", "Rex");
            driver.Type("txtAns2", "Rome");
            driver.Type("txtAns3", "Red");
            // All three questions and answers are filled in before the API stops, so the failure
            // comes from the save request itself and not from a missing field.
            StopApi();
            driver.Tap("Save");
            FailedRequestAlert();
            Assert.Equal("ChooseSecurityQuestions", Page);
        }

        [Fact]
        public void Security_answer_check_shows_a_failed_request_and_keeps_running()
        {
            LogIn("jdoe");
            // jdoe already has questions on record, so the page shows the answer field, and with
            // the API stopped the check request fails.
            StopApi();
            driver.Type("txtAnswer", "Rex");
            driver.Tap("Submit");
            FailedRequestAlert();
            Assert.Equal("ChooseSecurityQuestions", Page);
        }
    }
}
