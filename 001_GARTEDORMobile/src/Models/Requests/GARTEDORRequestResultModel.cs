/*
 * Describes a request outcome: a status, a message defaulting to empty, a toast type defaulting to
 * Info, and dynamic data.
 */
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;

namespace GARTEDOR.Mobile.Models.Requests
{
    public class GARTEDORRequestResultModel
    {
        public GARTEDORRestStatus RequestStatus {get;set;}
        public string Message { get; set; } = string.Empty;
        public ToastTypes ResultType { get; set; } = ToastTypes.Info;
        public dynamic Data {get;set;}
    }
}
