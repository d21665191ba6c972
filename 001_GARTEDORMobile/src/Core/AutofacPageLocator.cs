/*
 * Adapts an Autofac lifetime scope to the PageLocator base, turning requests for pages, view
 * models and models into container resolutions of the given type.
 */
using System;
using Autofac;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.ViewModels;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Core
{
    public class AutofacPageLocator : PageLocator
    {
        readonly ILifetimeScope container;

        public AutofacPageLocator(ILifetimeScope container)
        {
            this.container = container;
        }

        public override Page CreatePage(Type pageType)
        {
            // The as cast gives null when the resolved object is not a Page, while an unregistered
            // type makes Resolve throw.
            return container.Resolve(pageType) as Page;
        }

        public override T CreateViewModel<T>()
        {
            return container.Resolve<T>();
        }
        
        public override IViewModel CreateViewModel(Type viewModelType)
        {
            return container.Resolve(viewModelType) as IViewModel;
        }

        public override IModel CreateModel(Type modelType)
        {
            return container.Resolve(modelType) as IModel;
        }
    }
}
