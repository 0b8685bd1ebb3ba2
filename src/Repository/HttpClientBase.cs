/*
 * Wraps HttpClient to call the web service: each method builds or takes a URL, sends a GET, POST
 * or PUT with a form-encoded or JSON body, and reads the reply with Newtonsoft.Json. The bearer
 * token comes from the login row in App.Database, which loginDetails re-reads on every access. A
 * token saved there, for example by GetRefreshToken, is therefore used by the next SetAuthHeader
 * call on this instance. Most read methods return an empty or blank object on a failure status and
 * show the slow-network alert on timeout. The update and password methods instead return a
 * one-entry dictionary that keys the parsed body by the raw response, so callers can check the
 * status themselves.
 */
using SydeVex.Dtos;
using SydeVex.Models;
using SydeVex.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TinyIoC;


namespace SydeVex.Repository
{
    public class HttpClientBase : HttpClient
    {
        CancellationTokenSource cts;

        /// <summary>
        /// Each access is a fresh database read, so the value reflects the latest SaveLoggedUser
        /// and is null before anyone has signed in.
        /// </summary>
        SaveLoginResponse loginDetails
        {
            get
            {
                return App.Database.GetLoginUser();
            }
        }


        /// <summary>
        /// Setting DefaultRequestHeaders makes the header stick for every later request from this
        /// instance; with no saved login or an empty token, any header set earlier stays in place.
        /// </summary>
        private void SetAuthHeader()
        {
            if (loginDetails != null)
            {
                if (!string.IsNullOrEmpty(loginDetails.access_token))
                {
                    this.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", loginDetails.access_token);
                }
            }
        }

        /// <summary>
        /// The text is sent unchanged, so callers must pass already-encoded key=value pairs joined
        /// by &amp;.
        /// </summary>
        private HttpContent GetHttpContentForm(string content)
        {
            return new StringContent(content, Encoding.UTF8, "application/x-www-form-urlencoded");
        }

        private HttpContent GetHttpContentJson(string json)
        {
            return new StringContent(json, Encoding.UTF8, "application/json");
        }
        public HttpClientBase() : base()
        {
            cts = new CancellationTokenSource();
            // This Timeout applies to every request; when it elapses HttpClient throws
            // TaskCanceledException, which most GET methods catch to show lowServerMsg.
            TimeSpan TIMEOUT_VALUE = new TimeSpan(0, 0, 60);
            this.Timeout = TIMEOUT_VALUE;
            cts.CancelAfter(TIMEOUT_VALUE);
        }

        /// <summary>
        /// Log data
        /// </summary>
        ///<param name="url"></param>
        ///<param name="username"></param>
        ///<param name="action"></param>
        public async Task Log(string url, string username, string action)
        {
            // The build number is resolved from the TinyIoC container at call time, so
            // IAssemblyVersionService must be registered before the first log call.
            LogActionRequest request = new LogActionRequest()
            {
                UserName = username,
                Brand = "Contoso Financial",
                Product = "Consumer Mobile App",
                Platform = Xamarin.Forms.Device.RuntimePlatform,
                Action = action,
                BuildNumber = TinyIoCContainer.Current.Resolve<IAssemblyVersionService>().GetAssemblyVersion()
            };
            // The reply is not read, so an error status goes unnoticed here, while a network
            // exception or timeout still propagates to the caller.
            await PostAsync(url, GetHttpContentJson(JsonConvert.SerializeObject(request)));
        }

        /// <summary>
        /// Client login
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postData"></param>
        /// <returns>LoginResponse</returns>
        public async Task<LoginResponse> Login(string url, string postData)
        {
            // No status check and no timeout catch: the body is parsed whatever the status, so a
            // rejected sign-in returns a LoginResponse filled from the error reply, and new Uri
            // needs an absolute URL.
            LoginResponse objData = new LoginResponse();
            var result = await PostAsync(new Uri(url), GetHttpContentForm(postData));
            objData = JsonConvert.DeserializeObject<LoginResponse>(await result.Content.ReadAsStringAsync());
            return objData;
        }

