/*
 * Gathers the shared user-facing messages, app settings and small static helpers used by the pages
 * and the HTTP layer. The helpers check connectivity, test email and password text with regular
 * expressions, test for digits only, and show alerts on the current main page. UnAuthorize also
 * ends the session by clearing the stored login and making a new login page the root.
 */
using System;
using System.Net.Mail;
using System.Text.RegularExpressions;
using Xamarin.Forms;


using Plugin.Connectivity;  //for checking connection

namespace SydeVex.Repository
{
    public class CommonLib
    {
        /// <summary>
        /// Shown by HttpClientBase when a request times out and HttpClient throws
        /// TaskCanceledException.
        /// </summary>
        public static string lowServerMsg = "Network connection is slow, please try again later";
        public static string checkInternetConnection = "Please check your internet connection";
        public static string loginErrorMsg = "The user name or password is incorrect.";
        public static string registerSuccessMsg = "Registration Successful";
        public static string forgotPasswordSuccessMsg = "Success: 'Your request for your password was sent successfully!'";
        public static string changePasswordSuccessMsg = "Your password was updated successfully!";
        public static string updateAddressSuccessMsg = "An email has been sent to Customer Support with your change request.";
        public static string unauthorizeMsg = "Session Expires, Please login again to continue.";
        public static string noInternet = "Please check your internet connection.";
        public static string noData = "No data found";
        public static string Completed = "Completed";
        public static string Scheduled = "Scheduled";
        public static string SyncfusionLicense = "YOUR_SYNCFUSION_LICENSE_KEY";
        public static string DatabaseName = "DBGCS.db3";
        public static string AndroidHockeyAppID = "YOUR_ANDROID_HOCKEYAPP_ID";
        public static string iOSHockeyAppID = "YOUR_IOS_HOCKEYAPP_ID";

        /// <summary>
        /// Check the internet connection
        /// 
        /// </summary>
        /// <returns>true: If have internet connection.</returns>
        /// <returns>false: If no internet connection.</returns>
        public static bool checkconnection()
        {
            return CrossConnectivity.Current.IsConnected;
        }

        public static bool CheckValidEmail(string Email)
        {
            return Regex.IsMatch(Email, @"^([A-Za-z0-9_]+([-+.'][A-Za-z0-9_]+)*)@([A-Za-z0-9_]([-.][A-Za-z0-9_])*)+[.][A-Za-z0-9]{2,16}$"); //check Email
        }

        public static bool CheckValidPassword(string password)
        {
            // Needs eight or more characters, one uppercase letter and one of # ? ! @ $ % ^ & * -,
            // with no digit or lowercase needed: "Abcdefg!" passes, "abcdefg!" fails.
            return Regex.IsMatch(password, @"^(?=.*[A-Z])(?=.*?[#?!@$%^&*-]).{8,}"); //Check Txt Pwd
        }

        public static async void alertbox(string message)
        {
            // A period is appended to every message, so callers pass text without a final stop.
            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", message + ".", "OK");
        }

        public static async void UnAuthorize()
        {
            // Awaiting the alert first means the message is dismissed before the saved login is
            // cleared and the navigation stack is replaced.
            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", unauthorizeMsg, "OK");
            App.Database.ClearLoginDetails();
            Application.Current.MainPage = new NavigationPage(new LoginPage());
        }

        public static bool IsDigitsOnly(string str)
        {
            // An empty string returns true, because the loop never runs.
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }
            return true;
        }
    }
}
