/*
 * Refit GET /maintenance that returns the raw body as a string, sent with the interface's origin
 * and no-cache headers.
 */
using GARTEDOR.Mobile.Models;
using Refit;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{

    [Headers("GARTEDOR-Origin: mobile", "Cache-Control: no-cache")]
    public interface IKDSMaintenanceApi: IKDSApi
    {
        [Get("/maintenance")]
        Task<string> GetMaintenanceJSON();
    }
}
