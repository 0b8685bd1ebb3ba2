using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Rg.Plugins.Popup.Services;
using SydeVex.Api;
using SydeVex.Headless;
using SydeVex.Host;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SydeVex.Tests
{
    /// <summary>
    /// Each test gets a fresh API (seeded from data.json, on one local port for the whole run, as
    /// the app reads its address once), an empty local database and a newly started App.
    /// </summary>
    public abstract class Session : IDisposable
    {
        static readonly string url;
        readonly WebApplication api;
        protected readonly Driver driver = new Driver();

        static Session()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
            Environment.SetEnvironmentVariable("SYDEVEX_API_URL", url);
            Phone.Setup(Path.Combine(Path.GetTempPath(), "sydevex-tests-" + Guid.NewGuid().ToString("N")));
        }

        protected Session()
        {
            api = ApiServer.Build(new[] { "--urls", url }, Path.Combine(AppContext.BaseDirectory, "data.json"));
            api.StartAsync().Wait();
            App.Database.ClearLoginDetails();
            App.Database.ClearSecurityQuestionDetails();
            PopupNavigation.Instance.PopAllAsync();
            HeadlessPlatform.Alerts.Clear();
            driver.Start();
        }

        public void Dispose() => api.DisposeAsync().AsTask().Wait();

        protected string Page => driver.CurrentPage.GetType().Name;

        protected string Text(string name) => driver.Find(name) switch
        {
            Label label => label.Text,
            InputView entry => entry.Text,
            var other => other.ToString()
        };

        protected bool Shows(string text) => driver.Views().Any(view => (view.Element as Label)?.Text == text);

        /// <summary>Checks the open alert's message and closes it with the given button.</summary>
        protected void Alert(string message, string button = "OK")
        {
            Assert.Equal(message, driver.Alert);
            driver.Answer(button);
        }

        /// <summary>Stops the API, so the next request fails as on a dropped connection.</summary>
        protected void StopApi() => Task.Run(() => api.StopAsync()).Wait();

        /// <summary>Checks that the open alert shows the failed request and closes it.</summary>
        protected void FailedRequestAlert()
        {
            Assert.StartsWith("System.Net.Http.HttpRequestException", driver.Alert);
            driver.Answer("OK");
        }

        /// <summary>Fills the three password entries of a change-password form and taps its button.</summary>
        protected void ChangePassword(string current, string next, string confirm)
        {
            driver.Type("txtCurrentPswrd", current);
            driver.Type("txtNewPswrd", next);
            driver.Type("txtConfirmNewPswrd", confirm);
            driver.Tap("changePasswordBtn");
        }

        protected void LogIn(string user, string password = "Secret#2026")
        {
            driver.Type("txtEmail", user);
            driver.Type("txtPassword", password);
            driver.Tap("LOGIN");
        }

        /// <summary>Answers the random question jdoe's seed answers cover, reaching the tabs.</summary>
        protected void LogInToTabs()
        {
            LogIn("jdoe");
            var question = Text("questionText");
            driver.Type("txtAnswer", question.Contains("pet") ? "Rex" : question.Contains("city") ? "Paris" : "Blue");
            driver.Tap("Submit");
            Assert.Equal("OverviewPage", Page);
        }
    }
}
