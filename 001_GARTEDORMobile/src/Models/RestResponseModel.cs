using GARTEDOR.Mobile.Core;

namespace GARTEDOR.Mobile.Models
{
    /// <summary>
    /// Outcome of a back-end call: its status, the data of a success, the message of a failure.
    /// A response built with no argument has the default status, Ok, and no data.
    /// </summary>
    public class RestResponseModel<T>
    {
        public RestResponseModel()
        {
        }

        public RestResponseModel(T data) : this(GARTEDORRestStatus.Ok)
        {
            Data = data;
        }

        public RestResponseModel(GARTEDORRestStatus status, string message = null)
        {
            Status = status;
            Message = message;
        }

        public T Data { get; set; }
        public GARTEDORRestStatus Status { get; set; }
        public string Message { get; set; }
    }
}
