/*
 * The user action log entry posted as JSON to the login-info endpoint.
 */
namespace SydeVex.Models
{
    public class LogActionRequest
    {
        public string UserName { get; set; }
        public string Brand { get; set; }
        public string Product { get; set; }
        public string Platform { get; set; }
        public string Action { get; set; }
        public string BuildNumber { get; set; }
    }
}
