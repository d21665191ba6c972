using System.Globalization;
using GARTEDOR.Mobile.Services;

[assembly: Xamarin.Forms.Dependency(typeof(ParserService))]

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Numbers as the device's language writes them, e.g. "1,5" for 1.5 in French.
    /// </summary>
    public class ParserService : IParserService
    {
        public float ParseToFloat(string value) => float.Parse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture);

        public string ParseToString(float value) => value.ToString(CultureInfo.CurrentCulture);
    }
}
