/*
 * Code-behind for the completed-transactions page. The constructor checks connectivity and either
 * shows the offline view or binds a CompletedGroup view model. Row taps are passed to that model's
 * command. The download tap builds a PDF with StatementService, saves it to a temporary path and
 * hands it to the platform download helper.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SydeVex
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class CompletedTransactions : ContentPage
	{
        private readonly Services.StatementService statementService;

        public CompletedTransactions ()
		{
			InitializeComponent ();
            statementService = new Services.StatementService();
            this.BackgroundColor = (Color)Application.Current.Resources["PrimaryGrayBackgroundColor"];
            // getLoginDetails is a field initializer, so it is already loaded from the local
            // database before this constructor body runs.
            pickerPerson.Items.Add(getLoginDetails.account_id);
            if (!Repository.CommonLib.checkconnection())
            {
                NoInternetContentView.IsVisible = true;
                schedulesFilters.IsVisible = false;
                dropDownLayout.IsVisible = false;
            }
            else
            {
                schedulesFilters.IsVisible = true;
                dropDownLayout.IsVisible = true;
                choosePersonLbl.Text = getLoginDetails.account_id;
                // The view model is only bound when online, so offline the page keeps no
                // BindingContext.
                BindingContext = new Models.CompletedGroup();
            }
           
        }

        private void State_Icon_Tapped(object sender, EventArgs e)
        {
            View stateIconData = sender as View;
            // The sender is the tapped Frame, whose BindingContext is the row item supplied by the
            // RepeaterView template.
            var transaction = stateIconData?.BindingContext as Models.GetCompletedTransactionsData;
            var completedGroup = BindingContext as Models.CompletedGroup;
            completedGroup.Drop_Image_Command.Execute(transaction);
        }

        private readonly Models.SaveLoginResponse getLoginDetails = App.Database.GetLoginUser();

        private void Download_Image_Tapped(object sender, EventArgs e)
        {
            // Offline the BindingContext is null, and the cast passes null through, so the check
            // below ignores the tap.
            var bindingContext = (Models.CompletedGroup)BindingContext;
            if (bindingContext != null)
            {
                if (bindingContext.List != null)
                {
                    GeneratePdf();
                }
                else
                {
                    DisplayAlert("", Repository.CommonLib.noData, "OK");
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        public static List<Models.CompletedClientTransactionModel> completedClientTransactionModels = new List<Models.CompletedClientTransactionModel>();

        public async void GeneratePdf()
        {
            if (Device.RuntimePlatform == "Android")
            {
                DependencyService.Get<DependencyInterface.IStoragePermissions>().GetContactPermissions();
            }
            DependencyInterface.ISystemHelper helper = DependencyService.Get<DependencyInterface.ISystemHelper>();
            // This renders the static completedClientTransactionModels list; the bound List is
            // only checked for null before this is called.
            PdfSharp.Pdf.PdfDocument document = await statementService.GeneratePdf(completedClientTransactionModels);
            // A fresh GUID prefix gives each export its own file name.
            var fileName = $"{Guid.NewGuid()}-completed-transactions.pdf";
            var filePath = System.IO.Path.Combine(helper.GetTemporaryDirectory(fileName), fileName);
            document.Save(filePath);
            helper.DownloadFile(filePath);
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var listView = sender as ListView;
            listView.SelectedItem = null;
        }

        private void pickerPerson_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The picker only ever holds the login's account id, which is copied into the disabled
            // entry.
            choosePersonLbl.Text= pickerPerson.Items[pickerPerson.SelectedIndex];
        }
    }
}
