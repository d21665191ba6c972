/*
 * One traveler field: an id, key and label, the screens it appears on, its current value and a
 * control type string. DisplayText turns the value into text according to the control type. For
 * that reason the Value and ControlType setters also raise a notification for DisplayText, which
 * keeps bound text current.
 */
using System.Collections.Generic;
using GARTEDOR.Mobile.Resources;

namespace GARTEDOR.Mobile.Models
{
    public class TravelerFieldModel : Model
    {
        private int _id;
        private string _key;
        private string _label;
        private List<ScreenModel> _displayScreens;
        private TravelerFieldValueModel _value;
        private string _controlType;

        public int Id
        {
            get { return _id; }
            set
            {
                if (_id == value)
                    return;

                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string Key
        {
            get { return _key; }
            set { if (string.Equals(_key, value, System.StringComparison.Ordinal)) return; _key = value; OnPropertyChanged(nameof(Key)); }
        }

        public string Label
        {
            get { return _label; }
            set { if (string.Equals(_label, value, System.StringComparison.Ordinal)) return; SetProperty(ref _label, value); }
        }

        public List<ScreenModel> DisplayScreens
        {
            get { return _displayScreens; }
            set
            {
                if (Equals(_displayScreens, value))
                    return;

                SetProperty(ref _displayScreens, value);
            }
        }

        public TravelerFieldValueModel Value
        {
            get { return _value; }
            set
            {
                // Static object.Equals is null-safe and assigning the same instance does nothing,
                // so edits made inside the current value raise no DisplayText notification.
                if (Equals(_value, value))
                    return;

                SetProperty(ref _value, value);
                OnPropertyChanged(nameof(DisplayText));
            }
        }

        public string ControlType
        {
            get { return _controlType; }
            set
            {
                if (string.Equals(_controlType, value, System.StringComparison.Ordinal))
                    return;

                SetProperty(ref _controlType, value);
                OnPropertyChanged(nameof(DisplayText));
            }
        }

        public string DisplayText
        {
            get
            {
                // With no value the text is empty, whatever the control type.
                if (Value == null)
                    return "";

                // Control types match ignoring case under the current culture, so "Boolean" works,
                // and a null ControlType matches none. A label of "True" gives Label_Yes and any
                // other non-empty label gives Label_No. An empty label falls through to the empty
                // result at the end.
                if ("BOOLEAN".Equals(ControlType, System.StringComparison.CurrentCultureIgnoreCase) &&
                    !string.IsNullOrEmpty(Value.Label))
                    return Value.Label.ToLower() == "true" ? Resource.Label_Yes : Resource.Label_No;

                if ("CLOSEDLIST".Equals(ControlType, System.StringComparison.CurrentCultureIgnoreCase) ||
                    "OPENEDLIST".Equals(ControlType, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    // List values combine label and key: Label "Paris" with Key "PAR" gives "Paris
                    // - PAR". If one of the two is empty only the other is shown, and if both are
                    // empty the text is "".
                    if (string.IsNullOrEmpty(Value.Label) && string.IsNullOrEmpty(Value.Key))
                        return "";

                    if (!string.IsNullOrEmpty(Value.Label) && string.IsNullOrEmpty(Value.Key))
                        return Value.Label;

                    if (string.IsNullOrEmpty(Value.Label) && !string.IsNullOrEmpty(Value.Key))
                        return Value.Key;

                    return $"{Value.Label} - {Value.Key}";
                }

                // Any other control type shows the label, or an empty string when the label is
                // missing.
                if (!string.IsNullOrEmpty(Value.Label))
                    return Value.Label;

                return "";
            }
        }
    }
}
