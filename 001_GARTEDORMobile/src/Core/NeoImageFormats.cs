/*
 * Image formats; Jpeg, the only member, is 0 and the default.
 */
namespace GARTEDOR.Mobile.Core
{
    public enum NeoImageFormats
    {
        Jpeg
    }
}
