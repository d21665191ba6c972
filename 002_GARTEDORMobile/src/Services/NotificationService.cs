/*
 * Receives Firebase push messages and turns recognised event types into a localised title and
 * body. OnMessageReceived reads the optional count and report id, then picks texts by eventType
 * and, for credit card imports, by import target. It posts the result through NotificationPusher
 * and raises the app icon badge. Messages with no eventType or an unknown one are dropped before
 * anything is shown.
 */
using Android.App;
using Firebase.Messaging;
using Plugin.Badge;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// The service is not exported, so other apps cannot start it, and the filters route Firebase
    /// messaging and token events here.
    /// </summary>
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" }), IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class NotificationService : FirebaseMessagingService
    {
        private readonly string eventTypeKey = "eventType";
        private readonly string ccImportTransctionCountKey = "ccImportTransactionCount";
        private readonly string ccImportTransctionReportKey = "ccImportTransactionReport";
        private readonly string ccImportTargetKey = "ccImportTarget";
        // These fields keep their values between calls, so a message lacking the count or report
        // key reuses the value from an earlier message on the same instance.
        private string customTitle;
        private string customBody;
        private int transactionCount;
        private string reportId;

        // The field is static, so the count is shared by every service instance for the life of
        // the process, and nothing here lowers it.
        public static int badgeNumber;

        public override void OnMessageReceived(RemoteMessage message)
        {
            if (!message.Data.ContainsKey(eventTypeKey))
            {
                return;
            }

            // all notifications have the transaction count
            if (message.Data.ContainsKey(ccImportTransctionCountKey))
            {
                // int.Parse throws a FormatException if the value is not an integer.
                transactionCount = int.Parse(message.Data[ccImportTransctionCountKey]);
            }

            // only report import notifications has report
            if (message.Data.ContainsKey(ccImportTransctionReportKey))
            {
                reportId = message.Data[ccImportTransctionReportKey];
            }

            // choose notification type based on eventType
            switch (message.Data[eventTypeKey])
            {
                case "ExpenseReportSubmission":
                    this.customBody = GARTEDOR.Mobile.Resources.Resource.Notification_Expense_Report_Body;
                    this.customTitle = GARTEDOR.Mobile.Resources.Resource.Notification_Approval_Request_Title;
                    break;
                case "TripSubmission":
                    this.customBody = GARTEDOR.Mobile.Resources.Resource.Notification_Travel_Trip_Body;
                    this.customTitle = GARTEDOR.Mobile.Resources.Resource.Notification_Approval_Request_Title;
                    break;
                case "CreditCardImport":

                    // Example: a count of 3 gives the plural boxes text with 3 filled in, while a
                    // count of 1 or less gives the singular text.
                    if (message.Data[ccImportTargetKey] == "boxes")
                    {
                        // transactions were imported into box(es)
                        this.customBody = transactionCount > 1 ? string.Format(GARTEDOR.Mobile.Resources.Resource.Notification_CC_Import_Boxes_Plural_Body, transactionCount) : GARTEDOR.Mobile.Resources.Resource.Notification_CC_Import_Boxes_Singular_Body;
                        this.customTitle = GARTEDOR.Mobile.Resources.Resource.Notification_CC_Import_Title;
                    }
                    else if (message.Data[ccImportTargetKey] == "mixed")
                    {
                        // transactions were imported into box(es) and report(s)
                        this.customBody = string.Format(GARTEDOR.Mobile.Resources.Resource.Notification_CC_Import_Mixed_Body, transactionCount);
                        this.customTitle = GARTEDOR.Mobile.Resources.Resource.Notification_CC_Import_Title;
                    }
                    else if (message.Data[ccImportTargetKey] == "report")
                    {
                        // transactions imported directly into report(s)
                        this.customBody = transactionCount > 1 ? string.Format(GARTEDOR.Mobile.Resources.Resource.Notification_CC_Import_Report_Plural_Body, transactionCount, reportId) : string.Format(GARTEDOR.Mobile.Resources.Resource.Notification_CC_Import_Report_Singular_Body, reportId);
                        this.customTitle = GARTEDOR.Mobile.Resources.Resource.Notification_CC_Import_Title;
                    }
                    break;
                default:
                    return;
            }

            // A new pusher is made per message, and its constructor registers the notification
            // channel only once per process through a static flag.
            var pusher = new NotificationPusher(this.ApplicationContext);
            // After posting, the badge is set to the pre-incremented static count, so the first
            // message shows 1.
            pusher.PushNotification(this.customTitle, this.customBody);

            // Increase app badge number
            CrossBadge.Current.SetBadge(++badgeNumber);
        }

        // The new token is only logged here; it is neither stored nor sent.
        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            System.Console.WriteLine("****  New Firebase token received");
        }
    }
}
