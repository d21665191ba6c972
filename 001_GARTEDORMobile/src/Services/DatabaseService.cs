/*
 * SQLite storage contracts: the factory returns a SQLiteConnectionWithLock for a database name,
 * which is the type the repository's settable DB property holds, and the repository lists error
 * metrics, statistic metrics and trips with insert and delete calls.
 */
using SQLite;
using GARTEDOR.Mobile.Models;
using System.Collections.Generic;
using System;

namespace GARTEDOR.Mobile.Services
{
    public interface IDBConnectionFactory
    {
        SQLiteConnectionWithLock GetConnection(string dbName);
    }

    public interface IDataRepository
    {      
        SQLiteConnectionWithLock DB { get; set; }
        // Error Metrics
        List<ErrorMetricModel.ErrorsDetails> ErrorMetricData { get; }

        // Statistic Metrics
        List<StatisticMetricModel.MetricCount> StatisticMetricData { get; }

        List<TripModel> MyTrips { get; }

        void InsertOrUpdateError(string tag, Exception ex);
        /// <summary>
        /// Takes the same ErrorsDetails type that ErrorMetricData lists, so entries read from that
        /// list can be passed back for deletion.
        /// </summary>
        void DeleteErrors(IList<ErrorMetricModel.ErrorsDetails> errors);
        void DeleteStatisticMetrics(IList<StatisticMetricModel.MetricCount> statsData);

        void InsertOrUpdateStatisticMetric(string tag, double elapsedSeconds);

        void InsertOrUpdateMyTrips(List<TripModel> items);
        void DeleteMyTrips();
        int DeleteTripFromMyTrip(TripModel trip);

        void Start();
        void Reset();

        void UpgradeTo2012();
    }
}
