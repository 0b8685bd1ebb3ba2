/*
 * Runs a page that either checks one saved security answer or collects three new
 * question-and-answer pairs. The constructor clears locally stored question details and starts
 * GetSecurityQuestions, which loads the question catalogue into a text-to-id dictionary and into
 * the three pickers. It then calls GetSecurityQuestionsAnswers, which picks the mode: saved
 * answers show frameMain with one randomly chosen question, and no answers show the
 * manageSecurityOption form. Checking runs through Submit_Clicked and VerifyAnswer; setup runs
 * through the picker OK handlers, Save_Clicked and UpdateSecurityQuestionsDetails. Both successful
 * paths end in LoadTabbedMainPage, and each method that calls the server first checks connectivity
 * and stops with an alert when offline.
 */
using SydeVex.CustomControls;
using SydeVex.Models;
using SydeVex.Repository;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfPicker.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using Xamarin.Forms;

namespace SydeVex.Views
{
    public partial class ChooseSecurityQuestions : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and reused by every server call on this page.
        /// </summary>
        private readonly HttpClientBase httpClientBase;

        /// <summary>
        /// Shared success exit for both the verify and setup paths. It records locally that the
        /// questions have been answered, then replaces the application's root page. Because the
        /// root is replaced rather than pushed onto, the user cannot navigate back to this page.
        /// </summary>
        private void LoadTabbedMainPage()
        {
            SecurityQuestionsSaved securityQuestionsSaved = new SecurityQuestionsSaved();
            securityQuestionsSaved.IsAnswered = true;
            App.Database.SaveSecurityQuestionAnswer(securityQuestionsSaved);

            Xamarin.Forms.Application.Current.MainPage = new TabbedMainPage();
        }

        /// <summary>
        /// Maps question text to question id. Save_Clicked looks up ids by text, and
        /// GetSecurityQuestionsAnswers looks up text by id through the values.
        /// </summary>
        private Dictionary<string, string> _dictionarySecurityQuestions = new Dictionary<string, string>();
        public Dictionary<string, string> selectedItems = new Dictionary<string, string>();
        /// <summary>
        /// Static, so the fetched phone number is shared by every instance of this page and
        /// outlives any one of them; VerifyAnswer appends it to the lockout message.
        /// </summary>
        public static string getPhoneNumber = string.Empty;
        /// <summary>
        /// Id of the question shown in questionText, which VerifyAnswer sends with the typed
        /// answer.
        /// </summary>
        public static string questionNumber = string.Empty;

        /// <summary>
        /// Baseline answers; the answer TextChanged handlers enable Save when any entry differs
        /// from its baseline.
        /// </summary>
        public static string getAns1 = string.Empty;
        public static string getAns2 = string.Empty;
        public static string getAns3 = string.Empty;

        /// <summary>
        /// Baseline question texts; the picker OK handlers enable Save when any label differs from
        /// its baseline.
        /// </summary>
        public static string getQstn1 = string.Empty;
        public static string getQstn2 = string.Empty;
        public static string getQstn3 = string.Empty;

        /// <summary>
        /// Static list of question texts that is replaced on each successful fetch; the same
        /// instance becomes the ItemsSource of all three pickers.
        /// </summary>
        public static ObservableCollection<string> _loadSecurityQuestions = new ObservableCollection<string>();
        public ChooseSecurityQuestions()
        {
            InitializeComponent();

            // Clears stored question details before any loading begins, so this page starts from
            // the server's data.
            App.Database.ClearSecurityQuestionDetails();

            httpClientBase = new HttpClientBase();
            NavigationPage.SetHasNavigationBar(this, false);
            // Async void, so the constructor returns before the questions load; the loader grid
            // shows progress until a mode is chosen.
            GetSecurityQuestions();
        }

        /// <summary>
        /// The picker is in Dialog mode, so each tap on the frame opens the dialog if it is closed
        /// and closes it if it is open.
        /// </summary>
        private void chooseQstn2_Tapped(object sender, System.EventArgs e)
        {
            chooseQstn2.IsOpen = !chooseQstn2.IsOpen;
        }

