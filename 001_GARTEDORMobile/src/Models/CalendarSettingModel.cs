/*
 * Extends the calendar model with a sync flag that raises property-change notifications and,
 * whenever the flag actually changes, runs a bindable command with the new value.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace GARTEDOR.Mobile.Models {
    public class CalendarSettingModel : CalendarModel, INotifyPropertyChanged {

        public event PropertyChangedEventHandler PropertyChanged;

        ICommand _commandChanged;
        public ICommand ChangedCommand {
            get {
                return _commandChanged;
            }
            set {
                // Assigning the same command again raises no notification.
                if (Equals(_commandChanged, value))
                    return;
                _commandChanged = value;
                OnPropertyChanged();
            }
        }

        bool _shouldSync;
        public bool SyncEnabled {
            get {
                return _shouldSync;
            }
            set {
                // Only a real change notifies and runs the command, so setting true twice executes
                // it once.
                if (value != _shouldSync) {
                    _shouldSync = value;

                    OnPropertyChanged();

                    if (ChangedCommand != null) {
                        // The command receives the new bool as its parameter, after
                        // PropertyChanged has fired.
                        ChangedCommand.Execute(value);
                    }
                }
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            // The local copy keeps the null check and the call on the same delegate.
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
