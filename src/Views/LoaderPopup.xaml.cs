/*
 * Code-behind for a popup page whose markup shows a spinning indicator, plus a static helper that
 * dismisses every open popup at once without animation.
 */
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SydeVex.Views
{
    public partial class LoaderPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public LoaderPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// CloseAllPopup
        /// </summary>
        public static async void CloseAllPopup()
        {
            // Pops only when the popup stack holds at least one page.
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                await Application.Current.MainPage.Navigation.PopAllPopupAsync(false);
            }
        }
    }
}
