/*
 * The token endpoint's reply, read for both the password and the refresh_token grants.
 */
namespace SydeVex.Models
{
    public class LoginResponse
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public int expires_in { get; set; }
        public string UserName { get; set; }
        public string AccountId { get; set; }
        public string IsTempPassword { get; set; }
    }
}
