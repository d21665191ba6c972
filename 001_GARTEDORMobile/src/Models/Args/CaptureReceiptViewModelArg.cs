namespace GARTEDOR.Mobile.Models.Args
{
    /// <summary>
    /// Carries the instance mode into the receipt capture ViewModel.
    /// </summary>
    public class CaptureReceiptViewModelArg : BaseViewModelArg
    {
        /// <summary>
        /// If true then the ViewModel will be instantiated with the
        /// Register(...) method of the MessagingCenter, otherwise
        /// Subscribe(...) will be used.
        /// </summary>
        public CaptureReceiptViewModelArg(bool isMultipleInstance)
        {
            // Sets the inherited flag that selects Register or Subscribe.
            IsMultipleInstance = isMultipleInstance;
        }
    }
}
