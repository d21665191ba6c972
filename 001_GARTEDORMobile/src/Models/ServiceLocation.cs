/*
 * Address and country fields used as a Service's end location.
 */
namespace GARTEDOR.Mobile.Models
{
    public class ServiceLocation
    {
        public string Address { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string ExpenseLocationCode { get; set; }
    }
}
