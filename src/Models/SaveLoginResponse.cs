/*
 * Local SQLite row for the signed-in user: the tokens, account and user name, and the moment of
 * sign-in that expires_in counts from.
 */
using System;

namespace SydeVex.Models
{
    public class SaveLoginResponse
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int ID { get; set; }
        public string access_token { get; set; }
        public string user_name { get; set; }
        public string account_id { get; set; }
        public string refresh_token { get; set; }
        public string password { get; set; }
        public int expires_in { get; set; }
        public DateTime logged_in_time { get; set; }
    }
}
