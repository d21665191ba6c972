using System;
using System.Globalization;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Converters
{
    /// <summary>
    /// Gives a list its header only while the list has no items (the bound value is false).
    /// </summary>
    public class ShowListHeaderConverter : IValueConverter
    {
        readonly View header;

        public ShowListHeaderConverter(View header)
        {
            this.header = header;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? null : header;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
