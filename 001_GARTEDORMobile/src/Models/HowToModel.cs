/*
 * One how-to entry holding an integer Position and a Description; each setter skips equal values
 * and otherwise raises OnPropertyChanged.
 */
using System;

namespace GARTEDOR.Mobile.Models
{
    public class HowToModel : Model
    {
        private int _position;
        private string _description;

        public int Position
        {
            get { return _position; }
            set
            {
                // Position is compared as an int, so reassigning the same index, including the
                // default 0, raises nothing.
                if (_position == value)
                    return;

                _position = value;
                OnPropertyChanged(nameof(Position));
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                    return;

                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
    }
}
