/*
 * Stand-in for the portal's REST server, which can't be had: an in-memory ASP.NET Core minimal
 * API seeded from data.json, serving every endpoint the app calls. It checks passwords, issues and
 * refreshes bearer tokens, keeps and updates clients, addresses and security answers, filters
 * transactions by type and dates, saves authorizations and logs actions. Mail the real server
 * would send (a temporary password) is kept in Outbox and printed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace SydeVex.Api
{
    public class Seed
    {
        public Dictionary<string, string> Brand { get; set; }
        public Dictionary<string, string> Questions { get; set; }
        public List<Company> Companies { get; set; }
        public List<Client> Clients { get; set; }
        public List<User> Users { get; set; }
        public List<Transaction> Transactions { get; set; }
    }

    public class Company
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Active { get; set; }
        public string PhoneNumber { get; set; }
        public List<Dictionary<string, string>> Policies { get; set; }
    }

    public class Client
    {
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string PolicyGroupId { get; set; }
        public string FirstName { get; set; }
        public string MiddleInitial { get; set; }
        public string LastName { get; set; }
        public string Ssn { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public string Active { get; set; }
        public double Balance { get; set; }
        public List<Dictionary<string, string>> Addresses { get; set; }
        public List<Dictionary<string, string>> Contacts { get; set; }
        public Dictionary<string, string> Bank { get; set; }
    }

    public class User
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string AccountId { get; set; }
        public bool TempPassword { get; set; }
        public Dictionary<string, string> Answers { get; set; } = new Dictionary<string, string>();
        public int FailedAnswers { get; set; }
    }

    public class Transaction
    {
        public string Id { get; set; }
        public string AccountId { get; set; }
        public int Day { get; set; }
        public int Type { get; set; }
        public string TypeDescription { get; set; }
        public double Amount { get; set; }
        public string BalanceAmount { get; set; }
        public string PayeeName { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string Authorized { get; set; }
        public string TypeDesc { get; set; }
        public string TypeDetailDesc { get; set; }
        public string ModifiedBy { get; set; }
    }

    public static class ApiServer
    {
        const int TokenSeconds = 3600;
        const int RefreshTokenDays = 14;
        // Tokens carry their kind, expiry and user name, signed with this key, so they outlive a restart.
        static readonly byte[] TokenKey = Encoding.UTF8.GetBytes("SydeVex API stand-in token key");
        const int MaxAnswerAttempts = 3;

        /// <summary>Mail the server has sent: (user name, text).</summary>
        public static ConcurrentQueue<(string UserName, string Text)> Outbox { get; } = new ConcurrentQueue<(string, string)>();

        public static WebApplication Build(string[] args, string dataFile)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(dataFile), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            var gate = new object();

            app.UseRouting();

            string Sign(string kind, User user, DateTime expires)
            {
                var payload = Encoding.UTF8.GetBytes(kind + "|" + expires.Ticks + "|" + user.UserName);
                return Convert.ToHexString(payload) + "." + Convert.ToHexString(HMACSHA256.HashData(TokenKey, payload));
            }

            // The user a token of that kind names, when its signature and expiry are good and the user exists.
            User Verify(string kind, string token)
            {
                var parts = token.Split('.');
                try
                {
                    var payload = Convert.FromHexString(parts[0]);
                    if (parts.Length != 2 || !CryptographicOperations.FixedTimeEquals(Convert.FromHexString(parts[1]), HMACSHA256.HashData(TokenKey, payload)))
                        return null;
                    var fields = Encoding.UTF8.GetString(payload).Split('|', 3);
                    if (fields[0] != kind || long.Parse(fields[1]) <= DateTime.UtcNow.Ticks)
                        return null;
                    lock (gate)
                        return seed.Users.FirstOrDefault(user => user.UserName == fields[2]);
                }
                catch (FormatException)
                {
                    return null;
                }
            }

            User Caller(HttpContext context)
            {
                var header = context.Request.Headers.Authorization.ToString();
                return header.StartsWith("Bearer ") ? Verify("access", header.Substring(7)) : null;
            }

            Client ClientOf(User user) => seed.Clients.First(client => client.Id == user.AccountId);

            object Errors(params string[] messages) => messages.Select(message => new { type = 0, message, date = DateTime.UtcNow }).ToList();

            object Issue(User user)
            {
                var access = Sign("access", user, DateTime.UtcNow.AddSeconds(TokenSeconds));
                var refresh = Sign("refresh", user, DateTime.UtcNow.AddDays(RefreshTokenDays));
                return new { access_token = access, token_type = "bearer", expires_in = TokenSeconds, refresh_token = refresh, UserName = user.UserName, AccountId = user.AccountId, IsTempPassword = user.TempPassword ? "Y" : "N" };
            }

            object ClientJson(Client client) => new
            {
                client.Id, client.CompanyId, client.PolicyGroupId, client.FirstName, client.MiddleInitial, client.LastName, client.PhoneNumber, client.EmailAddress, client.Active, client.Balance,
                Ssn = "*****" + client.Ssn.Substring(client.Ssn.Length - 4), DrcId = client.Id, SendStatement = "Y", DraftsAuthorized = "Y", PendingBalance = 0.0,
                Errors = Errors(), HasErrors = false, HasWarnings = false
            };

            object TransactionJson(Transaction transaction)
            {
                var date = DateTime.Today.AddDays(transaction.Day).AddHours(10).AddMinutes(transaction.Id.GetHashCode() & 31);
                return new
                {
                    transaction.Id, transaction.AccountId, transaction.Type, transaction.TypeDescription, transaction.Amount, transaction.BalanceAmount, transaction.PayeeName, transaction.Description,
                    transaction.Status, transaction.Authorized, transaction.TypeDesc, transaction.TypeDetailDesc, transaction.ModifiedBy,
                    transactionDate = date.ToString("dd-MMM-yy hh.mm.ss.fff tt", CultureInfo.InvariantCulture).ToUpperInvariant(),
                    errors = Errors(), hasErrors = false, hasWarnings = false
                };
            }

            // Routes under /api and the signed-in useraccess ones need a live bearer token, and
            // /api/clients/{id}/... serves the signed-in account alone.
            app.Use((context, next) =>
            {
                var path = context.Request.Path.Value.ToLowerInvariant();
                var open = path == "/token" || path == "/register" || path == "/useraccess/lostpassword" || path == "/useraccess/userlogininfo" || path.StartsWith("/api/branding");
                var caller = Caller(context);
                var segments = path.Split('/');
                if (!open && caller == null)
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                else if (segments.Length > 3 && segments[2] == "clients" && segments[3] != caller.AccountId)
                    context.Response.StatusCode = StatusCodes.Status403Forbidden;
                else
                    return next(context);
                return Task.CompletedTask;
            });

            app.MapPost("/token", (HttpRequest request) =>
            {
                var form = request.Form;
                lock (gate)
                {
                    User user = null;
                    if (form["grant_type"] == "password")
                        user = seed.Users.FirstOrDefault(candidate => string.Equals(candidate.UserName, form["username"], StringComparison.OrdinalIgnoreCase) && candidate.Password == form["password"]);
                    else if (form["grant_type"] == "refresh_token")
                        user = Verify("refresh", form["refresh_token"].ToString());
                    return user == null
                        ? Results.BadRequest(new { error = "invalid_grant", error_description = "The user name or password is incorrect." })
                        : Results.Json(Issue(user));
                }
            });

            app.MapPost("/Register", (HttpRequest request) =>
            {
                var form = request.Form;
                string userName = form["userName"], accountId = form["accountId"], lastFour = form["lastFourSSN"];
                lock (gate)
                {
                    var client = seed.Clients.FirstOrDefault(candidate => candidate.Id == accountId);
                    if (client == null || string.IsNullOrEmpty(lastFour) || !client.Ssn.EndsWith(lastFour))
                        return Results.Json(new { Errors = Errors("The account number and SSN do not match our records.") });
                    if (seed.Users.Any(user => user.AccountId == accountId))
                        return Results.Json(new { Errors = Errors("This account is already registered.") });
                    if (seed.Users.Any(user => string.Equals(user.UserName, userName, StringComparison.OrdinalIgnoreCase)))
                        return Results.Json(new { Errors = Errors("The user name is already taken.") });
                    seed.Users.Add(new User { UserName = userName, Password = form["password"], AccountId = accountId });
                    return Results.Json(new { Errors = Errors() });
                }
            });

            app.MapPost("/useraccess/lostpassword", (HttpRequest request) =>
            {
                var userName = request.Form["userName"].ToString();
                lock (gate)
                {
                    var user = seed.Users.FirstOrDefault(candidate => string.Equals(candidate.UserName, userName, StringComparison.OrdinalIgnoreCase));
                    if (user == null)
                        return Results.Json(new { UserName = userName, Errors = Errors("No user with this name."), HasErrors = true, HasWarnings = true });
                    user.Password = "Tmp#" + Guid.NewGuid().ToString("N").Substring(0, 8);
                    user.TempPassword = true;
                    Outbox.Enqueue((user.UserName, user.Password));
                    Console.WriteLine($"mail to {user.UserName}: your temporary password is {user.Password}");
                    return Results.Json(new { UserName = user.UserName, Errors = Errors(), HasErrors = false, HasWarnings = false });
                }
            });

            app.MapPut("/useraccess/passwordchange", (HttpContext context) =>
            {
                var form = context.Request.Form;
                var user = Caller(context);
                lock (gate)
                {
                    string message = null;
                    if (!string.Equals(user.UserName, form["userName"], StringComparison.OrdinalIgnoreCase))
                        message = "The user name does not match the signed-in user.";
                    else if (form["lastEightAccountId"] != user.AccountId.Substring(user.AccountId.Length - 8))
                        message = "The account number does not match the signed-in user.";
                    else if (user.Password != form["oldPassword"])
                        message = "The current password is incorrect.";
                    else if (string.IsNullOrEmpty(form["newPassword"]) || form["newPassword"] == form["oldPassword"])
                        message = "The new password must differ from the current password.";
                    if (message != null)
                        return Results.Json(new { UserName = user.UserName, Errors = Errors(message), HasErrors = true, HasWarnings = false });
                    user.Password = form["newPassword"];
                    user.TempPassword = false;
                    return Results.Json(new { UserName = user.UserName, Errors = Errors(), HasErrors = false, HasWarnings = false });
                }
            });

            app.MapPost("/useraccess/userlogininfo", async (HttpRequest request) =>
            {
                var entry = await JsonSerializer.DeserializeAsync<Dictionary<string, object>>(request.Body);
                Console.WriteLine("log: " + string.Join(", ", entry.Select(pair => pair.Key + "=" + pair.Value)));
                return Results.Ok();
            });

            app.MapGet("/useraccess/securityquestions", () => Results.Json(seed.Questions));

            app.MapGet("/useraccess/securityquestions_answers", (HttpContext context) => Results.Json(Caller(context).Answers));

            app.MapPut("/useraccess/securityquestions_answers", async (HttpContext context) =>
            {
                var user = Caller(context);
                var posted = await JsonSerializer.DeserializeAsync<List<Dictionary<string, string>>>(context.Request.Body);
                var ids = posted.Select(item => item.GetValueOrDefault("questionId")).ToList();
                var valid = posted.Count == 3 && ids.Distinct().Count() == 3 && ids.All(id => id != null && seed.Questions.ContainsKey(id))
                    && posted.All(item => !string.IsNullOrWhiteSpace(item.GetValueOrDefault("answer")));
                if (valid)
                    lock (gate)
                        user.Answers = posted.ToDictionary(item => item["questionId"], item => item["answer"]);
                var errors = valid ? Errors() : Errors("Three different questions, each with an answer, are required.");
                return Results.Json(posted.Select(item => new { questionId = item.GetValueOrDefault("questionId"), question = item.GetValueOrDefault("question"), answer = item.GetValueOrDefault("answer"), errors, hasErrors = !valid, hasWarnings = false }));
            });

            app.MapGet("/useraccess/securityquestion_verify/{questionId}/{answer}", (HttpContext context, string questionId, string answer) =>
            {
                var user = Caller(context);
                lock (gate)
                {
                    string message = null;
                    if (user.FailedAnswers >= MaxAnswerAttempts)
                        message = "You have exceeded the maximum number of attempts";
                    else if (!user.Answers.TryGetValue(questionId, out var expected) || expected != answer)
                        message = ++user.FailedAnswers >= MaxAnswerAttempts ? "You have exceeded the maximum number of attempts" : "The answer is incorrect.";
                    else
                        user.FailedAnswers = 0;
                    return Results.Json(new { questionId, question = seed.Questions.GetValueOrDefault(questionId), errors = message == null ? Errors() : Errors(message), hasErrors = message != null, hasWarnings = false });
                }
            });

            app.MapGet("/api/branding/{brand}", (string brand) => brand == seed.Brand["brandingIdentifier"] ? Results.Json(seed.Brand) : Results.NotFound());

            app.MapGet("/api/clients/{id}", (HttpContext context) => Results.Json(ClientJson(ClientOf(Caller(context)))));

            app.MapGet("/api/clients/{id}/contacts", (HttpContext context, string id) =>
                Results.Json(ClientOf(Caller(context)).Contacts.Select(contact => new { id, firstName = contact["firstName"], middleInitial = contact["middleInitial"], lastName = contact["lastName"], errors = Errors(), hasErrors = false, hasWarnings = false })));

            app.MapGet("/api/clients/{id}/addresses", (HttpContext context, string id) =>
                Results.Json(ClientOf(Caller(context)).Addresses.Select((address, index) => new { Type = index, TypeDescription = address["type"], Line1 = address["line1"], Line2 = address["line2"], City = address["city"], State = address["state"], Zipcode = address["zipcode"], Country = address["country"], Id = id, Errors = Errors() })));

            app.MapGet("/api/clients/{id}/bankaccounts", (HttpContext context, string id) =>
            {
                var bank = ClientOf(Caller(context)).Bank;
                return Results.Json(new[] { new { id, bankName = bank["bankName"], accountNumber = bank["accountNumber"], routingNumber = bank["routingNumber"], accountType = bank["accountType"], errors = Errors(), hasErrors = false } });
            });

            app.MapGet("/api/clients/{id}/ClientTransactions", (string id, string searchType, string startDate, string endDate) =>
            {
                DateTime? Day(string text) => DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) ? day : null;
                var scheduled = string.Equals(searchType, "Scheduled", StringComparison.OrdinalIgnoreCase);
                DateTime? start = Day(startDate), end = Day(endDate);
                lock (gate)
                    return Results.Json(seed.Transactions
                        .Where(transaction => transaction.AccountId == id && (transaction.Status == "P" || transaction.Status == "H") == scheduled)
                        .Where(transaction => (start == null || DateTime.Today.AddDays(transaction.Day) >= start) && (end == null || DateTime.Today.AddDays(transaction.Day) <= end))
                        .OrderBy(transaction => transaction.Day)
                        .Select(TransactionJson).ToList());
            });

            app.MapPut("/api/ClientTransactions/{id}", async (HttpContext context, string id) =>
            {
                var user = Caller(context);
                var posted = await JsonSerializer.DeserializeAsync<Dictionary<string, JsonElement>>(context.Request.Body);
                lock (gate)
                {
                    var transaction = seed.Transactions.FirstOrDefault(candidate => candidate.Id == id && candidate.AccountId == user.AccountId);
                    if (transaction == null)
                        return Results.NotFound();
                    if (transaction.Status != "P" && transaction.Status != "H")
                        return Results.Json(new { id, errors = Errors("Only scheduled transactions can be authorized."), hasErrors = true });
                    transaction.Authorized = posted.TryGetValue("authorized", out var value) && value.GetString() == "Y" ? "Y" : "N";
                    transaction.ModifiedBy = user.UserName;
                    return Results.Json(TransactionJson(transaction));
                }
            });

            app.MapGet("/api/Companies/{id}", (string id) =>
            {
                var company = seed.Companies.FirstOrDefault(candidate => candidate.Id == id);
                return company == null ? Results.NotFound() : Results.Json(new
                {
                    company.Id, company.Name, company.Active, company.PhoneNumber,
                    companyPolicyData = company.Policies.Select(policy => new { policyGroupId = policy["policyGroupId"], companyId = company.Id, autoAuthFees = policy["autoAuthFees"], autoAuthPayments = policy["autoAuthPayments"] })
                });
            });

            app.MapPost("/api/changerequests/address", async (HttpContext context, string companyIdentifier) =>
            {
                var user = Caller(context);
                var posted = await JsonSerializer.DeserializeAsync<Dictionary<string, string>>(context.Request.Body);
                string message = null;
                if (companyIdentifier != seed.Brand["brandingIdentifier"])
                    message = "Unknown company.";
                else if (posted.GetValueOrDefault("id") != user.AccountId)
                    message = "The address does not belong to this account.";
                else if (new[] { "line1", "city", "state" }.Any(field => string.IsNullOrWhiteSpace(posted.GetValueOrDefault(field))))
                    message = "Address line 1, city and state are required.";
                else if (posted.GetValueOrDefault("zipcode")?.Length != 5 || !posted["zipcode"].All(char.IsDigit))
                    message = "The Zip Code must be 5 digits.";
                if (message != null)
                    return Results.Json(new { id = posted.GetValueOrDefault("id"), errors = Errors(message), hasErrors = true });
                lock (gate)
                {
                    var address = ClientOf(user).Addresses[0];
                    foreach (var field in new[] { "line1", "line2", "city", "state", "zipcode" })
                        address[field] = posted.GetValueOrDefault(field) ?? "";
                    return Results.Json(new { id = user.AccountId, type = 0, typeDescription = address["type"], line1 = address["line1"], line2 = address["line2"], city = address["city"], state = address["state"], zipcode = address["zipcode"], country = address["country"], errors = Errors(), hasErrors = false });
                }
            });

            app.MapPost("/api/changerequests/client", (HttpContext context, string companyIdentifier) =>
            {
                var user = Caller(context);
                var form = context.Request.Form;
                var phone = new string(form["phoneNumber"].ToString().Where(char.IsDigit).ToArray());
                string email = form["emailAddress"];
                if (companyIdentifier != seed.Brand["brandingIdentifier"] || form["id"] != user.AccountId || phone.Length != 10 || (email.Length > 0 && !email.Contains('@')))
                    return Results.BadRequest();
                lock (gate)
                {
                    var client = ClientOf(user);
                    client.PhoneNumber = phone;
                    client.EmailAddress = email;
                    return Results.Json(ClientJson(client));
                }
            });

            return app;
        }
    }
}
