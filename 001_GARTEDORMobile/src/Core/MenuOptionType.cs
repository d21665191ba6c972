/*
 * Photo and PDF source choices, numbered 0 to 2 in order.
 */
namespace GARTEDOR.Mobile.Core
{
    public enum MenuOptionType
    {
        TakePhoto,
        PickPhoto,
        PickPDF
    }
}
