using System;
using System.Threading;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{
    public partial class RestClientProdService
    {
        /// <summary>
        /// True when the server answers GET /Ping; false when cancelled, offline or the call fails.
        /// </summary>
        public async Task<bool> Ping(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested || !IsConnected)
            {
                return false;
            }

            try
            {
                App.Logger.Debug("RestClientProdService.Ping", ApiCallDebugMessage);
                await PingApi.Ping();
                return true;
            }
            catch (Exception ex)
            {
                App.Logger.Error("RestClientProdService.Ping", ex.Message);
                return false;
            }
        }
    }
}
