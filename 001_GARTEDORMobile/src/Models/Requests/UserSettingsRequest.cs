/*
 * Carries only a user id, set by the constructor or left null by the parameterless one.
 */
using GARTEDOR.Mobile.Core;

namespace GARTEDOR.Mobile.Models.Requests
{
    public class UserSettingsRequest
    {
        public string UserId;

        public UserSettingsRequest(string userId)
        {
            UserId = userId;
        }

        public UserSettingsRequest()
        {

        }
    }
}
