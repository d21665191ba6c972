/*
 * Holds a person's full name and notifies only when it changes under an ordinal, case-sensitive
 * comparison.
 */
namespace GARTEDOR.Mobile.Models
{
    public class PersonModel : Model
    {
        private string _fullName;

        public string FullName
        {
            get { return _fullName; }
            set { if (string.Equals(_fullName, value, System.StringComparison.Ordinal)) return; _fullName = value; OnPropertyChanged(nameof(FullName)); }
        }
    }
}
