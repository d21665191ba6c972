using System;
using System.Linq;
using System.Reflection;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.ViewModels;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// Maps view model types to page types by name; how pages, view models and models are created
    /// is left to the subclass.
    /// </summary>
    public abstract class PageLocator : IPageLocator
    {
        const string ViewModelSuffix = "ViewModel";
        const string PopupSuffix = "Popup";

        public abstract Page CreatePage(Type pageType);

        public abstract T CreateViewModel<T>();

        public abstract IViewModel CreateViewModel(Type viewModelType);

        public abstract IModel CreateModel(Type modelType);

        protected Type ResolvePageType(Type viewModelType)
        {
            // "HomeViewModel" gives "HomeView", "InvalidPinPopupViewModel" gives "InvalidPinPopup".
            var name = viewModelType.Name.Substring(0, viewModelType.Name.Length - ViewModelSuffix.Length);
            var pageName = name.EndsWith(PopupSuffix, StringComparison.Ordinal) ? name : name + "View";
            return typeof(PageLocator).GetTypeInfo().Assembly.DefinedTypes
                .FirstOrDefault(t => t.Name == pageName && typeof(Page).GetTypeInfo().IsAssignableFrom(t))?.AsType();
        }

        public Page ResolvePage(IViewModel viewModel)
        {
            var page = CreatePage(ResolvePageType(viewModel.GetType()));
            page.BindingContext = viewModel;
            return page;
        }
    }
}
