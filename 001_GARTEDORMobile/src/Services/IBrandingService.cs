/*
 * LoadBranding runs synchronously, while UpdateBranding returns a Task for callers to await.
 */
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{
    public interface IBrandingService
    {
        void LoadBranding();
        Task UpdateBranding();
    }
}
