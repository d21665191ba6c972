using GARTEDOR.Mobile.ViewModels;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views
{
    /// <summary>
    /// Constrains views to view models implementing IViewModel.
    /// </summary>
    public interface IView<T> where T : IViewModel
    {
        /// <summary>
        /// Binds a ViewModel to a view.
        /// </summary>
        T ViewModel { get; set; }
    }
}