        public async Task<LoginResponse> GetRefreshToken(string url)
        {
            // Needs a saved login, since the stored refresh token is read here; the client_id and
            // grant_type are fixed, and the token goes into the form body URL-encoded.
            string postData = "refresh_token=" + Uri.EscapeDataString(this.loginDetails.refresh_token) + "&grant_type=refresh_token" + "&client_id=ClientWebsite";
            LoginResponse objData = new LoginResponse();
            var result = await PostAsync(new Uri(url), GetHttpContentForm(postData));
            objData = JsonConvert.DeserializeObject<LoginResponse>(await result.Content.ReadAsStringAsync());
            // A rejected refresh keeps the saved login as it is.
            if (!result.IsSuccessStatusCode)
            {
                return objData;
            }

            // Replaces the saved login with the refreshed values, mapping UserName to user_name
            // and AccountId to account_id, so the next SetAuthHeader sends the new access token;
            // the new lifetime counts from now.
            SaveLoginResponse saveLoginResponse = new SaveLoginResponse()
            {
                access_token = objData.access_token,
                user_name = objData.UserName,
                account_id = objData.AccountId,
                refresh_token = objData.refresh_token,
                expires_in = objData.expires_in,
                logged_in_time = DateTime.Now
            };
            App.Database.SaveLoggedUser(saveLoginResponse);
            return objData;
        }

        /// <summary>
        /// Register
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postData"></param>
        /// <returns></returns>
        public async Task<RegisterResponse> Register(string url, string postData)
        {
            // Parses the body whatever the status, so the caller gets a RegisterResponse built
            // from either a success or an error reply.
            RegisterResponse objData = new RegisterResponse();
            var result = await PostAsync(new Uri(url), GetHttpContentForm(postData));
            var response = await result.Content.ReadAsStringAsync();
            objData = JsonConvert.DeserializeObject<RegisterResponse>(response);

            return objData;
        }


        /// <summary>
        /// Forgot Password
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postData"></param>
        /// <returns></returns>
        public async Task<Dictionary<HttpResponseMessage, ChangePasswordResponse>> ForgotPassword(string url, string postData)
        {
            // SetAuthHeader is not called here, but a header set earlier on this instance is still
            // sent; the body is parsed whatever the status, and it is paired with the response so
            // the caller can read both.
            Dictionary<HttpResponseMessage, ChangePasswordResponse> objData = new Dictionary<HttpResponseMessage, ChangePasswordResponse>();

            var result = await PostAsync(new Uri(url), GetHttpContentForm(postData));
            ChangePasswordResponse convertJson = JsonConvert.DeserializeObject<ChangePasswordResponse>(await result.Content.ReadAsStringAsync());
            objData.Add(result, convertJson);
            return objData;
        }

        /// <summary>
        /// Change Password
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postData"></param>
        /// <returns></returns>
        public async Task<Dictionary<HttpResponseMessage, ChangePasswordResponse>> ChangePassword(string url, string postData)
        {
            // Stays blank when the PUT fails, because only a success status is parsed, so callers
            // must judge the outcome from the response key's status.
            ChangePasswordResponse objData = new ChangePasswordResponse();
            Dictionary<HttpResponseMessage, ChangePasswordResponse> returnResponse = new Dictionary<HttpResponseMessage, ChangePasswordResponse>();
            SetAuthHeader();
            var result = await PutAsync(new Uri(url), GetHttpContentForm(postData));
            if (result.IsSuccessStatusCode)
            {
                objData = JsonConvert.DeserializeObject<ChangePasswordResponse>(await result.Content.ReadAsStringAsync());
            }

            returnResponse.Add(result, objData);
            return returnResponse;
        }

        /// <summary>
        /// Get Contact Details
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public async Task<List<ContactDetails>> GetContactDetails(string url)
        {
            // Only a timeout is caught, so other network errors reach the caller; on a failure
            // status the empty list is returned.
            string response = string.Empty;
            var returnResponse = new List<ContactDetails>();

            try
            {
                SetAuthHeader();
                var result = await GetAsync(new Uri(url));

                if (result.IsSuccessStatusCode)
                {
                    response = result.Content.ReadAsStringAsync().Result;
                    returnResponse = JsonConvert.DeserializeObject<List<ContactDetails>>(response);
                }
            }
            catch (TaskCanceledException e)
            {
                CommonLib.alertbox(CommonLib.lowServerMsg);
            }
            return returnResponse;
        }

