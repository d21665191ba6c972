/*
 * Bindable key, label and type for a field value, with an optional nested Value of the same type,
 * so values can form a chain. Each setter skips equal values, comparing strings ordinally, and
 * otherwise stores the value and raises OnPropertyChanged with the property name.
 */
namespace GARTEDOR.Mobile.Models
{
    public class TravelerFieldValueModel : Model
    {
        private string _key;
        private string _label;
        private string _type;
        private TravelerFieldValueModel _value;

        public string Key
        {
            get { return _key; }
            set
            {
                if (string.Equals(_key, value, System.StringComparison.Ordinal))
                    return;

                _key = value;
                OnPropertyChanged(nameof(Key));
            }
        }

        public string Label
        {
            get { return _label; }
            set
            {
                if (string.Equals(_label, value, System.StringComparison.Ordinal))
                    return;

                _label = value;
                OnPropertyChanged(nameof(Label));
            }
        }

        public string Type
        {
            get { return _type; }
            set
            {
                if (string.Equals(_type, value, System.StringComparison.Ordinal))
                    return;

                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        public TravelerFieldValueModel Value
        {
            get { return _value; }
            set
            {
                // object.Equals is null-safe, and assigning the same nested instance raises
                // nothing. Edits made inside the nested value likewise raise no Value notification
                // here.
                if (Equals(_value, value))
                    return;

                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }
    }
}
