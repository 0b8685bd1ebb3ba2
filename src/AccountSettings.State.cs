/*
 * Declares static state for the account settings page: three security questions with their
 * answers, email, phone and address parts, several boolean flags and a shared list of security
 * questions. Because every field is static, the values outlive any one page instance and last for
 * the life of the process.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Syncfusion.SfPicker.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydeVex.Models;
using SydeVex.Repository;
using static SydeVex.Repository.CommonLib;

namespace SydeVex
{
    public partial class AccountSettings : ContentPage
    {
        public static bool check1 = false;
        public static bool check2 = false;
        public static bool check3 = false;
        public static string emailAddress = string.Empty;
        public static bool questionsLoaded = false;
        public static string getAns1 = string.Empty;
        public static string getAns2 = string.Empty;
        public static string getAns3 = string.Empty;
        public static string getQstn1 = string.Empty;
        public static string getQstn2 = string.Empty;
        public static string getQstn3 = string.Empty;
        public static string getEmail = string.Empty;
        public static string getCity = string.Empty;
        public static string getPhone = string.Empty;
        public static string getAddress1 = string.Empty;
        public static string getAddress2 = string.Empty;
        public static string getZipCode = string.Empty;
        public static string getState = string.Empty;
        public static string getCountry = string.Empty;
        public static bool addressLoaded = false;
        public static bool isReset = false;
        /// <summary>
        /// Created once when the type loads and shared by every page instance; as an
        /// ObservableCollection it notifies bound views when items are added or removed.
        /// </summary>
        public static ObservableCollection<string> _loadSecurityQuestions = new ObservableCollection<string>();
    }
}
