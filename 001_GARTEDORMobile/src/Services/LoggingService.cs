/*
 * Logging and statistics contracts whose members each take a tag string: ILogger writes debug and
 * error entries with format args, and IStatisticsService records appearing and disappearing
 * asynchronously and records exceptions, with RecordException's send flag defaulting to true.
 */
using System;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.Models;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{
    public interface ILogger
    {
        void Debug(string tag, string message = "", params object[] args);
        void Error(string tag, Exception ex);
        void Error(string tag, string message, params object[] args);
    }

    public interface IStatisticsService
    {
        Task RecordAppearing(string tag);
        Task RecordDisappearing(string tag);
        void RecordException(string tag, Exception ex, bool send = true);
        void Start();
        void Suspend();
        void Reset();
    }
}
