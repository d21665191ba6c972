using System.Collections.Generic;

namespace GARTEDOR.Mobile.Models
{
    /// <summary>
    /// The notifications in the answer of GET /Users/{id}/homeSettings.
    /// </summary>
    public class BackOfficeNotificationsModel
    {
        public IEnumerable<BackOfficeNotification> BackOfficeNotifications { get; set; }
    }

    /// <summary>
    /// A notice from the back office, such as a scheduled maintenance.
    /// </summary>
    public class BackOfficeNotification
    {
        public string Id { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Body of POST /hiddenNotifications: the notices the user asked not to see again.
    /// </summary>
    public class HiddenNotifications
    {
        public string[] Ids { get; set; }
    }
}
