namespace GARTEDOR.Mobile.Models.Args
{
    /// <summary>
    /// Base class used to instantiate a ViewModel.
    /// </summary>
    public class BaseViewModelArg
    {
        /// <summary>
        /// If true then the ViewModel will be instantiated with the
        /// Register(...) method of the MessagingCenter, otherwise
        /// Subscribe(...) will be used.
        /// </summary>
        public bool IsMultipleInstance { get; set; }
    }
}
