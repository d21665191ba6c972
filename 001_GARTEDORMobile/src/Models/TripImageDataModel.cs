/*
 * Bindable image record for a trip: a file string plus the country code and city it belongs to.
 * Each setter compares ordinally, so a value differing only in case still counts as a change, and
 * only a differing value is stored and announced through OnPropertyChanged.
 */
namespace GARTEDOR.Mobile.Models
{
    public class TripImageDataModel : Model
    {
        private string _file;
        private string _countryCode;
        private string _city;

        public string File
        {
            get { return _file; }
            set
            {
                // Null and an empty string are not equal under this comparison, so moving from
                // null to "" raises a notification.
                if (string.Equals(_file, value, System.StringComparison.Ordinal))
                    return;

                _file = value;
                OnPropertyChanged(nameof(File));
            }
        }

        public string CountryCode
        {
            get { return _countryCode; }
            set
            {
                if (string.Equals(_countryCode, value, System.StringComparison.Ordinal))
                    return;

                _countryCode = value;
                OnPropertyChanged(nameof(CountryCode));
            }
        }

        public string City
        {
            get { return _city; }
            set
            {
                if (string.Equals(_city, value, System.StringComparison.Ordinal))
                    return;

                _city = value;
                OnPropertyChanged(nameof(City));
            }
        }
    }
}
