/*
 * Handles the account page's user events and service calls: it loads the client's contact details,
 * the security question list and the saved answers, and it validates and sends address, password
 * and security-answer updates. Loaders store each loaded value in a get* field as a baseline. The
 * text and picker handlers compare the on-screen values with those baselines to switch the save,
 * update and reset buttons between tappable and InputTransparent. _dictionarySecurityQuestions
 * maps question text to id and is read in both directions, so it must be filled before answers are
 * loaded or saved. Each service method checks connectivity first, and most show a LoaderPopup
 * while they wait.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using SydeVex.Repository;
using Rg.Plugins.Popup.Extensions;
using System.Linq;
using System.Collections.ObjectModel;
using SydeVex.Models;
using SydeVex.Views;
using System.Net;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;
using Newtonsoft.Json.Linq;
#pragma warning disable CS4014
#pragma warning disable CS1587

namespace SydeVex
{
	/// <summary>
	/// Account settings.
	/// </summary>
	public partial class AccountSettings : ContentPage
	{
		/// <summary>
		/// Chooses the qstn2 selected index changed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		async void chooseQstn2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Rejects a question already shown in either of the other two labels, so the three
			// chosen questions stay distinct; the label keeps its previous text because the method
			// returns before updating it.
			if (chooseQstn1Lbl.Text == chooseQstn2.SelectedItem.ToString() || chooseQstn3Lbl.Text == chooseQstn2.SelectedItem.ToString())
			{
				await Application.Current.MainPage.DisplayAlert("", "Question already selected, Please select another option.", "OK");
				chooseQstn2Lbl.Focus();
				return;
			}

			var selectedValue = chooseQstn2.SelectedItem.ToString();

			// The label is updated only when SelectedItem's ToString is not this collection type
			// name, so such an item never replaces the question text.
			if (selectedValue != "System.Collections.ObjectModel.ObservableCollection`1[System.Object]")
			{
				chooseQstn2Lbl.Text = selectedValue;
			}

			// Save is enabled when any of the three question labels or answers differs from the
			// baselines set in GetSecurityQuestionsAnswers. Picking the original question back, with
			// nothing else changed, makes save InputTransparent again.
			if (getQstn2 != chooseQstn2Lbl.Text || getQstn1 != chooseQstn1Lbl.Text || getQstn3 != chooseQstn3Lbl.Text || getAns2 != txtAns2.Text || getAns1 != txtAns1.Text || getAns3 != txtAns3.Text)
			{
				saveBtn.InputTransparent = false;
			}

			else
			{
				saveBtn.InputTransparent = true;
			}
		}

		/// <summary>
		/// Runs the same distinctness check and baseline comparison as
		/// chooseQstn2_SelectedIndexChanged, for the third question picker.
		/// </summary>
		async void chooseQstn3_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (chooseQstn1Lbl.Text == chooseQstn3.SelectedItem.ToString() || chooseQstn2Lbl.Text == chooseQstn3.SelectedItem.ToString())
			{
				await Application.Current.MainPage.DisplayAlert("", "Question already selected, Please select another option.", "OK");
				chooseQstn3Lbl.Focus();
				return;
			}

			var selectedValue = chooseQstn3.SelectedItem.ToString();

			if (selectedValue != "System.Collections.ObjectModel.ObservableCollection`1[System.Object]")
			{
				chooseQstn3Lbl.Text = selectedValue;
			}

			if (getQstn2 != chooseQstn2Lbl.Text || getQstn1 != chooseQstn1Lbl.Text || getQstn3 != chooseQstn3Lbl.Text || getAns2 != txtAns2.Text || getAns1 != txtAns1.Text || getAns3 != txtAns3.Text)
			{
				saveBtn.InputTransparent = false;
			}

			else
			{
				saveBtn.InputTransparent = true;
			}
		}

		/// <summary>
		/// Handles the text changed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void Handle_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
		{
			// changePasswordBtn becomes tappable only while all three password fields hold text;
			// clearing any one of them makes it InputTransparent again.
			if (!String.IsNullOrEmpty(txtNewPswrd.Text) && !String.IsNullOrEmpty(txtCurrentPswrd.Text) && !String.IsNullOrEmpty(txtConfirmNewPswrd.Text))
			{
				changePasswordBtn.InputTransparent = false;
			}

			else
			{
				changePasswordBtn.InputTransparent = true;
			}
		}

		/// <summary>
		/// Applies the same rule as Handle_TextChanged, so the button ends in the same state
		/// whichever password field raised the event.
		/// </summary>
		void Handle_TextChanged1(object sender, Xamarin.Forms.TextChangedEventArgs e)
		{
			if (!String.IsNullOrEmpty(txtNewPswrd.Text) && !String.IsNullOrEmpty(txtCurrentPswrd.Text) && !String.IsNullOrEmpty(txtConfirmNewPswrd.Text))
			{
				changePasswordBtn.InputTransparent = false;
			}

			else
			{
				changePasswordBtn.InputTransparent = true;
			}
		}

		void Handle_TextChanged2(object sender, Xamarin.Forms.TextChangedEventArgs e)
		{
			if (!String.IsNullOrEmpty(txtNewPswrd.Text) && !String.IsNullOrEmpty(txtCurrentPswrd.Text) && !String.IsNullOrEmpty(txtConfirmNewPswrd.Text))
			{
				changePasswordBtn.InputTransparent = false;
			}

			else
			{
				changePasswordBtn.InputTransparent = true;
			}
		}

		/// <summary>
		/// Txts the ans3 text changed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void txtAns3_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Compares the answers and the questions with their loaded baselines, so an unsaved
			// question change keeps save tappable.
			if (getAns2 != txtAns2.Text || getAns1 != txtAns1.Text || getAns3 != txtAns3.Text || getQstn2 != chooseQstn2Lbl.Text || getQstn1 != chooseQstn1Lbl.Text || getQstn3 != chooseQstn3Lbl.Text)
			{
				saveBtn.InputTransparent = false;
			}

			else
			{
				saveBtn.InputTransparent = true;
			}
		}

		/// <summary>
		/// Txts the ans1 text changed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void txtAns1_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (getAns2 != txtAns2.Text || getAns1 != txtAns1.Text || getAns3 != txtAns3.Text || getQstn2 != chooseQstn2Lbl.Text || getQstn1 != chooseQstn1Lbl.Text || getQstn3 != chooseQstn3Lbl.Text)
			{
				saveBtn.InputTransparent = false;
			}

			else
			{
				saveBtn.InputTransparent = true;
			}
		}

		/// <summary>
		/// Txts the ans2 text changed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void txtAns2_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (getAns2 != txtAns2.Text || getAns1 != txtAns1.Text || getAns3 != txtAns3.Text || getQstn2 != chooseQstn2Lbl.Text || getQstn1 != chooseQstn1Lbl.Text || getQstn3 != chooseQstn3Lbl.Text)
			{
				saveBtn.InputTransparent = false;
			}

			else
			{
				saveBtn.InputTransparent = true;
			}
		}



		/// <summary>
		/// Reset_s the clicked.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void Reset_Clicked(object sender, EventArgs e)
		{
			// Reloads the client details from the service, which overwrites unsaved phone and
			// email edits, then calls GetAddresses.
			GetClientDetails();
			GetAddresses();
		}

		/// <summary>
		/// Change the password
		/// </summary>
		/// <returns>The password clicked.</returns>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		async void Change_Password_Clicked(object sender, System.EventArgs e)
		{
			// Trimming runs before the checks, so a field holding only spaces, such as "   ",
			// becomes empty even though Handle_TextChanged treated it as filled.
			txtNewPswrd.Text = txtNewPswrd.Text == null ? string.Empty : txtNewPswrd.Text.Trim();
			txtCurrentPswrd.Text = txtCurrentPswrd.Text == null ? string.Empty : txtCurrentPswrd.Text.Trim();
			txtConfirmNewPswrd.Text = txtConfirmNewPswrd.Text == null ? string.Empty : txtConfirmNewPswrd.Text.Trim();

			// The same-as-current check runs only when a current password was entered.
			if (!string.IsNullOrEmpty(txtCurrentPswrd.Text))
			{
				if (txtCurrentPswrd.Text == txtNewPswrd.Text)
				{
					await Application.Current.MainPage.DisplayAlert("", "The new Password can not be the same as the Current Password.", "OK");
					txtNewPswrd.Focus();
					return;
				}
			}


			// A new password that is empty after trimming fails CheckValidPassword too.
			if (!CommonLib.CheckValidPassword(txtNewPswrd.Text))
			{
				await Application.Current.MainPage.DisplayAlert("", "Your Password should include one uppercase letter, one special character, and should be at least 8 characters in length", "OK");
				txtNewPswrd.Focus();
				return;
			}

			else if (txtNewPswrd.Text != txtConfirmNewPswrd.Text)
			{
				// Reached only after the new password passed CheckValidPassword; the
				// confirmation must match it exactly, with both already trimmed.
				await Application.Current.MainPage.DisplayAlert("", "New password and confirm password not matched.", "OK");
				txtConfirmNewPswrd.Focus();
				return;
			}
			// ChangePassword is called without await, so this handler returns before the change
			// finishes.
			ChangePassword();
		}

		/// <summary>
		/// Postal Code Changes
		/// </summary>
		/// <returns>The zip code changed.</returns>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void OnZipCodeChanged(object sender, EventArgs e)
		{
			
			// Caps the zip code at five characters: typing a sixth, as in "123456", removes the
			// last character and writes back "12345".
			var entry = sender as Entry;
			var val = entry.Text;
			if (val.Length > 5)
			{
				val = val.Remove(val.Length - 1); // remove last char
				entry.Text = val;
			}

			// When addressLoaded is false, no comparison runs and the update and reset buttons are left
			// as they are.
			if (addressLoaded)
			{
				// The phone is reduced to its digits before the comparison, so "(12) 34-56" is
				// compared as "123456" against getPhone.
				var numberText = !string.IsNullOrEmpty(txtPhone.Text) ? string.Join("", txtPhone.Text.ToCharArray().Where(Char.IsDigit)) : string.Empty;
				// A difference in city, email, phone, zip code, either address line or state
				// enables both update and reset; when every value matches its baseline, both
				// become InputTransparent.
				if (getCity != txtCity.Text || getEmail != txtEmail.Text || getPhone != numberText || getZipCode != txtPinCode.Text || getAddress1 != txtAddress1.Text || getAddress2 != txtAddress2.Text || getState != chooseStateLbl.Text)
				{
					updateBtn.InputTransparent = false;
					resetBtn.InputTransparent = false;
				}
				else
				{
					updateBtn.InputTransparent = true;
					resetBtn.InputTransparent = true;
				}
			}

		}

		/// <summary>
		/// save the Security Que Ans 
		/// </summary>
		/// <returns>The clicked.</returns>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		async void Save_Clicked(object sender, System.EventArgs e)
		{
			// Answers are trimmed and stored back into the fields before validation.
			txtAns1.Text = txtAns1.Text == null ? string.Empty : txtAns1.Text.Trim();
			txtAns2.Text = txtAns2.Text == null ? string.Empty : txtAns2.Text.Trim();
			txtAns3.Text = txtAns3.Text == null ? string.Empty : txtAns3.Text.Trim();

			// Questions and answers are checked in order from 1 to 3, and only the first problem
			// is reported, with focus moved to that field; "Select Your Question" is the label
			// text that means no question was chosen.
			if (chooseQstn1Lbl.Text == "Select Your Question")
			{
				await Application.Current.MainPage.DisplayAlert("", "Please choose Question 1.", "OK");
				chooseQstn1Lbl.Focus();
				return;
			}

			else if (txtAns1.Text == string.Empty)
			{
				CommonLib.alertbox("Please Enter Answer 1");
				txtAns1.Focus();
				return;
			}

			else if (chooseQstn2Lbl.Text == "Select Your Question")
			{
				await Application.Current.MainPage.DisplayAlert("", "Please choose Question 2.", "OK");
				chooseQstn2Lbl.Focus();
				return;
			}

			else if (txtAns2.Text == string.Empty)
			{
				CommonLib.alertbox("Please Enter Answer 2");
				txtAns2.Focus();
				return;
			}

			else if (chooseQstn3Lbl.Text == "Select Your Question")
			{
				await Application.Current.MainPage.DisplayAlert("", "Please choose Question 3.", "OK");
				chooseQstn3Lbl.Focus();
				return;
			}

			else if (txtAns3.Text == string.Empty)
			{
				CommonLib.alertbox("Please Enter Answer 3");
				txtAns3.Focus();
				return;
			}

			else
			{
				var startsWithWhiteSpaceAns1 = char.IsWhiteSpace(txtAns1.Text, 0);
				var startsWithWhiteSpaceAns2 = char.IsWhiteSpace(txtAns2.Text, 0);
				var startsWithWhiteSpaceAns3 = char.IsWhiteSpace(txtAns3.Text, 0);

				if (startsWithWhiteSpaceAns1 || startsWithWhiteSpaceAns2 || startsWithWhiteSpaceAns3)
				{
					CommonLib.alertbox("You can not add answers with white spaces");
					txtAns1.Focus();
					return;
				}
				else
				{
					// Each chosen question is turned into its id through
					// _dictionarySecurityQuestions. If the label text has no entry,
					// SingleOrDefault yields a default pair and questionId gets that pair's
					// default value.
					var _objList = new List<PostSecurityQuestionAnswers>();

					var _objData1 = new PostSecurityQuestionAnswers();
					_objData1.answer = txtAns1.Text.Trim();
					_objData1.question = chooseQstn1Lbl.Text;
					var id = _dictionarySecurityQuestions.Where(a => a.Key == chooseQstn1Lbl.Text).SingleOrDefault();
					_objData1.questionId = id.Value;

					var _objData2 = new PostSecurityQuestionAnswers();
					_objData2.answer = txtAns2.Text.Trim();
					_objData2.question = chooseQstn2Lbl.Text;
					var id1 = _dictionarySecurityQuestions.Where(a => a.Key == chooseQstn2Lbl.Text).SingleOrDefault();
					_objData2.questionId = id1.Value;

					var _objData3 = new PostSecurityQuestionAnswers();
					_objData3.answer = txtAns3.Text.Trim();
					_objData3.question = chooseQstn3Lbl.Text;
					var id2 = _dictionarySecurityQuestions.Where(a => a.Key == chooseQstn3Lbl.Text).SingleOrDefault();
					_objData3.questionId = id2.Value;

					_objList.Add(_objData1);
					_objList.Add(_objData2);
					_objList.Add(_objData3);

					// The list is sent in label order 1, 2, 3.
					UpdateSecurityQuestionsDetails(_objList);
				}
			}
		}

		/// <summary>
		/// Update the security questions 
		/// </summary>
		/// <returns>The security questions details.</returns>
		/// <param name="postData">Post data.</param>
		async void UpdateSecurityQuestionsDetails(List<PostSecurityQuestionAnswers> postData)
		{
			try
			{
				// With no connection, the alert is shown and nothing is sent, so saveBtn stays
				// tappable.
				if (!CommonLib.checkconnection())
				{
					await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
					return;
				}

				await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());

				// The result maps each HTTP response to its parsed answer list, and every entry is
				// checked.
				Dictionary<HttpResponseMessage, List<SecurityQuestionAnswers>> result = await httpClientBase.UpdateSecurityQuestions(postData);

				foreach (var item in result)
				{
					if (item.Key.StatusCode == HttpStatusCode.OK)
					{
						if (item.Value != null)
						{
							// Success is judged by hasErrors on the first list element only.
							if (!item.Value[0].hasErrors)
							{
								LoaderPopup.CloseAllPopup();
								await Application.Current.MainPage.DisplayAlert("", "Update Successful", "OK");
								saveBtn.InputTransparent = true;
								// Setting questionsLoaded to true stops GetSecurityQuestions from
								// appending the question texts to _loadSecurityQuestions again, so
								// the pickers get no duplicates when questions and answers reload.
								questionsLoaded = true;
								GetSecurityQuestions();
							}
							else
							{
								await Application.Current.MainPage.DisplayAlert("", "Something went wrong, Please try again later.", "OK");
								LoaderPopup.CloseAllPopup();
							}
						}
						else
						{
							LoaderPopup.CloseAllPopup();
							await Application.Current.MainPage.DisplayAlert("", "Something went wrong, Please try again later.", "OK");
						}
					}
					else if (item.Key.StatusCode == HttpStatusCode.Unauthorized)
					{
						// Only 401 is handed to CommonLib.UnAuthorize after the loader is closed.
						LoaderPopup.CloseAllPopup();
						CommonLib.UnAuthorize();
					}
					else
					{
						LoaderPopup.CloseAllPopup();
						await Application.Current.MainPage.DisplayAlert("", "Something went wrong, Please try again later.", "OK");
					}
				}
			}
			catch (Exception ex)
			{
				// The loader is closed and the exception text is shown.
				LoaderPopup.CloseAllPopup();
				await Application.Current.MainPage.DisplayAlert("", ex.ToString(), "OK");
			}
		}

		/// <summary>
		/// Update the client details
		/// </summary>
		/// <returns>The clicked.</returns>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		async void Update_Clicked(object sender, System.EventArgs e)
		{
			txtAddress1.Text = txtAddress1.Text == null ? string.Empty : txtAddress1.Text.Trim();
			txtCity.Text = txtCity.Text == null ? string.Empty : txtCity.Text.Trim();
			txtPinCode.Text = txtPinCode.Text == null ? string.Empty : txtPinCode.Text.Trim();
			txtPhone.Text = txtPhone.Text == null ? string.Empty : txtPhone.Text.Trim();

			// Phone is required; email is optional, but when present it must pass CheckValidEmail.
			if (txtPhone.Text == string.Empty)
			{
				CommonLib.alertbox("Please Enter Phone Number");
				txtPhone.Focus();
				return;
			}

			else if (!string.IsNullOrEmpty(txtEmail.Text))
			{
				if (!CommonLib.CheckValidEmail(txtEmail.Text))
				{
					CommonLib.alertbox("Please Enter Valid Email");
					txtEmail.Focus();
					return;
				}
			}

			if (txtAddress1.Text == string.Empty)
			{
				CommonLib.alertbox("Please Enter Address 1");
				txtAddress1.Focus();
				return;
			}

			else if (txtCity.Text == string.Empty)
			{
				CommonLib.alertbox("Please Enter City");
				txtCity.Focus();
				return;
			}

			else if (txtPinCode.Text == string.Empty)
			{
				CommonLib.alertbox("Please Enter Zip Code");
				txtPinCode.Focus();
				return;
			}

			else if (!string.IsNullOrEmpty(txtPinCode.Text))
			{
				// Zip codes shorter than five characters, such as "1234", are rejected here.
				if (txtPinCode.Text.Length < 5)
				{
					await Application.Current.MainPage.DisplayAlert("", "The Zip Code must be 5 characters long.", "OK");
					txtPinCode.Focus();
					return;
				}
			}

			// "Choose State" is the label text that means no state was picked.
			if (chooseStateLbl.Text == "Choose State")
			{
				CommonLib.alertbox("Please Enter State");
				chooseStateLbl.Focus();
				return;
			}

			// The account id from loginDetails and the stored getCountry go with the address,
			// which reaches GetCompanyIdentifier only after every check above has passed.
			PostAddressData _objAddress = new PostAddressData()
			{
				line1 = txtAddress1.Text,
				line2 = txtAddress2.Text,
				city = txtCity.Text,
				zipcode = txtPinCode.Text,
				state = chooseStateLbl.Text,
				id = loginDetails.account_id,
				country = getCountry
			};

			GetCompanyIdentifier(_objAddress);
		}

		/// <summary>
		/// Gets the account details.
		/// </summary>
		async void GetAccountDetails()
		{
			// Reads the contact list for account_id and copies the name parts of result[0] into
			// the contact fields; when that record has errors, its first error message is shown
			// instead.
			if (!CommonLib.checkconnection())
			{
				await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
				return;
			}

			await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());
			List<ContactDetails> result = await httpClientBase.GetContactDetails(ApiUrl.BaseUrl + "api/clients/" + loginDetails.account_id + "/contacts");

			if (result.Count == 0)
			{
				LoaderPopup.CloseAllPopup();
			}
			else if (result[0].errors.Count == 0)
			{
				LoaderPopup.CloseAllPopup();
				txtFirstName1.Text = result[0].firstName;
				txtLastName1.Text = result[0].lastName;
				txtMi1.Text = result[0].middleInitial;
			}
			else
			{
				LoaderPopup.CloseAllPopup();
				await DisplayAlert("", result[0].errors[0].Message, "OK");
			}
		}

		/// <summary>
		/// Gets the security questions.
		/// </summary>
		async void GetSecurityQuestions()
		{
			if (!CommonLib.checkconnection())
			{
				await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
				return;
			}

			await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());

			List<SecurityQuestionsDetails> result = await httpClientBase.GetSecurityQuestions(ApiUrl.BaseUrl + "useraccess/securityquestions");

			// Each question text is added to the map once. questionsLoaded decides whether the text is
			// also appended to the picker list, which is filled only while questionsLoaded is false.
			foreach (var item in result)
			{
				if (!_dictionarySecurityQuestions.Keys.Contains(item.Questions))
				{
					_dictionarySecurityQuestions.Add(item.Questions, item.QuestionId);
				}

				if (!questionsLoaded)
				{
					_loadSecurityQuestions.Add(item.Questions);
				}
			}
			LoaderPopup.CloseAllPopup();
			// All three pickers share the same collection.
			chooseQstn1.ItemsSource = _loadSecurityQuestions;
			chooseQstn2.ItemsSource = _loadSecurityQuestions;
			chooseQstn3.ItemsSource = _loadSecurityQuestions;
			// Answers are loaded only after the map is filled, because they are matched to
			// question text by id through it.
			GetSecurityQuestionsAnswers();
		}

		/// <summary>
		/// Gets the security questions answers.
		/// </summary>
		async void GetSecurityQuestionsAnswers()
		{
			if (!CommonLib.checkconnection())
			{
				await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
				return;
			}
			await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());

			// Expects at least three answers, read by position 0, 1 and 2.
			List<SecurityAnswerDetails> result = await httpClientBase.GetSecurityAnswers(ApiUrl.BaseUrl + "useraccess/securityquestions_answers");

			// The chained assignment sets each baseline before the field, so a TextChanged handler
			// raised by the field sees no change for that field.
			txtAns1.Text = getAns1 = result[0].Answer;
			txtAns2.Text = getAns2 = result[1].Answer;
			txtAns3.Text = getAns3 = result[2].Answer;

			// Each answer's QuestionId is mapped back to question text; if no entry matches, the
			// default pair gives the label a null text.
			var firstQuestion = _dictionarySecurityQuestions.Where(a => a.Value == result[0].QuestionId).SingleOrDefault();
			var secondQuestion = _dictionarySecurityQuestions.Where(a => a.Value == result[1].QuestionId).SingleOrDefault();
			var thirdQuestion = _dictionarySecurityQuestions.Where(a => a.Value == result[2].QuestionId).SingleOrDefault();

			chooseQstn1Lbl.Text = getQstn1 = firstQuestion.Key;
			chooseQstn2Lbl.Text = getQstn2 = secondQuestion.Key;
			chooseQstn3Lbl.Text = getQstn3 = thirdQuestion.Key;

			LoaderPopup.CloseAllPopup();
		}

		/// <summary>
		/// Gets the client details.
		/// </summary>
		async void GetClientDetails()
		{
			if (!CommonLib.checkconnection())
			{
				await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
				return;
			}

			List<ClientDetails> result = await httpClientBase.GetClientDetails(ApiUrl.BaseUrl + "api/clients/" + loginDetails.account_id);

			// Only the first client record is used; an empty list shows the retrieval error.
			var clientDetails = result.FirstOrDefault();

			if (clientDetails != null)
			{
				LoaderPopup.CloseAllPopup();
				emailAddress = clientDetails.EmailAddress;
				txtFirstName.Text = clientDetails.FirstName;
				txtLastName.Text = clientDetails.LastName;
				txtMi.Text = clientDetails.MiddleInitial;
				// A missing email or phone becomes an empty string, and that same value becomes
				// the baseline that OnZipCodeChanged compares against.
				var email = string.IsNullOrEmpty(clientDetails.EmailAddress) ? "" : clientDetails.EmailAddress;
				txtEmail.Text = getEmail = email;
				var phone = string.IsNullOrEmpty(clientDetails.PhoneNumber) ? "" : clientDetails.PhoneNumber;
				txtPhone.Text = getPhone = phone;
				// SchedulePage.Name is set to the first and last name joined by a space, so first
				// "A" and last "B" give "A B".
				SchedulePage.Name = clientDetails.FirstName + " " + clientDetails.LastName;
			}
			else
			{
				LoaderPopup.CloseAllPopup();
				await DisplayAlert("", "Error retrieving client data", "OK");
			}
		}

	}
}