        /// <summary>
        /// Get Client Details
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public async Task<List<ClientDetails>> GetClientDetails(string url)
        {
            string response = string.Empty;
            var objData = new ClientDetails();
            var returnResponse = new List<ClientDetails>();
            try
            {
                SetAuthHeader();
                var result = await GetAsync(new Uri(url));

                if (result.IsSuccessStatusCode)
                {
                    response = result.Content.ReadAsStringAsync().Result;
                    objData = JsonConvert.DeserializeObject<ClientDetails>(response);
                }
                // The service returns a single object, which is wrapped in a one-item list; on a
                // failure status the list holds one blank ClientDetails rather than being empty.
                returnResponse.Add(objData);
            }
            catch (TaskCanceledException e)
            {
                CommonLib.alertbox(CommonLib.lowServerMsg);
            }
            return returnResponse;
        }

        #region Address
        /// <summary>
        /// Get Address
        /// </summary>
        /// <returns></returns>
        public async Task<AddressDto> GetAddress()
        {
            AddressDto address = new AddressDto();
            try
            {
                SetAuthHeader();
                // Needs a saved login for the account id; with id 42 the URL is BaseUrl +
                // "api/clients/42/addresses".
                string url = ApiUrl.BaseUrl + ApiUrl.ContactDetails + this.loginDetails.account_id + "/addresses";
                var result = await GetAsync(new Uri(url));

                if (result.IsSuccessStatusCode)
                {
                    var response = result.Content.ReadAsStringAsync().Result;
                    var addresses = JsonConvert.DeserializeObject<List<AddressDto>>(response);
                    // Only the first address is kept, and an empty array gives FirstOrDefault's
                    // default instead of the blank object made above.
                    address = addresses.FirstOrDefault();
                }
            }
            catch (TaskCanceledException e)
            {
                CommonLib.alertbox(CommonLib.lowServerMsg);
            }
            return address;
        }
        #endregion

        #region Bank Details

        /// <summary>
        /// Get Bank Details
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public async Task<List<BankDetails>> GetBankDetails(string url)
        {
            string response = string.Empty;
            // The list comes back as the service sends it, or empty on a failure status or
            // timeout.
            var objData = new List<BankDetails>();
            try
            {
                SetAuthHeader();
                var result = await GetAsync(new Uri(url));

                if (result.IsSuccessStatusCode)
                {
                    response = result.Content.ReadAsStringAsync().Result;
                    objData = JsonConvert.DeserializeObject<List<BankDetails>>(response);
                }
            }
            catch (TaskCanceledException e)
            {
                CommonLib.alertbox(CommonLib.lowServerMsg);
            }
            return objData;
        }

        public async Task<Dictionary<HttpResponseMessage, AddressDetails>> UpdateAddress(string url, PostAddressData postData)
        {
            // Stays blank unless the status is a success; this method has no timeout catch, so a
            // timeout propagates to the caller.
            AddressDetails objData = new AddressDetails();
            Dictionary<HttpResponseMessage, AddressDetails> returnResponse = new Dictionary<HttpResponseMessage, AddressDetails>();
            SetAuthHeader();
            // The address goes to the change-request endpoint as JSON, unlike UpdateClientDetails,
            // which posts form text.
            var json = JsonConvert.SerializeObject(postData);

            var result = await PostAsync(new Uri(url), GetHttpContentJson(json));

            if (result.IsSuccessStatusCode)
            {
                objData = JsonConvert.DeserializeObject<AddressDetails>(await result.Content.ReadAsStringAsync());

            }
            returnResponse.Add(result, objData);
            return returnResponse;
        }

