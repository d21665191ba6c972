/*
 * Statistics report: it inherits the app, platform and device fields of BaseMetricModel and
 * carries a list of named aggregates, each with a count, sum, minimum and maximum. Every setter
 * skips equal values and otherwise stores the value and raises OnPropertyChanged.
 */
using System;
using System.Collections.Generic;

namespace GARTEDOR.Mobile.Models
{
    public class StatisticMetricModel : BaseMetricModel
    {
        private List<MetricCount> _metrics;

        public List<MetricCount> Metrics
        {
            get { return _metrics; }
            set
            {
                // Compared by reference through object.Equals, so changing the current list in
                // place raises no notification; only assigning a different list does.
                if (object.Equals(_metrics, value))
                    return;

                _metrics = value;
                OnPropertyChanged(nameof(Metrics));
            }
        }

        /// <summary>
        /// One named aggregate; the setters only store values, so accumulating Count, Sum, Min and
        /// Max is left to callers.
        /// </summary>
        public class MetricCount : Model
        {
            private string _name;

            private double _count;

            private double _sum;

            private double _min;

            private double _max;


            /// <summary>
            /// Name is the SQLite primary key, so each metric name identifies one row.
            /// </summary>
            [SQLite.PrimaryKey]
            public string Name
            {
                get { return _name; }
                set
                {
                    if (string.Equals(_name, value, StringComparison.Ordinal))
                        return;

                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }

            public double Count
            {
                get { return _count; }
                set
                {
                    // Exact double equality is used. Because NaN never equals the stored NaN,
                    // assigning NaN raises a notification every time; the same applies to Sum, Min
                    // and Max.
                    if (_count == value)
                        return;

                    _count = value;
                    OnPropertyChanged(nameof(Count));
                }
            }

            public double Sum
            {
                get { return _sum; }
                set
                {
                    if (_sum == value)
                        return;

                    _sum = value;
                    OnPropertyChanged(nameof(Sum));
                }
            }

            public double Min
            {
                get { return _min; }
                set
                {
                    if (_min == value)
                        return;

                    _min = value;
                    OnPropertyChanged(nameof(Min));
                }
            }

            public double Max
            {
                get { return _max; }
                set
                {
                    if (_max == value)
                        return;

                    _max = value;
                    OnPropertyChanged(nameof(Max));
                }
            }
        }
    }
}
