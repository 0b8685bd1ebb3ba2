/*
 * The branding reply: the support phone number, the branding identifier that change requests
 * carry, and the brand name and addresses printed on statements.
 */
namespace SydeVex.Models
{
    public class GetBrandData
    {
        public string PhoneNumber { get; set; }
        public string BrandingIdentifier { get; set; }
        public string SecondBrandName { get; set; }
        public string Address1 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zipcode { get; set; }
        public string SecondAddress { get; set; }
    }
}
