/*
 * Bindable user profile holding the user's trip collection, string values and bool flags, each set
 * through a setter that notifies via Model's OnPropertyChanged only on a real change. NeoApiUrl is
 * not stored; it is derived from NeoUrl on every read, and NeoUrl's setter raises both names.
 * Equality between two users compares MD5 hashes of their indented JSON, so it covers every
 * property Newtonsoft.Json serializes, including the trips and the derived NeoApiUrl. No
 * JsonProperty attributes appear here, so JSON keys are the C# property names.
 */
using System;
using Newtonsoft.Json;

namespace GARTEDOR.Mobile.Models
{
    public class UserModel : Model, IEquatable<UserModel>
    {
        /// <summary>
        /// Starts as a new collection, so trips can be added before any assignment; assigning a
        /// different collection, or null, replaces it.
        /// </summary>
        private ObservableRangeCollection<TripModel> _userTrips = new ObservableRangeCollection<TripModel>();

        public ObservableRangeCollection<TripModel> UserTrips
        {
            get => _userTrips;
            set
            {
                // Items added to or removed from the current collection never pass through this
                // setter, so they raise no UserTrips change here.
                if (Equals(_userTrips, value))
                    return;

                _userTrips = value;
                OnPropertyChanged(nameof(UserTrips));
            }
        }

        private string _id;

