/*
 * Bindable trip record stored through SQLite, with Id as its primary key and change notifications
 * raised through OnPropertyChanged inherited from Model. Each setter returns early on an equal
 * value, so only real changes notify. NameFormatted, DateFormatted, PriceNonDecimal, PriceDecimal
 * and ServicesTypes are computed on every read and marked Ignore, so SQLite does not store them.
 * Each setter that feeds one of them also raises that derived name, so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Resources;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Models
{
    public class TripModel : Model
    {
        /// <summary>
        /// Matches a slash-separated date made of one or two digits, one or two digits and four
        /// digits, in either day/month or month/day order. NameFormatted uses it to cut the date
        /// off the trip name.
        /// </summary>
        private Regex reg = new Regex(@"(\d{1,2})[/](\d{1,2})[/](\d{4})");

        private int _id;

        [SQLite.PrimaryKey]
        public int Id
        {
            get => _id;
            set
            {
                if (_id == value)
                    return;

                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                // Ordinal comparison, so a rename that changes only letter case still notifies.
                // NameFormatted is raised as well because it is derived from Name.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;
                OnPropertyChanged(nameof(NameFormatted));
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Regex.Split puts the text before the first date match first and the captured groups
        /// after it, and FirstOrDefault keeps only that first part. A name such as "Team visit"
        /// followed by a space and a date gives "Team visit " with the trailing space kept. A name
        /// with no date comes back whole, and a name that starts with a date gives an empty string.
        /// </summary>
        [SQLite.Ignore]
        public string NameFormatted => reg.Split(Name)?.FirstOrDefault() ?? Name;

        /// <summary>
        /// Builds a compact range label with the current culture's month names, comparing only
        /// year, month and day, so times of day do not matter. The year is left out only when both
        /// dates fall on the same day in the current year.
        /// </summary>
        [SQLite.Ignore]
        public string DateFormatted
        {
            get
            {
                var startDate = StartDate;
                var endDate = EndDate;

                if (startDate.Year == endDate.Year)
                {
                    // Same month with different days: days 5 and 9 of March give "5 - 9 March, "
                    // followed by the year.
                    if (startDate.Month == endDate.Month)
                    {
                        // Single-day trip: day 5 of March shows "5 March", with ", " and the year
                        // added when it is not the current year.
                        if (startDate.Day == endDate.Day)
                        {
                            if(startDate.Year == DateTime.Today.Year)
                                return $"{startDate.Day} {startDate.ToString("MMMM", CultureInfo.CurrentCulture)}";
                            else return $"{startDate.Day} {startDate.ToString("MMMM", CultureInfo.CurrentCulture)}, {startDate.Year}";
                        }
                        else
                            return $"{startDate.Day} - {endDate.Day} {startDate.ToString("MMMM", CultureInfo.CurrentCulture)}, {startDate.Year}";
                    }
                    else
                    {
                        // Same year but different months uses short month names, e.g. "Mar 28 -
                        // Apr 2, " followed by the shared year under en-US.
                        return
                            $"{startDate.ToString("MMM", CultureInfo.CurrentCulture)} {startDate.Day} - {endDate.ToString("MMM", CultureInfo.CurrentCulture)} {endDate.Day}, {startDate.Year}";
                    }

                }

                // Different years: each end carries its own year, e.g. "Dec 30, " plus the start
                // year, then " - Jan 2, " plus the end year.
                return
                    $"{startDate.ToString("MMM", CultureInfo.CurrentCulture)} {startDate.Day}, {startDate.Year} - {endDate.ToString("MMM", CultureInfo.CurrentCulture)} {endDate.Day}, {endDate.Year}";
            }
        }

        /// <summary>
        /// Whole-number part of the amount under the current culture; it is truncated, so 12.5
        /// shows as 12 and PriceDecimal adds the cents. Throws if Price is null.
        /// </summary>
        [SQLite.Ignore]
        public string PriceNonDecimal => $"{Math.Truncate(Price.Amount):f0}";

        private string imageName;

        public string ImageName
        {
            get => imageName;
            set
            {
                if (string.Equals(imageName, value, StringComparison.Ordinal))
                    return;

                imageName = value;
                OnPropertyChanged(nameof(ImageName));
            }
        }

        /// <summary>
        /// Builds its text from the currency-formatted amount, from the culture's decimal separator
        /// on: ".50" in English, ",50 €" in German. A currency symbol placed before the amount is
        /// not shown.
        /// </summary>
        [SQLite.Ignore]
        public string PriceDecimal
        {
            get
            {
                // C2 always writes two decimals after the culture's currency decimal separator, so
                // the search finds it and the cut starts there. For 1234.5 under en-US this gives
                // "$1,234.50" and then ".50"; the group comma is skipped because only the decimal
                // separator is searched for.
                var priceString = $"{Price.Amount:C2}";
                return priceString.Substring(priceString.IndexOf(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator, StringComparison.Ordinal));
            }
        }

        private string _pnrNumber;

        public string PnrNumber
        {
            get => _pnrNumber;
            set
            {
                if (string.Equals(_pnrNumber, value, StringComparison.Ordinal))
                    return;

                _pnrNumber = value;
                OnPropertyChanged(nameof(PnrNumber));
            }
        }

        private bool _isNeo;

        public bool IsNeo
        {
            get => _isNeo;
            set
            {
                if (_isNeo == value)
                    return;

                _isNeo = value;
                OnPropertyChanged(nameof(IsNeo));
            }
        }

        private Price _price;

        public Price Price
        {
            get => _price;
            set
            {
                // Price does not override Equals, so this is a reference check. Changing Amount on
                // the same Price object raises nothing, and only assigning another Price refreshes
                // PriceNonDecimal and PriceDecimal.
                if (Equals(_price, value))
                    return;

                _price = value;
                OnPropertyChanged(nameof(PriceNonDecimal));
                OnPropertyChanged(nameof(PriceDecimal));
                OnPropertyChanged(nameof(Price));
            }
        }

        private DateTime _startDate;

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                if (DateTime.Equals(_startDate, value))
                    return;
                _startDate = value;
                // DateFormatted reads both dates, so StartDate and EndDate each raise it.
                OnPropertyChanged(nameof(DateFormatted));
                OnPropertyChanged(nameof(StartDate));
            }
        }

        private DateTime _endDate;

        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                if (DateTime.Equals(_endDate, value))
                    return;

                _endDate = value;
                OnPropertyChanged(nameof(DateFormatted));
                OnPropertyChanged(nameof(EndDate));
            }
        }

        private bool _isCompliant;

        public bool IsCompliant
        {
            get => _isCompliant;
            set
            {
                if (_isCompliant == value)
                    return;

                _isCompliant = value;
                OnPropertyChanged(nameof(IsCompliant));
            }
        }

        private string _status;

        public string Status
        {
            get => _status;
            set
            {
                if (string.Equals(_status, value, StringComparison.Ordinal))
                    return;

                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        private List<Service> _services;

        public List<Service> Services
        {
            get => _services;
            set
            {
                // Reference check as for Price: adding or removing services on the current list
                // raises nothing, though ServicesTypes is rebuilt whenever it is read.
                if (Equals(_services, value))
                    return;

                _services = value;
                OnPropertyChanged(nameof(ServicesTypes));
                OnPropertyChanged(nameof(Services));
            }
        }

        [SQLite.Ignore]
        public List<ServiceTypeImageModel> ServicesTypes
        {
            get
            {
                var uniqueserivecImages = new List<ServiceTypeImageModel>();
                // A null Services gives an empty result. GroupBy keeps groups in order of first
                // appearance, so the icons follow the order in which the types first occur, one
                // icon per type.
                foreach (var item in Services?.GroupBy(c => c.TypeEnum).ToList() ?? new List<IGrouping<ServiceType, Service>>())
                {
                    if (uniqueserivecImages.Where(s => s.ServiceName == item.Key.ToString()).Count() > 0)
                        continue;

                    // Only the listed types produce an entry; Unknown and any other type are
                    // dropped.
                    switch (item.Key)
                    {
                        case ServiceType.Air:
                        case ServiceType.Taxi:
                        case ServiceType.Hotel:
                        case ServiceType.Rail:
                        case ServiceType.Car:
                        case ServiceType.CarRental:
                        case ServiceType.Transport:
                        case ServiceType.TaxiHiddenByPolicy:
                        case ServiceType.WalkHiddenByPolicy:
                        case ServiceType.PersonalTransit:
                            // The file is the lowercased enum name under Tripsegment/, e.g.
                            // CarRental gives Tripsegment/carrental.png. A new image source is
                            // made on each read.
                            var serviceImg = PlatformImageSource
                                .FromPlatformFile($"Tripsegment/{item.Key.ToString().ToLower()}.png").Value;
                            uniqueserivecImages.Add(new ServiceTypeImageModel()
                            {
                                ServiceName = item.Key.ToString(),
                                ServiceImage = serviceImg
                            });
                            break;
                        default:
                            break;
                    }

                }

                return uniqueserivecImages;
            }
        }

        public void Init(object args)
        {
        }
    }
}
