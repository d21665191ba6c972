/*
 * Two async members: IsLatest yields a bool, and OpenStore returns a plain Task.
 */
using GARTEDOR.Mobile.Models;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace GARTEDOR.Mobile.Services
{
    public interface IAppVersionService
    {
        Task<bool> IsLatest();
        Task OpenStore();
    }
}
