using System;
using System.Globalization;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Converters
{
    /// <summary>
    /// Turns the key of an application resource (e.g. "QuickActionSearchSvgPath") into the
    /// embedded SVG name stored under it.
    /// </summary>
    public class SvgPathToStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is string key && Application.Current.Resources.TryGetValue(key, out var path) ? path : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
