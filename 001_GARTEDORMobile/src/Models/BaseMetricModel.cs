/*
 * Bindable metric payloads: BaseMetricModel holds the app, platform and device fields shared by
 * metric records, and ErrorMetricModel adds a list of per-error entries. Every setter returns
 * early when the new value equals the stored one. Otherwise it stores the value and calls
 * OnPropertyChanged with the property's name, so listeners hear only real changes. Strings are
 * compared ordinally, so a change in case alone, for example "Android" to "android", still counts
 * as a change and raises a notification.
 */
using System;
using System.Collections.Generic;

namespace GARTEDOR.Mobile.Models
{
    public class BaseMetricModel : Model
    {
        private string _appName;

        private string _appVersion;

        private string _platform;

        private string _platformVersion;

        private string _device;

        /// <summary>
        /// Backs the Guid property, which is a string and not a System.Guid; inside these classes
        /// the name Guid refers to that property.
        /// </summary>
        private string _guid;

        public string AppName
        {
            get { return _appName; }
            set
            {
                if (string.Equals(_appName, value, StringComparison.Ordinal))
                    return;

                _appName = value;
                OnPropertyChanged(nameof(AppName));
            }
        }

        public string AppVersion
        {
            get { return _appVersion; }
            set
            {
                if (string.Equals(_appVersion, value, StringComparison.Ordinal))
                    return;

                _appVersion = value;
                OnPropertyChanged(nameof(AppVersion));
            }
        }

        public string Platform
        {
            get { return _platform; }
            set
            {
                if (string.Equals(_platform, value, StringComparison.Ordinal))
                    return;

                _platform = value;
                OnPropertyChanged(nameof(Platform));
            }
        }

        public string PlatformVersion
        {
            get { return _platformVersion; }
            set
            {
                if (string.Equals(_platformVersion, value, StringComparison.Ordinal))
                    return;

                _platformVersion = value;
                OnPropertyChanged(nameof(PlatformVersion));
            }
        }

        public string Device
        {
            get { return _device; }
            set
            {
                if (string.Equals(_device, value, StringComparison.Ordinal))
                    return;

                _device = value;
                OnPropertyChanged(nameof(Device));
            }
        }

        public string Guid
        {
            get { return _guid; }
            set
            {
                if (string.Equals(_guid, value, StringComparison.Ordinal))
                    return;

                _guid = value;
                OnPropertyChanged(nameof(Guid));
            }
        }
    }

    /// <summary>
    /// Error report: it inherits the shared app and device fields and carries its error entries in
    /// Errors.
    /// </summary>
    public class ErrorMetricModel : BaseMetricModel
    {
        private List<ErrorsDetails> _errors;

        public List<ErrorsDetails> Errors
        {
            get { return _errors; }
            set
            {
                // object.Equals is null-safe, and assigning the same list instance is a no-op.
                // Adding items to the existing list raises no notification because the reference
                // does not change.
                if (object.Equals(_errors, value))
                    return;

                _errors = value;
                OnPropertyChanged(nameof(Errors));
            }
        }

        

        /// <summary>
        /// One recorded error, nested here and deriving from Model, so each entry raises its own
        /// change notifications.
        /// </summary>
        public class ErrorsDetails : Model
        {
            private DateTime _errDate;

            private string _err;

            private string _errMsg;

            private string _errStack;

            private int _count;


            /// <summary>
            /// ErrDate is the SQLite primary key, so two entries with the same timestamp map to the
            /// same row key.
            /// </summary>
            [SQLite.PrimaryKey]
            public DateTime ErrDate
            {
                get { return _errDate; }
                set
                {
                    // DateTime equality compares ticks only, so values that differ only in
                    // DateTimeKind count as equal and raise no notification.
                    if (DateTime.Equals(_errDate, value))
                        return;

                    _errDate = value;
                    OnPropertyChanged(nameof(ErrDate));
                }
            }

            public string Err
            {
                get { return _err; }
                set
                {
                    if (string.Equals(_err, value, StringComparison.Ordinal))
                        return;

                    _err = value;
                    OnPropertyChanged(nameof(Err));
                }
            }

            // Error Message
            public string ErrMsg
            {
                get { return _errMsg; }
                set
                {
                    if (string.Equals(_errMsg, value, StringComparison.Ordinal))
                        return;

                    _errMsg = value;
                    OnPropertyChanged(nameof(ErrMsg));
                }
            }

            public string ErrStack
            {
                get { return _errStack; }
                set
                {
                    if (string.Equals(_errStack, value, StringComparison.Ordinal))
                        return;

                    _errStack = value;
                    OnPropertyChanged(nameof(ErrStack));
                }
            }

            /// <summary>
            /// Integer counter for this entry; the setter only stores it, so any incrementing is
            /// done by callers.
            /// </summary>
            public int Count
            {
                get { return _count; }
                set
                {
                    if (_count == value)
                        return;

                    _count = value;
                    OnPropertyChanged(nameof(Count));
                }
            }
        }
    }
}
