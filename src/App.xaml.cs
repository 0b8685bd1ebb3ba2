/*
 * Chooses the start page at launch from the locally saved session. With no saved access token the
 * user goes to sign-in. A token without answered security questions leads to question setup.
 * Answered questions lead to the main tabs while the token is still valid; once it has expired,
 * the saved login is cleared and the user goes to sign-in. The local database is created lazily
 * through the static Database property and shared app-wide.
 */
using System;
using System.Threading.Tasks;
using SydeVex.Data;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydeVex.DependencyInterface;
using static SydeVex.Repository.CommonLib;
using SydeVex.Views;
using SydeVex.Models;

namespace SydeVex
{
    public partial class App : Application
    {
        private static Database database;
        SaveLoginResponse getLoginDetails = Database.GetLoginUser();
        /// <summary>
        /// Field initializers run in order, and this one reads the static field directly, so it
        /// relies on the line above having created the database through the Database property.
        /// </summary>
        SecurityQuestionsSaved savedSecurityAnswer = database.GetSecurityQuestionAnswer();
        public App()
        {
            //Register Syncfusion license
            SyncfusionLicenseProvider.RegisterLicense(SyncfusionLicense);

            InitializeComponent();
            // Blocks until the first page is pushed, so MainPage is set before the constructor
            // returns.
            CreateMainPageAsync().Wait();
        }

        /// <summary>
        /// Works on navigation 
        /// </summary>
        private async Task CreateMainPageAsync()
        {
            NavigationPage navigationPage = new NavigationPage();

            if (!string.IsNullOrEmpty(getLoginDetails?.access_token))
            {
                if (savedSecurityAnswer?.IsAnswered ?? false)
                {

                    // Holds the expiry moment rather than a span: a login at 10:00 with expires_in
                    // 3600 stays valid until 11:00.
                    var diffInSeconds = getLoginDetails.logged_in_time.AddSeconds(getLoginDetails.expires_in);
                    if (diffInSeconds > DateTime.Now)
                    {
                        await navigationPage.PushAsync(
                      new Views.TabbedMainPage());
                    }
                    else
                    {
                        Database.ClearLoginDetails();
                        await navigationPage.PushAsync(
                        new LoginPage());
                    }
                }
                else
                {
                    await navigationPage.PushAsync(
                 new ChooseSecurityQuestions());
                }
            }
            else
            {
                await navigationPage.PushAsync(
                  new LoginPage());
            }



            MainPage = navigationPage;
         

        }
        public static Database Database
        {
            get
            {
                if (database == null)
                {
                    database = new Database(DependencyService.Get<IFileHelper>().GetLocalFilePath(DatabaseName));
                }
                return database;
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {

        }
    }
}