        /// <summary>
        /// Only column 0 gets a custom ItemView wrapping the item text in a QuestionData; the
        /// pickers bind to a flat list of strings, so every question falls in column 0.
        /// </summary>
        void Handle_OnPickerItemLoaded(object sender, PickerViewEventArgs e)
        {
            if (e.Column == 0)
            {
                QuestionData content = new QuestionData()
                {
                    Text = e.Item.ToString()
                };
                e.View = new ItemView(content);
            }
        }

        /// <summary>
        /// Wired to the picker's OkButtonClicked, so it runs when the user confirms a choice rather
        /// than on every selection change. If the pick matches the text of question 2 or 3, it
        /// shows an alert and returns before the label changes, which keeps the three questions
        /// distinct.
        /// </summary>
        private async void chooseQstn1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (chooseQstn2Lbl.Text == chooseQstn1.SelectedItem.ToString() || chooseQstn3Lbl.Text == chooseQstn1.SelectedItem.ToString())
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Question already selected, Please select another option.", "OK");
                chooseQstn1Lbl.Focus();
                return;
            }

            string selectedValue = chooseQstn1.SelectedItem.ToString();
            // Skips the update when SelectedItem's ToString is a collection's type name rather
            // than a question's text, so the label keeps its previous text.
            if (selectedValue != "System.Collections.ObjectModel.ObservableCollection`1[System.Object]")
            {
                chooseQstn1Lbl.Text = selectedValue;
            }

            // Save is enabled when any of the three labels differs from its baseline and disabled
            // when all three match. Only the questions are compared here; the answer handlers
            // compare only the answers, so the handler that ran last decides the button's state.
            if( getQstn2 != chooseQstn2Lbl.Text || getQstn1 != chooseQstn1Lbl.Text || getQstn3 != chooseQstn3Lbl.Text)
            {
                saveBtn.IsEnabled = true;
            }
            else
            {
                saveBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Same duplicate check, label update and Save toggle as question 1, applied to question 2
        /// against questions 1 and 3.
        /// </summary>
        private async void chooseQstn2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (chooseQstn1Lbl.Text == chooseQstn2.SelectedItem.ToString() || chooseQstn3Lbl.Text == chooseQstn2.SelectedItem.ToString())
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Question already selected, Please select another option.", "OK");
                chooseQstn2Lbl.Focus();
                return;
            }

            string selectedValue = chooseQstn2.SelectedItem.ToString();
            if (selectedValue != "System.Collections.ObjectModel.ObservableCollection`1[System.Object]")
            {
                chooseQstn2Lbl.Text = selectedValue;
            }

            if (getQstn2 != chooseQstn2Lbl.Text || getQstn1 != chooseQstn1Lbl.Text || getQstn3 != chooseQstn3Lbl.Text)
            {
                saveBtn.IsEnabled = true;
            }
            else
            {
                saveBtn.IsEnabled = false;
            }

            if (selectedItems.Keys.Contains("2"))
            {
                selectedItems.Remove("2");
            }
            else
            {
                selectedItems.Add("2", selectedValue);
            }
        }

        /// <summary>
        /// Same flow as the question 2 handler, applied to question 3 against questions 1 and 2.
        /// </summary>
        private async void chooseQstn3_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (chooseQstn1Lbl.Text == chooseQstn3.SelectedItem.ToString() || chooseQstn2Lbl.Text == chooseQstn3.SelectedItem.ToString())
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Question already selected, Please select another option.", "OK");
                chooseQstn3Lbl.Focus();
                return;
            }

            string selectedValue = chooseQstn3.SelectedItem.ToString();
            if (selectedValue != "System.Collections.ObjectModel.ObservableCollection`1[System.Object]")
            {
                chooseQstn3Lbl.Text = selectedValue;
            }
            if (getQstn2 != chooseQstn2Lbl.Text || getQstn1 != chooseQstn1Lbl.Text || getQstn3 != chooseQstn3Lbl.Text)
            {
                saveBtn.IsEnabled = true;
            }
            else
            {
                saveBtn.IsEnabled = false;
            }

            if (selectedItems.Keys.Contains("3"))
            {
                selectedItems.Remove("3");
            }
            else
            {
                selectedItems.Add("3", selectedValue);
            }
        }

        /// <summary>
        /// Recomputes Save from the three answers against their baselines; the picker handlers
        /// recompute it from the questions only.
        /// </summary>
        private void txtAns3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (getAns2 != txtAns2.Text || getAns1 != txtAns1.Text || getAns3 != txtAns3.Text)
            {
                saveBtn.IsEnabled = true;
            }
            else
            {
                saveBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Trims the three answers in place, then validates in a fixed order: Q1, A1, Q2, A2, Q3,
        /// A3. The first failure shows an alert, focuses that field and returns, so the user sees
        /// one problem at a time. A null entry becomes an empty string before the checks.
        /// </summary>
        private async void Save_Clicked(object sender, System.EventArgs e)
        {
            txtAns1.Text = txtAns1.Text == null ? string.Empty : txtAns1.Text.Trim();
            txtAns2.Text = txtAns2.Text == null ? string.Empty : txtAns2.Text.Trim();
            txtAns3.Text = txtAns3.Text == null ? string.Empty : txtAns3.Text.Trim();

            // The labels keep their XAML placeholder text until a question is confirmed, so
            // matching the placeholder means nothing was chosen.
            if (chooseQstn1Lbl.Text == "Select Your Question")
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Please choose Question 1.", "OK");
                chooseQstn1Lbl.Focus();
                return;
            }

            if (txtAns1.Text == string.Empty)
            {
                CommonLib.alertbox("Please Enter Answer 1");
                txtAns1.Focus();
                return;
            }

            if (chooseQstn2Lbl.Text == "Select Your Question")
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Please choose Question 2.", "OK");
                chooseQstn2Lbl.Focus();
                return;
            }

            if (txtAns2.Text == string.Empty)
            {
                CommonLib.alertbox("Please Enter Answer 2");
                txtAns2.Focus();
                return;
            }

            if (chooseQstn3Lbl.Text == "Select Your Question")
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Please choose Question 3.", "OK");
                chooseQstn3Lbl.Focus();
                return;
            }

            if (txtAns3.Text == string.Empty)
            {
                CommonLib.alertbox("Please Enter Answer 3");
                txtAns3.Focus();
                return;
            }


            // Index 0 is always present here, because empty answers already returned above.
            var startsWithWhiteSpaceAns1 = char.IsWhiteSpace(txtAns1.Text, 0);
            var startsWithWhiteSpaceAns2 = char.IsWhiteSpace(txtAns2.Text, 0);
            var startsWithWhiteSpaceAns3 = char.IsWhiteSpace(txtAns3.Text, 0);

            if (startsWithWhiteSpaceAns1 || startsWithWhiteSpaceAns2 || startsWithWhiteSpaceAns3)
            {
                CommonLib.alertbox("You can not add answers with white spaces");
                txtAns1.Focus();
                return;
            }

            List<PostSecurityQuestionAnswers> _objList = new List<PostSecurityQuestionAnswers>();

            var _objData1 = new PostSecurityQuestionAnswers();
            _objData1.answer = txtAns1.Text.Trim();
            _objData1.question = chooseQstn1Lbl.Text;
            // Looks up the id by question text. If the text is not a key, SingleOrDefault returns
            // a default pair and questionId is null.
            var id1 = _dictionarySecurityQuestions.Where(a => a.Key == chooseQstn1Lbl.Text).SingleOrDefault();
            _objData1.questionId = id1.Value;

            var _objData2 = new PostSecurityQuestionAnswers();
            _objData2.answer = txtAns2.Text.Trim();
            _objData2.question = chooseQstn2Lbl.Text;
            var id2 = _dictionarySecurityQuestions.Where(a => a.Key == chooseQstn2Lbl.Text).SingleOrDefault();
            _objData2.questionId = id2.Value;

            var _objData3 = new PostSecurityQuestionAnswers();
            _objData3.answer = txtAns3.Text.Trim();
            _objData3.question = chooseQstn3Lbl.Text;
            var id3 = _dictionarySecurityQuestions.Where(a => a.Key == chooseQstn3Lbl.Text).SingleOrDefault();
            _objData3.questionId = id3.Value;

            _objList.Add(_objData1);
            _objList.Add(_objData2);
            _objList.Add(_objData3);

            // Async void and not awaited, so Save_Clicked returns as soon as the request has
            // started.
            UpdateSecurityQuestionsDetails(_objList);
        }

        /// <summary>
        /// Shows a loader popup and posts all three pairs in one request. For each response with
        /// status OK, hasErrors on the first returned item decides the outcome: success disables
        /// Save, shows a message, closes the popup and enters the main page, while failure shows a
        /// retry message and leaves the form as it is for another attempt. A 401 status closes the
        /// popup and hands off to CommonLib.UnAuthorize; any other status shows the retry message.
        /// </summary>
        private async void UpdateSecurityQuestionsDetails(List<PostSecurityQuestionAnswers> postData)
        {
            try
            {
                if (!CommonLib.checkconnection())
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
                    return;
                }

                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());


                var result = await httpClientBase.UpdateSecurityQuestions(postData);
                foreach (var items in result)
                {
                    if (items.Key.StatusCode == HttpStatusCode.OK)
                    {
                        if (items.Value != null)
                        {
                            string message = "";

                            if (items.Value[0].hasErrors == false)
                            {
                                message = "Update Successful";
                                // Disabled before the alert, so Save cannot be pressed again while
                                // the success message is showing.
                                saveBtn.IsEnabled = false;
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", message, "OK");
                                LoaderPopup.CloseAllPopup();

                                LoadTabbedMainPage();
                            
                            }
                            else
                            {
                                message = "Something went wrong, Please try again later.";
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", message, "OK");
                                LoaderPopup.CloseAllPopup();

                                
                            }
                        }
                    }
                    else if (items.Key.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        LoaderPopup.CloseAllPopup();
                        CommonLib.UnAuthorize();
                    }
                    else
                    {
                        LoaderPopup.CloseAllPopup();
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Something went wrong, Please try again later.", "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                // Closes the loader before the alert so the message is not hidden behind it, and
                // leaves the form as it is for another attempt.
                LoaderPopup.CloseAllPopup();
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", ex.ToString(), "OK");
            }
        }

        /// <summary>
        /// Same recomputation as the txtAns3 handler, triggered by edits to answer 1.
        /// </summary>
        private void txtAns1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (getAns2 != txtAns2.Text || getAns1 != txtAns1.Text || getAns3 != txtAns3.Text)
            {
                saveBtn.IsEnabled = true;
            }
            else
            {
                saveBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Same recomputation, triggered by edits to answer 2.
        /// </summary>
        private void txtAns2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (getAns2 != txtAns2.Text || getAns1 != txtAns1.Text || getAns3 != txtAns3.Text)
            {
                saveBtn.IsEnabled = true;
            }
            else
            {
                saveBtn.IsEnabled = false;
            }
        }

        private void chooseQstn3_Tapped(object sender, System.EventArgs e)
        {
            chooseQstn3.IsOpen = !chooseQstn3.IsOpen;
        }

        private void chooseQstn1_Tapped(object sender, System.EventArgs e)
        {
            chooseQstn1.IsOpen = !chooseQstn1.IsOpen;
        }

        /// <summary>
        /// Only null or empty text is blocked here; whitespace-only or padded text goes to the
        /// server untrimmed. The hint labels state that answers are case sensitive.
        /// </summary>
        private void Submit_Clicked(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(txtAnswer.Text))
            {
                CommonLib.alertbox("Please Enter Answer");
                txtAnswer.Focus();
            }
            else
                VerifyAnswer();
        }

        /// <summary>
        /// Loads the catalogue, fills the dictionary and the shared list, and gives that list to
        /// all three pickers before moving on to the user's saved answers. A non-success status
        /// hides the loader and calls CommonLib.UnAuthorize.
        /// </summary>
        private async void GetSecurityQuestions()
        {
            if (!CommonLib.checkconnection())
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
                return;
            }

            layoutLoader.IsVisible = true;

            var result = await httpClientBase.GetSecurityQuestionList();
            foreach (var items in result)
            {
                if (items.Key.IsSuccessStatusCode)
                {
                    _loadSecurityQuestions = new ObservableCollection<string>();
                    if (items.Value.Count > 0)
                    {
                        foreach(var questions in items.Value)
                        {
                            if (!_dictionarySecurityQuestions.Keys.Contains(questions.Questions) )
                            {
                                _dictionarySecurityQuestions.Add(questions.Questions, questions.QuestionId);
                            }
                            _loadSecurityQuestions.Add(questions.Questions);
                        }
                        chooseQstn1.ItemsSource = _loadSecurityQuestions;
                        chooseQstn2.ItemsSource = _loadSecurityQuestions;
                        chooseQstn3.ItemsSource = _loadSecurityQuestions;

                        // Runs only when at least one question came back; otherwise nothing
                        // further is shown after the loader.
                        GetSecurityQuestionsAnswers();
                    }
                }
                else
                {
                    layoutLoader.IsVisible = false;
                    CommonLib.UnAuthorize();
                }
            }
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so the result is 1, 2 or 3; callers subtract 1 to
        /// get an index from 0 to 2.
        /// </summary>
        public int GenerateRandomNumber()
        {
            Random rnd = new Random();
            int number = rnd.Next(1, 4); 
            return number;
        }

        /// <summary>
        /// Chooses the page mode. With saved answers it picks one at random, for example number 3
        /// gives result[2], shows that question's text found through the dictionary's values,
        /// records its id in questionNumber and reveals frameMain. With no saved answers it reveals
        /// the setup form instead.
        /// </summary>
        private async void GetSecurityQuestionsAnswers()
        {
            if (!CommonLib.checkconnection())
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
                return;
            }

            var result = await httpClientBase.GetSecurityAnswers(ApiUrl.BaseUrl + "useraccess/securityquestions_answers");
            if (result.Count > 0)
            {
                var number = GenerateRandomNumber();
                var firstQuestion = _dictionarySecurityQuestions.Where(a => a.Value == result[number - 1].QuestionId).SingleOrDefault();
                questionText.Text = firstQuestion.Key;
                questionNumber = result[number - 1].QuestionId;

                // Not awaited, so the phone number may still be loading when the question appears;
                // it is needed only for the lockout message.
                GetPhoneNumber();

                frameMain.IsVisible = true;
                layoutLoader.IsVisible = false;
            }
            else
            {
                layoutLoader.IsVisible = false;
                manageSecurityOption.IsVisible = true;
            }
        }

        /// <summary>
        /// Stores the brand phone number for the lockout message; an empty or null number leaves
        /// the previous value in place.
        /// </summary>
        private async void GetPhoneNumber()
        {
            if (!CommonLib.checkconnection())
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
                return;
            }

            var result = await httpClientBase.GetBrandData();
            if (!string.IsNullOrEmpty(result.PhoneNumber))
            {
                getPhoneNumber = result.PhoneNumber;
            }

        }

        /// <summary>
        /// Sends the current question id and the typed answer. A server error whose first message
        /// exactly matches the lockout text disables the entry and Submit, shows Logout, and
        /// displays the message followed by the customer service number. Any other error only shows
        /// its message, so the user can try again. Success logs a login event for the stored user
        /// name and enters the main page.
        /// </summary>
        private async void VerifyAnswer()
        {
            try
            {
                if (!CommonLib.checkconnection())
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
                    return;
                }

                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());
                var result = await httpClientBase.VerifySecurityQuestionAnswer(questionNumber, txtAnswer.Text);
                if (result.hasErrors)
                {
                    // Exact string match with the server's message; any change to that wording
                    // makes a lockout fall through to the ordinary error branch.
                    if (result.errors[0].Message == "You have exceeded the maximum number of attempts")
                    {
                        txtAnswer.IsEnabled = false;
                        SubmitBtn.IsEnabled = false;
                        LogOutBtn.IsVisible = true;

                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", result.errors[0].Message, "OK");
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Please contact customer service " + getPhoneNumber, "OK");
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", result.errors[0].Message, "OK");
                    }
                }
                else
                {
                    await httpClientBase.Log(ApiUrl.BaseUrl + "useraccess/userlogininfo", App.Database.GetLoginUser().user_name, "Login");
                    LoadTabbedMainPage();
                }

                // Runs after both branches, including after the main page has already replaced
                // this page on success.
                LoaderPopup.CloseAllPopup();

            }
            catch (Exception ex)
            {
                LoaderPopup.CloseAllPopup();
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", ex.ToString(), "OK");
            }
        }

        /// <summary>
        /// Clears the stored login and pushes LoginPage onto the navigation stack of the current
        /// main page.
        /// </summary>
        private async void LogOutBtn_Clicked(object sender, EventArgs e)
        {
            App.Database.ClearLoginDetails();
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new LoginPage());
        }
    }
}
