/*
 * One async call, HandleNotificationToken, which takes no arguments and yields no value.
 */
using System.Threading.Tasks;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Services;

namespace GARTEDOR.Mobile.Services
{
    public interface INotificationsTokenHandler
    {
        Task HandleNotificationToken();
    }
}
