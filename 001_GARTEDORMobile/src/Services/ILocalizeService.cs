/*
 * Gets the current CultureInfo and sets a new one.
 */
using System.Globalization;

namespace GARTEDOR.Mobile.Services
{
    public interface ILocalizeService
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
