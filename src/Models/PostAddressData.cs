/*
 * The address change request body sent as JSON to the address change-request endpoint.
 */
namespace SydeVex.Models
{
    public class PostAddressData
    {
        public string id { get; set; }
        public string line1 { get; set; }
        public string line2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zipcode { get; set; }
        public string country { get; set; }
    }
}
