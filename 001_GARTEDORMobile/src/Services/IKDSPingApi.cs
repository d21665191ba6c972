/*
 * Refit GET /Ping with no-cache that returns the body as a string; IRestClientService.Ping returns
 * a bool instead.
 */
using Refit;
using System.Net.Http;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{
    [Headers("GARTEDOR-Origin: mobile", "Cache-Control: no-cache")]
    public interface IKDSPingApi : IKDSApi
    {
        [Get("/Ping")]
        Task<string> Ping();
    }
}
