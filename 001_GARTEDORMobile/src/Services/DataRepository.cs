using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GARTEDOR.Mobile.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// The app's SQLite database: the error and usage metrics waiting to be sent, and the trips
    /// last fetched, shown when offline.
    /// </summary>
    public class DataRepository : IDataRepository
    {
        private const string DatabaseName = "GARTEDOR.db3";

        private static readonly JsonSerializerSettings StoredMembersOnly = new JsonSerializerSettings { ContractResolver = new StoredMembersResolver() };

        private readonly IDBConnectionFactory connectionFactory;

        public DataRepository(IDBConnectionFactory dbConnectionFactory)
        {
            connectionFactory = dbConnectionFactory;
            Start();
        }

        public SQLiteConnectionWithLock DB { get; set; }

        public List<ErrorMetricModel.ErrorsDetails> ErrorMetricData => DB.Table<ErrorMetricModel.ErrorsDetails>().ToList();

        public List<StatisticMetricModel.MetricCount> StatisticMetricData => DB.Table<StatisticMetricModel.MetricCount>().ToList();

        public List<TripModel> MyTrips => DB.Table<MyTrip>().ToList().Select(trip => JsonConvert.DeserializeObject<TripModel>(trip.Json)).ToList();

        /// <summary>
        /// A repeated error (same tag and message) counts up on the row of its first occurrence.
        /// </summary>
        public void InsertOrUpdateError(string tag, Exception ex)
        {
            using (DB.Lock())
            {
                var error = DB.Table<ErrorMetricModel.ErrorsDetails>().FirstOrDefault(e => e.Err == tag && e.ErrMsg == ex.Message)
                    ?? new ErrorMetricModel.ErrorsDetails { ErrDate = DateTime.Now, Err = tag, ErrMsg = ex.Message, ErrStack = ex.StackTrace };
                error.Count++;
                DB.InsertOrReplace(error);
            }
        }

        public void DeleteErrors(IList<ErrorMetricModel.ErrorsDetails> errors) => DeleteAll(errors);

        public void DeleteStatisticMetrics(IList<StatisticMetricModel.MetricCount> statsData) => DeleteAll(statsData);

        /// <summary>
        /// Adds one timing to the count, sum, minimum and maximum of the tag.
        /// </summary>
        public void InsertOrUpdateStatisticMetric(string tag, double elapsedSeconds)
        {
            using (DB.Lock())
            {
                var metric = DB.Find<StatisticMetricModel.MetricCount>(tag)
                    ?? new StatisticMetricModel.MetricCount { Name = tag, Min = elapsedSeconds, Max = elapsedSeconds };
                metric.Count++;
                metric.Sum += elapsedSeconds;
                metric.Min = Math.Min(metric.Min, elapsedSeconds);
                metric.Max = Math.Max(metric.Max, elapsedSeconds);
                DB.InsertOrReplace(metric);
            }
        }

        public void InsertOrUpdateMyTrips(List<TripModel> items)
        {
            using (DB.Lock())
            {
                DB.RunInTransaction(() => items.ForEach(trip => DB.InsertOrReplace(new MyTrip { Id = trip.Id, Json = JsonConvert.SerializeObject(trip, StoredMembersOnly) })));
            }
        }

        public void DeleteMyTrips() => DB.DeleteAll<MyTrip>();

        public int DeleteTripFromMyTrip(TripModel trip) => DB.Delete<MyTrip>(trip.Id);

        public void Start()
        {
            DB = connectionFactory.GetConnection(DatabaseName);
            DB.CreateTables<ErrorMetricModel.ErrorsDetails, StatisticMetricModel.MetricCount, MyTrip>();
        }

        public void Reset()
        {
            DB.DeleteAll<ErrorMetricModel.ErrorsDetails>();
            DB.DeleteAll<StatisticMetricModel.MetricCount>();
            DB.DeleteAll<MyTrip>();
        }

        /// <summary>
        /// What builds before 20.1.2 stored is not read back: it is cleared.
        /// </summary>
        public void UpgradeTo2012() => Reset();

        /// <summary>
        /// The connection is shared by the app's threads: one transaction at a time.
        /// </summary>
        private void DeleteAll<T>(IEnumerable<T> items)
        {
            using (DB.Lock())
            {
                DB.RunInTransaction(() =>
                {
                    foreach (var item in items)
                    {
                        DB.Delete(item);
                    }
                });
            }
        }

        /// <summary>
        /// Row of a stored trip. A trip is kept as its JSON, since its price and services are
        /// objects that a column cannot hold.
        /// </summary>
        [Table("MyTrips")]
        private class MyTrip
        {
            [PrimaryKey]
            public int Id { get; set; }
            public string Json { get; set; }
        }

        /// <summary>
        /// Leaves out the members computed for display, marked [Ignore] like the columns.
        /// </summary>
        private class StoredMembersResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Ignored |= member.IsDefined(typeof(IgnoreAttribute));
                return property;
            }
        }
    }
}
