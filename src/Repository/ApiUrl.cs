/*
 * Holds the relative paths of the web service's endpoints; callers join each onto BaseUrl, and
 * some append account ids or query values, to form the full request URL.
 */
namespace SydeVex.Repository
{
    public class ApiUrl
    {
        /// <summary>
        /// Ends in a slash, so the relative paths below are appended straight after it. The
        /// SYDEVEX_API_URL environment variable, when set, replaces the default host.
        /// </summary>
        public static readonly string BaseUrl = System.Environment.GetEnvironmentVariable("SYDEVEX_API_URL") ?? "https://restapi.contoso.example/";

        public const string LoginUrl = "token";

        public const string RegisterUrl = "Register";

        public const string ForgotPassword = "useraccess/lostpassword";

        public const string ChangePassword = "useraccess/passwordchange";

        /// <summary>
        /// Also used as the prefix for account-scoped paths: the saved account id and a sub-path
        /// follow it, as in GetAddress and GetCompletedTransactions.
        /// </summary>
        public const string ContactDetails = "api/clients/";

        public const string CompanyDetails = "api/Companies/";

        public const string UpdateAddress = "api/changerequests/address";

        public const string UpdateClientInfo = "api/changerequests/client";

        public const string SecurityQuestionsDetails = "useraccess/securityquestions";

        public const string SecurityAnswersDetails = "useraccess/securityquestions_answers";

        public const string UpdateSecurityQuestionsDetails = "useraccess/securityquestions_answers";

        public const string VerifySecurityAnswer = "useraccess/securityquestion_verify";

        public const string Branding = "api/branding/contoso";

        public const string NotificationsDetails = "api/Notifications/";

        public const string GetSupportInfo = "api/companies/";

        public const string PostAuthorization = "api/ClientTransactions/";

        /// <summary>
        /// SEARCH_TYPE, START_DATE and END_DATE are concatenated in this order after the account
        /// path, each followed by its value, to build the transaction query string.
        /// </summary>
        public const string SEARCH_TYPE = "ClientTransactions?searchType=";

        public const string START_DATE = "&StartDate=";

        public const string END_DATE = "&EndDate=";

        public const string Logging = "useraccess/userlogininfo";
    }
}
