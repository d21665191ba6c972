/*
 * Start and Stop are both synchronous, take no arguments and return nothing.
 */
using Polly;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using System.Net.Http;

namespace GARTEDOR.Mobile.Services
{
    public interface IDataSyncService
    {
        void Start();
        void Stop();
    }
}
