/*
 * Code-behind for a page of scheduled transactions. The constructor loads the stored login and
 * shows the account id in a hidden picker and a disabled entry. It then either shows the offline
 * panel or binds a new SchedulesGroup as the page context. Row taps pass each row's
 * GetScheduledTransactionsData to commands on that SchedulesGroup. The download tap builds a PDF
 * from the static scheduledClientTransactionModels list, writes it to a temporary file and passes
 * the path to a platform helper.
 */
using SydeVex.DependencyInterface;
using SydeVex.Models;
using SydeVex.Repository;
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydeVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePage : ContentPage
    {
        private readonly SaveLoginResponse loginDetails;
        private readonly Services.StatementService statementService;

        public static string Name = string.Empty;
        public static string Address1 = string.Empty;
        public static string Address2 = string.Empty;
        /// <summary>
        /// Static, so every instance of the page shares it. GeneratePdf exports whatever it holds
        /// at the moment of the tap, not the bound List.
        /// </summary>
        public static List<ScheduledClientTransactionModel> scheduledClientTransactionModels = new List<ScheduledClientTransactionModel>();

        public SchedulePage()
        {
            InitializeComponent();
            this.loginDetails = App.Database.GetLoginUser();
            this.statementService = new Services.StatementService();
            this.BackgroundColor= (Color)Xamarin.Forms.Application.Current.Resources["PrimaryGrayBackgroundColor"];

            // The picker gets exactly one item, the account id, so index 0 is the only choice it
            // can report.
            pickerPerson.Items.Add(loginDetails.account_id);
            if (!CommonLib.checkconnection())
            {
                //if internet isn't available
                NoInternetContentView.IsVisible = true;
                dropDownLayout.IsVisible = false;
                schedulesFilters.IsVisible = false;
            }
            else
            {
                //if internet is available
                NoInternetContentView.IsVisible = false;
                dropDownLayout.IsVisible = true;
                schedulesFilters.IsVisible = true;

                //initializing drop down selected item
                choosePersonLbl.Text = loginDetails.account_id;

                // The context is set only in this online branch. The tap handlers below cast it
                // back to SchedulesGroup to reach its commands.
                this.BindingContext = new SchedulesGroup();
            }
        }

        private void State_Icon_Tapped(object sender, EventArgs e)
        {

            // The sender is a view inside the repeater's item template, so its BindingContext is
            // that row's data item.
            var currentItem = sender as View;

            var transaction =
                currentItem?.BindingContext as GetScheduledTransactionsData;

            SchedulesGroup schedulesGroup = this.BindingContext as SchedulesGroup;
            schedulesGroup.Drop_Image_Command.Execute(transaction);

        }

        private void Check_Box_Tapped(object sender, EventArgs e)
        {


            var currentItem = sender as View;


            var transaction =
                currentItem?.BindingContext as GetScheduledTransactionsData;

            SchedulesGroup schedulesGroup = this.BindingContext as SchedulesGroup;
            schedulesGroup.Check_Box_Image_Command.Execute(transaction);
        }

        private void downloadImage_Tapped(object sender, EventArgs e)
        {
            SchedulesGroup appBindingContext = (SchedulesGroup)this.BindingContext;
            if (appBindingContext != null)
            {
                // Only a null List shows the no-data alert; an empty but non-null List still goes
                // on to export.
                if (appBindingContext.List != null)
                {
                    GeneratePdf();
                }
                else
                {
                    DisplayAlert("", CommonLib.noData, "OK");
                }
            }
        }

        private async void GeneratePdf()
        {
            // Android gets a permission request before the file is written.
            if(Device.RuntimePlatform == Device.Android)
            {
                DependencyService.Get<IStoragePermissions>().GetContactPermissions();
            }
            var fileHelper = DependencyService.Get<ISystemHelper>();
            var pdf = await statementService.GenerateScheduledTransactionsPdfStatement(scheduledClientTransactionModels);
           
            // A new GUID in each name keeps repeated exports from overwriting one another in the
            // temporary directory.
            var fileName = $"{Guid.NewGuid()}-scheduled-transactions.pdf";

            var temporaryFilePath = Path.Combine(fileHelper.GetTemporaryDirectory(fileName), fileName);
            pdf.Save(temporaryFilePath);
            fileHelper.DownloadFile(temporaryFilePath);

        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var listView = sender as ListView;
            // Clearing the selection removes the highlight and lets the same row raise ItemTapped
            // again.
            listView.SelectedItem = null;
        }
        private void pickerPerson_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies the chosen picker item into the disabled entry, which serves as the visible
            // dropdown text.
            choosePersonLbl.Text = pickerPerson.Items[pickerPerson.SelectedIndex];
        }
    }
}