        /// <summary>
        /// Update Security Questions
        /// </summary>
        /// <param name="postData"></param>
        /// <returns></returns>
        public async Task<Dictionary<HttpResponseMessage, List<SecurityQuestionAnswers>>> UpdateSecurityQuestions(List<PostSecurityQuestionAnswers> postData)
        {
            List<SecurityQuestionAnswers> objData = new List<SecurityQuestionAnswers>();
            Dictionary<HttpResponseMessage, List<SecurityQuestionAnswers>> returnResponse = new Dictionary<HttpResponseMessage, List<SecurityQuestionAnswers>>();
            // The URL is built from constants, and the whole answer list is sent as one JSON array
            // by PUT; on a failure status the dictionary holds an empty list.
            var APIurl = ApiUrl.BaseUrl + ApiUrl.SecurityAnswersDetails;

            SetAuthHeader();
            var json = JsonConvert.SerializeObject(postData);

            var result = await PutAsync(new Uri(APIurl), GetHttpContentJson(json));

            if (result.IsSuccessStatusCode)
            {
                objData = JsonConvert.DeserializeObject<List<SecurityQuestionAnswers>>(await result.Content.ReadAsStringAsync());
            }
            returnResponse.Add(result, objData);
            return returnResponse;
        }

        #endregion

        #region Client Details
        /// <summary>
        /// Update Client Details
        /// </summary>
        /// <param name="postData"></param>
        /// <returns></returns>
        public async Task<Dictionary<HttpResponseMessage, ClientDetails>> UpdateClientDetails(string url, string postData)
        {
            ClientDetails objData = new ClientDetails();
            Dictionary<HttpResponseMessage, ClientDetails> returnResponse = new Dictionary<HttpResponseMessage, ClientDetails>();
            SetAuthHeader();
            // postData must already be form-encoded, since it is sent as it is; there is no
            // timeout catch, and on a failure status the dictionary holds a blank ClientDetails.
            var result = await PostAsync(new Uri(url), GetHttpContentForm(postData));

            if (result.IsSuccessStatusCode)
            {
                objData = JsonConvert.DeserializeObject<ClientDetails>(await result.Content.ReadAsStringAsync());
            }

            returnResponse.Add(result, objData);
            return returnResponse;
        }
        #endregion

        #region Company Details
        /// <summary>
        /// Get Company Details
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public async Task<CompanyDetails> GetCompanyDetails(string url)
        {
            string response = string.Empty;
            // The URL decides which company is returned; on a failure status or timeout a blank
            // CompanyDetails comes back.
            var objData = new CompanyDetails();
            try
            {
                SetAuthHeader();
                var result = await GetAsync(new Uri(url));

                if (result.IsSuccessStatusCode)
                {
                    response = result.Content.ReadAsStringAsync().Result;
                    objData = JsonConvert.DeserializeObject<CompanyDetails>(response);
                }
            }
            catch (TaskCanceledException e)
            {
                CommonLib.alertbox(CommonLib.lowServerMsg);
            }
            return objData;
        }
        /// <summary>
        /// Follows the same flow as GetCompanyDetails but parses into CompanyAuthDetails.
        /// </summary>
        public async Task<CompanyAuthDetails> GetAuthCompanyDetails(string url)
        {
            string response = string.Empty;
            var objData = new CompanyAuthDetails();
            try
            {
                SetAuthHeader();
                var result = await GetAsync(new Uri(url));

                if (result.IsSuccessStatusCode)
                {
                    response = result.Content.ReadAsStringAsync().Result;
                    objData = JsonConvert.DeserializeObject<CompanyAuthDetails>(response);
                }
            }
            catch (TaskCanceledException e)
            {
                CommonLib.alertbox(CommonLib.lowServerMsg);
            }
            return objData;
        }
        #endregion

