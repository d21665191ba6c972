/*
 * Names one screen and its display mode; TravelerModel keeps only those fields whose screens
 * include the name "TripSupervision".
 */
namespace GARTEDOR.Mobile.Models
{
    public class ScreenModel : Model
    {
        string _screen;
        private string _displayMode;

        public string Screen
        {
            get
            {
                return _screen;
            }
            set
            {
                if (string.Equals(_screen, value, System.StringComparison.Ordinal))
                    return;

                // Screen checks equality itself and then passes the field and value to
                // SetProperty. DisplayMode differs: it assigns the field and calls
                // OnPropertyChanged itself.
                SetProperty(ref _screen, value);
            }
        }

        public string DisplayMode
        {
            get { return _displayMode; }
            set
            {
                if (string.Equals(_displayMode, value, System.StringComparison.Ordinal))
                    return;

                _displayMode = value;
                OnPropertyChanged(nameof(DisplayMode));
            }
        }
    }
}
