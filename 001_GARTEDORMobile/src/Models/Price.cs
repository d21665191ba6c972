/*
 * Holds an amount, its currency and an IsAmountSet flag.
 */
namespace GARTEDOR.Mobile.Models
{
    public class Price
    {
        public double Amount { get; set; }
        public string Currency { get; set; }
        public bool IsAmountSet { get; set; }
    }
}
