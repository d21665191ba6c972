using System;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Converters
{
    /// <summary>
    /// Reads "true" or "false" (any case) written in XAML as a bool.
    /// </summary>
    public class StringToBoleanTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (bool.TryParse(value?.Trim(), out var result))
                return result;
            throw new InvalidOperationException($"Cannot convert \"{value}\" into {typeof(bool)}");
        }
    }
}
