/*
 * A XAML markup extension that returns the iOS, Android or WinPhone value for the running
 * platform; a value left unset yields null.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARTEDOR.Mobile.Views.Controls
{
    public class OnPlatformExtension : IMarkupExtension
    {
        public object iOS { get; set; }
        public object Android { get; set; }
        public object WinPhone { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Device.OnPlatform<object>(iOS, Android, WinPhone);
        }
    }
}