        #region Security Questions/Answers
        /// <summary>
        /// Get Security Questions
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public async Task<List<SecurityQuestionsDetails>> GetSecurityQuestions(string url)
        {
            List<SecurityQuestionsDetails> listQuestions = new List<SecurityQuestionsDetails>();

            try
            {
                SetAuthHeader();
                var result = await GetAsync(new Uri(url));

                if (result.IsSuccessStatusCode)
                {

                    var response = result.Content.ReadAsStringAsync().Result;

                    // The service replies with a JSON object mapping question id to question text,
                    // such as {"3":"text"}; each pair becomes one SecurityQuestionsDetails.
                    var objData = JsonConvert.DeserializeObject<Dictionary<string, string>>(response);

                    foreach (var keyValue in objData)
                    {
                        SecurityQuestionsDetails questions = new SecurityQuestionsDetails()
                        {
                            QuestionId = keyValue.Key,
                            Questions = keyValue.Value
                        };
                        listQuestions.Add(questions);
                    }
                }
            }
            catch (TaskCanceledException e)
            {
                CommonLib.alertbox(CommonLib.lowServerMsg);
            }
            return listQuestions;
        }


        /// <summary>
        /// Get Security Answers
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public async Task<List<SecurityAnswerDetails>> GetSecurityAnswers(string url)
        {
            List<SecurityAnswerDetails> listAnswers = new List<SecurityAnswerDetails>();

            try
            {
                SetAuthHeader();
                var result = await GetAsync(new Uri(url));

                if (result.IsSuccessStatusCode)
                {
                    var response = result.Content.ReadAsStringAsync().Result;
                    // Uses the same id-keyed object, but here each value is the stored answer for
                    // that question id.
                    var objData = JsonConvert.DeserializeObject<Dictionary<string, string>>(response);

                    foreach (var keyValue in objData)
                    {
                        SecurityAnswerDetails answers = new SecurityAnswerDetails()
                        {
                            QuestionId = keyValue.Key,
                            Answer = keyValue.Value
                        };
                        listAnswers.Add(answers);
                    }
                }
            }
            catch (TaskCanceledException e)
            {
                CommonLib.alertbox(CommonLib.lowServerMsg);
            }
            return listAnswers;
        }

        /// <summary>
        /// Get List of Security Questions
        /// </summary>
        /// <returns>Dictionary of the HttpResponseMessage and its list of SecurityQuestionsDetails.</returns>
        public async Task<Dictionary<HttpResponseMessage, List<SecurityQuestionsDetails>>> GetSecurityQuestionList()
        {
            string url = ApiUrl.BaseUrl + ApiUrl.SecurityQuestionsDetails;
            List<SecurityQuestionsDetails> listQuestions = new List<SecurityQuestionsDetails>();
            Dictionary<HttpResponseMessage, List<SecurityQuestionsDetails>> objReturn = new Dictionary<HttpResponseMessage, List<SecurityQuestionsDetails>>();

            try
            {
                SetAuthHeader();
                var result = await GetAsync(new Uri(url));

                if (result.IsSuccessStatusCode)
                {
                    var response = result.Content.ReadAsStringAsync().Result;

                    var objData = JsonConvert.DeserializeObject<Dictionary<string, string>>(response);

                    foreach (var keyValue in objData)
                    {
                        SecurityQuestionsDetails _questions = new SecurityQuestionsDetails()
                        {
                            QuestionId = keyValue.Key,
                            Questions = keyValue.Value
                        };
                        listQuestions.Add(_questions);
                    }
                }

                // The entry is added even on a failure status, with an empty list, so the caller
                // checks the key's status; on timeout the dictionary comes back with no entry at
                // all.
                objReturn.Add(result, listQuestions);
            }
            catch (TaskCanceledException e)
            {
                CommonLib.alertbox(CommonLib.lowServerMsg);
            }
            return objReturn;
        }

