/*
 * Three toast kinds numbered implicitly: Error 0, Success 1, Info 2.
 */
using System.Timers;

namespace GARTEDOR.Mobile.Dialogs
{
    public enum ToastTypes
    {
        Error,
        Success,
        Info,
    }
}
