using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Here we'll have all methods regarding Firebase Push Notifications(FCM)
    /// </summary>
    public interface IFirebaseService
    {
        /// <summary>
        /// Returns the new token as a string once the reset completes.
        /// </summary>
        Task<string> ResetToken();
    }
}
