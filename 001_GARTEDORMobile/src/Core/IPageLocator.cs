using System;
using GARTEDOR.Mobile.ViewModels;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// Creates view models and the pages that show them: XViewModel is shown by the page type XView,
    /// XPopupViewModel by XPopup.
    /// </summary>
    public interface IPageLocator
    {
        T CreateViewModel<T>();

        IViewModel CreateViewModel(Type viewModelType);

        /// <summary>
        /// Creates the page of the view model and binds the view model as its BindingContext.
        /// </summary>
        Page ResolvePage(IViewModel viewModel);
    }
}