        public string Id
        {
            get => _id;
            set
            {
                // Ordinal comparison: a change only in letter case still notifies, and null and
                // empty count as different values. The string setters below follow the same rule.
                if (string.Equals(_id, value, StringComparison.Ordinal))
                    return;

                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        private string _trips;

        public string Trips
        {
            get => _trips;
            set
            {
                if (string.Equals(_trips, value, StringComparison.Ordinal))
                    return;

                _trips = value;
                OnPropertyChanged(nameof(Trips));
            }
        }

        private string _expenseInbox;

        public string ExpenseInbox
        {
            get => _expenseInbox;
            set
            {
                if (string.Equals(_expenseInbox, value, StringComparison.Ordinal))
                    return;

                _expenseInbox = value;
                OnPropertyChanged(nameof(ExpenseInbox));
            }
        }

        private string _cashAdvancesToSupervise;

        public string CashAdvancesToSupervise
        {
            get => _cashAdvancesToSupervise;
            set
            {
                if (string.Equals(_cashAdvancesToSupervise, value, StringComparison.Ordinal))
                    return;

                _cashAdvancesToSupervise = value;
                OnPropertyChanged(nameof(CashAdvancesToSupervise));
            }
        }

        private string _myTripsUrl;

        public string MyTripsUrl
        {
            get => _myTripsUrl;
            set
            {
                if (string.Equals(_myTripsUrl, value, StringComparison.Ordinal))
                    return;

                _myTripsUrl = value;
                OnPropertyChanged(nameof(MyTripsUrl));
            }
        }

        private string _neoExpenseApiUrl;

        public string NeoExpenseApiUrl
        {
            get => _neoExpenseApiUrl;
            set
            {
                if (string.Equals(_neoExpenseApiUrl, value, StringComparison.Ordinal))
                    return;

                _neoExpenseApiUrl = value;
                OnPropertyChanged(nameof(NeoExpenseApiUrl));
            }
        }

        private string _neoUrl;

        public string NeoUrl
        {
            get => _neoUrl;
            set
            {
                if (string.Equals(_neoUrl, value, StringComparison.Ordinal))
                    return;

                _neoUrl = value;
                // NeoApiUrl has no backing field and is computed from NeoUrl, so it must be raised
                // here or bindings to it would go stale.
                OnPropertyChanged(nameof(NeoApiUrl));
                OnPropertyChanged(nameof(NeoUrl));
            }
        }

        public string NeoApiUrl
        {
            // Recomputed on every read from the current NeoUrl; a null NeoUrl yields an empty
            // string.
            get => CleanNeoUrl(NeoUrl);
        }

        private string _neoExpenseUrl;

        public string NeoExpenseUrl
        {
            get => _neoExpenseUrl;
            set
            {
                if (string.Equals(_neoExpenseUrl, value, StringComparison.Ordinal))
                    return;

                _neoExpenseUrl = value;
                OnPropertyChanged(nameof(NeoExpenseUrl));
            }
        }

        private string _exchangeRates;

        public string ExchangeRates
        {
            get => _exchangeRates;
            set
            {
                if (string.Equals(_exchangeRates, value, StringComparison.Ordinal))
                    return;

                _exchangeRates = value;
                OnPropertyChanged(nameof(ExchangeRates));
            }
        }

        private string _tripsToSupervise;

        public string TripsToSupervise
        {
            get => _tripsToSupervise;
            set
            {
                if (string.Equals(_tripsToSupervise, value, StringComparison.Ordinal))
                    return;

                _tripsToSupervise = value;
                OnPropertyChanged(nameof(TripsToSupervise));
            }
        }

        private string _supervision;

        public string Supervision
        {
            get => _supervision;
            set
            {
                if (string.Equals(_supervision, value, StringComparison.Ordinal))
                    return;

                _supervision = value;
                OnPropertyChanged(nameof(Supervision));
            }
        }

        private string _expenseReportsToSupervise;

        public string ExpenseReportsToSupervise
        {
            get => _expenseReportsToSupervise;
            set
            {
                if (string.Equals(_expenseReportsToSupervise, value, StringComparison.Ordinal))
                    return;

                _expenseReportsToSupervise = value;
                OnPropertyChanged(nameof(ExpenseReportsToSupervise));
            }
        }

        private string _defaultCountryCode;

        public string DefaultCountryCode
        {
            get => _defaultCountryCode;
            set
            {
                if (string.Equals(_defaultCountryCode, value, StringComparison.Ordinal))
                    return;

                _defaultCountryCode = value;
                OnPropertyChanged(nameof(DefaultCountryCode));
            }
        }

        private string _defaultCurrencyCode;

        public string DefaultCurrencyCode
        {
            get => _defaultCurrencyCode;
            set
            {
                if (string.Equals(_defaultCurrencyCode, value, StringComparison.Ordinal))
                    return;

                _defaultCurrencyCode = value;
                OnPropertyChanged(nameof(DefaultCurrencyCode));
            }
        }

        private bool _canUseNeo;

        public bool CanUseNeo
        {
            get => _canUseNeo;
            set
            {
                // The bool setters from here on share one pattern: return on an equal value,
                // otherwise store and notify.
                if (_canUseNeo == value)
                    return;

                _canUseNeo = value;
                OnPropertyChanged(nameof(CanUseNeo));
            }
        }

        private bool _canBookTrip;

        public bool CanBookTrip
        {
            get => _canBookTrip;
            set
            {
                if (_canBookTrip == value)
                    return;

                _canBookTrip = value;
                OnPropertyChanged(nameof(CanBookTrip));
            }
        }

        private bool _canUseNeoExpense;

        public bool CanUseNeoExpense
        {
            get => _canUseNeoExpense;
            set
            {
                if (_canUseNeoExpense == value)
                    return;

                _canUseNeoExpense = value;
                OnPropertyChanged(nameof(CanUseNeoExpense));
            }
        }

        private bool _canUseExpense;

        public bool CanUseExpense
        {
            get => _canUseExpense;
            set
            {
                if (_canUseExpense == value)
                    return;

                _canUseExpense = value;
                OnPropertyChanged(nameof(CanUseExpense));
            }
        }

        private bool _canUseVoiceRecognition;

        /// <summary>
        /// Backed by _canUseVoiceRecognition, but the notification carries the property name
        /// CanUseNeoVoiceRecognition, which is the name bindings must use.
        /// </summary>
        public bool CanUseNeoVoiceRecognition
        {
            get => _canUseVoiceRecognition;
            set
            {
                if (_canUseVoiceRecognition == value)
                    return;

                _canUseVoiceRecognition = value;
                OnPropertyChanged(nameof(CanUseNeoVoiceRecognition));
            }
        }

        private bool _canSubmitExpenseReport;

        public bool CanSubmitExpenseReport
        {
            get => _canSubmitExpenseReport;
            set
            {
                if (_canSubmitExpenseReport == value)
                    return;

                _canSubmitExpenseReport = value;
                OnPropertyChanged(nameof(CanSubmitExpenseReport));
            }
        }

        private bool _canUseTravel;

        public bool CanUseTravel
        {
            get => _canUseTravel;
            set
            {
                if (_canUseTravel == value)
                    return;

                _canUseTravel = value;
                OnPropertyChanged(nameof(CanUseTravel));
            }
        }

        private bool _isSupervisor;

        public bool IsSupervisor
        {
            get => _isSupervisor;
            set
            {
                if (_isSupervisor == value)
                    return;

                _isSupervisor = value;
                OnPropertyChanged(nameof(IsSupervisor));
            }
        }

        private bool _isDelegate;

        public bool IsDelegate
        {
            get => _isDelegate;
            set
            {
                if (_isDelegate == value)
                    return;

                _isDelegate = value;
                OnPropertyChanged(nameof(IsDelegate));
            }
        }

        private bool _isSubstitute;

        public bool IsSubstitute
        {
            get => _isSubstitute;
            set
            {
                if (_isSubstitute == value)
                    return;

                _isSubstitute = value;
                OnPropertyChanged(nameof(IsSubstitute));
            }
        }

        private bool _isImageReceiptEnabled;

        public bool IsImageReceiptEnabled
        {
            get => _isImageReceiptEnabled;
            set
            {
                if (_isImageReceiptEnabled == value)
                    return;

                _isImageReceiptEnabled = value;
                OnPropertyChanged(nameof(IsImageReceiptEnabled));
            }
        }

        public UserModel() { }

        /// <summary>
        /// Value equality by content: two separate instances with identical serialized data are
        /// equal.
        /// </summary>
        public bool Equals(UserModel other)
        {
            // A null other is never equal. Checking it first avoids serializing a null.
            if (other == null)
                return false;

            // Both sides are serialized with the same settings and indentation, so equal property
            // values produce identical text and identical hashes. The serialization walks
            // UserTrips and every TripModel in it, so the cost grows with the number of trips.
            var otherUserJson = App.Encryption.GetMD5Hash(JsonConvert.SerializeObject(other, Newtonsoft.Json.Formatting.Indented), false);
            var myJson = App.Encryption.GetMD5Hash(JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented), false);
            // Any difference in any serialized value changes the hash, so it makes the users
            // unequal.
            return myJson.Equals(otherUserJson);
        }

        /// <summary>
        /// Normalizes NeoUrl for NeoApiUrl by dropping "?t" text and one trailing slash; null
        /// becomes an empty string.
        /// </summary>
        private string CleanNeoUrl(string url)
        {
            if (url == null)
                return string.Empty;

            // Removes every occurrence of "?t" anywhere in the string, not only at the end; e.g.
            // "host/app/?t" becomes "host/app/".
            url = url.Replace("?t", "");
            // Only one trailing slash is removed: "host/app/" gives "host/app", but "host/app//"
            // gives "host/app/".
            if (url.EndsWith("/"))
                url = url.Substring(0, url.Length - 1 - 0);

            return url;
        }
    }
}
