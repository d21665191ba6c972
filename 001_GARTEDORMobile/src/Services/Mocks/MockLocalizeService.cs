/*
 * Implements ILocalizeService with culture lookup and locale changes both throwing
 * NotSupportedException, so no culture is read or applied.
 */
using System;
using System.Globalization;

namespace GARTEDOR.Mobile.Services.Mocks
{
    public class MockLocalizeService : ILocalizeService
    {
        public MockLocalizeService()
        {
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            throw new NotSupportedException();
        }

        public void SetLocale(CultureInfo ci)
        {
            throw new NotSupportedException();
        }
    }
}