        /// <summary>
        /// Verify Security Question/Answer
        /// </summary>
        /// <param name="securityQuestionId"></param>
        /// <param name="securityAnswer"></param>
        /// <returns></returns>
        public async Task<VerifySecurityAnswer> VerifySecurityQuestionAnswer(string securityQuestionId, string securityAnswer)
        {
            // Stays a failed answer unless the service's reply is read, so a failure status or a
            // timeout never counts as verified.
            VerifySecurityAnswer objReturn = new VerifySecurityAnswer { hasErrors = true, errors = new List<Error> { new Error { Message = "Something went wrong, Please try again later." } } };
            try
            {
                SetAuthHeader();
                // EscapeDataString keeps spaces or slashes inside one path segment, and a null
                // answer becomes an empty segment: id 2 and "my dog" end in "/2/my%20dog".
                string url = ApiUrl.BaseUrl + ApiUrl.VerifySecurityAnswer + "/" + securityQuestionId + "/" + Uri.EscapeDataString(securityAnswer ?? string.Empty);

                var result = await GetAsync(new Uri(url));

                if (result.IsSuccessStatusCode)
                {
                    var response = result.Content.ReadAsStringAsync().Result;

                    objReturn = JsonConvert.DeserializeObject<VerifySecurityAnswer>(response);
                }
            }
            catch (TaskCanceledException e)
            {
                CommonLib.alertbox(CommonLib.lowServerMsg);
            }
            return objReturn;
        }

        #endregion

        #region Phone Number
        /// <summary>
        /// Get Phone Number
        /// </summary>
        /// <returns></returns>
        public async Task<GetBrandData> GetBrandData()
        {
            GetBrandData dto = new GetBrandData();
            try
            {
                SetAuthHeader();
                // The URL is built from constants only, so no caller input is needed; a blank
                // GetBrandData comes back on a failure status or timeout.
                string url = ApiUrl.BaseUrl + ApiUrl.Branding;

                var result = await GetAsync(new Uri(url));

                if (result.IsSuccessStatusCode)
                {
                    var response = result.Content.ReadAsStringAsync().Result;
                    dto = JsonConvert.DeserializeObject<GetBrandData>(response);
                }
            }
            catch (TaskCanceledException e)
            {
                CommonLib.alertbox(CommonLib.lowServerMsg);
            }
            return dto;
        }

        #endregion

        #region Completed Transactions

        /// <summary>
        /// Get Completed Transactions
        /// </summary>
        /// <param name="searchType"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public async Task<List<CompletedTransactionsDetails>> GetCompletedTransactions(string searchType, string startDate = "", string endDate = "")
        {
            // For account 42, searchType "X" and no dates, this gives BaseUrl +
            // "api/clients/42/ClientTransactions?searchType=X&StartDate=&EndDate=", so empty date
            // parameters are still sent; values are not escaped here.
            string url = ApiUrl.BaseUrl + ApiUrl.ContactDetails + this.loginDetails.account_id + "/" + ApiUrl.SEARCH_TYPE + searchType + ApiUrl.START_DATE + startDate + ApiUrl.END_DATE + endDate;
            string response = string.Empty;
            var returnResponse = new List<CompletedTransactionsDetails>();

            try
            {
                SetAuthHeader();
                var result = await GetAsync(new Uri(url));

                if (result.IsSuccessStatusCode)
                {
                    response = result.Content.ReadAsStringAsync().Result;
                    returnResponse = JsonConvert.DeserializeObject<List<CompletedTransactionsDetails>>(response);
                }
            }
            catch (TaskCanceledException e)
            {
                CommonLib.alertbox(CommonLib.lowServerMsg);
            }
            return returnResponse;
        }
        #endregion

        #region ePayment
        /// <summary>
        /// PUTs the whole transaction as JSON and returns the service's copy; on a failure status
        /// or timeout a blank CompletedTransactionsDetails comes back, and the caller sees no
        /// status.
        /// </summary>
        public async Task<CompletedTransactionsDetails> SaveAuthorization(string url, CompletedTransactionsDetails completedTransactions)
        {
            string response = string.Empty;
            var objData = new CompletedTransactionsDetails();
            try
            {
                SetAuthHeader();
                var json = JsonConvert.SerializeObject(completedTransactions);

                var result = await PutAsync(new Uri(url), GetHttpContentJson(json));

                if (result.IsSuccessStatusCode)
                {
                    response = result.Content.ReadAsStringAsync().Result;
                    objData = JsonConvert.DeserializeObject<CompletedTransactionsDetails>(response);
                }
            }
            catch (TaskCanceledException e)
            {
                CommonLib.alertbox(CommonLib.lowServerMsg);
            }
            return objData;
        }
        #endregion

    }
}
