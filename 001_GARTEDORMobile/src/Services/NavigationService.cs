using System;
using System.Linq;
using System.Threading.Tasks;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.ViewModels;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Shows the page of a view model (IPageLocator) over Application.Current.MainPage: pushed on the
    /// navigation stack on screen (the main page's, or the current tab's), or as a modal page;
    /// while a modal page is up, navigating pushes modally too. Popups are modal pages over the
    /// current page. Going back removes the top modal page first. The platform tells the pages
    /// shown and hidden that they appear and disappear.
    /// </summary>
    public class NavigationService : INavigationService
    {
        readonly IPageLocator pageLocator;

        public NavigationService(IPageLocator pageLocator)
        {
            this.pageLocator = pageLocator;
        }

        public event EventHandler Navigated;

        public event EventHandler NavigatedBack;

        static INavigation AppNavigation => Application.Current.MainPage.Navigation;

        static bool HasModal => AppNavigation.ModalStack.Count > 0;

        static NavigationPage CurrentNavigationPage =>
            (Application.Current.MainPage as TabbedPage)?.CurrentPage as NavigationPage ?? Application.Current.MainPage as NavigationPage;

        static Page TopPage => AppNavigation.ModalStack.LastOrDefault() ?? CurrentNavigationPage?.CurrentPage ?? Application.Current.MainPage;

        public bool CanGoBack => HasModal || CurrentNavigationPage?.Navigation.NavigationStack.Count > 1;

        /// <summary>
        /// The view model type of the page on top.
        /// </summary>
        public Type CurrentPage => TopPage.BindingContext?.GetType();

        public Task NavigateAsync(Type viewModelType, object viewModel = null, object args = null, bool isAnimated = false) =>
            Push(CreatePage(viewModelType, viewModel, args), isAnimated, HasModal);

        public Task NavigateAsync(object viewModel, object args = null, bool isAnimated = false) =>
            NavigateAsync(viewModel.GetType(), viewModel, args, isAnimated);

        public async Task NavigateToAndKillCurrentAsync(Type viewModelType, bool isAnimated = true, object args = null)
        {
            if (HasModal)
            {
                await PopModalAsync(false);
                await PushModalAsync(viewModelType, null, args, isAnimated, true);
                return;
            }

            var current = TopPage;
            await NavigateAsync(viewModelType, null, args, isAnimated);
            CurrentNavigationPage.Navigation.RemovePage(current);
        }

        public Task GoBackAsync(bool isAnimated = false)
        {
            // Like the platform's back: nothing happens on the root page.
            if (!CanGoBack)
                return Task.CompletedTask;
            return HasModal ? PopModalAsync(isAnimated) : Back(() => CurrentNavigationPage.PopAsync(isAnimated));
        }

        /// <summary>
        /// Without allowMultipleInstances, a view model type already shown modally is not shown again.
        /// </summary>
        public Task PushModalAsync(Type viewModelType, object viewModel = null, object args = null, bool isAnimated = false, bool allowMultipleInstances = false)
        {
            if (!allowMultipleInstances && AppNavigation.ModalStack.Any(p => p.BindingContext?.GetType() == viewModelType))
                return Task.CompletedTask;
            return Push(CreatePage(viewModelType, viewModel, args), isAnimated, true);
        }

        public Task PushModalAsync(object viewModel, object args = null, bool isAnimated = false, bool allowMultipleInstances = false) =>
            PushModalAsync(viewModel.GetType(), viewModel, args, isAnimated, allowMultipleInstances);

        public async Task ShowPopupAsync(PopupViewModel popupVM, bool isAnimated = false, object args = null)
        {
            await AppNavigation.PushModalAsync(CreatePage(null, popupVM, args), isAnimated);
            Navigated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Closes the popup when it is the page on top.
        /// </summary>
        public async Task ClosePopupAsync(PopupViewModel popupVM, bool isAnimated = false)
        {
            if (AppNavigation.ModalStack.LastOrDefault()?.BindingContext != popupVM)
                return;
            await AppNavigation.PopModalAsync(isAnimated);
            NavigatedBack?.Invoke(this, EventArgs.Empty);
        }

        public Task PopModalAsync(bool isAnimated = false) => Back(() => AppNavigation.PopModalAsync(isAnimated));

        public Task PopModalToRootAsync() => Back(async () =>
        {
            while (HasModal)
                await AppNavigation.PopModalAsync(false);
        });

        /// <summary>
        /// Replaces the whole screen, modal pages included; a popup on top stays open over the new
        /// page. A tabbed main page is the view model's own page; any other is put in a navigation stack.
        /// </summary>
        public async Task SetMainPage(Type viewModelType, bool isTabbed = false)
        {
            var page = CreatePage(viewModelType, null, null);
            if (Application.Current.MainPage != null)
            {
                while (HasModal && !(AppNavigation.ModalStack.Last().BindingContext is PopupViewModel))
                    await AppNavigation.PopModalAsync(false);
            }

            Application.Current.MainPage = isTabbed ? page : new NavigationPage(page);
            Navigated?.Invoke(this, EventArgs.Empty);
        }

        public Task PopToRootAsync(bool isAnimated = false) => Back(() => CurrentNavigationPage.PopToRootAsync(isAnimated));

        /// <summary>
        /// viewModelTitle is the TabName of the tab's view model; without such a tab,
        /// fallBackAction runs instead.
        /// </summary>
        public Task SwitchTabTo(string viewModelTitle, Action fallBackAction = null)
        {
            var tabs = Application.Current.MainPage as TabbedPage;
            var tab = tabs?.Children.FirstOrDefault(p => ((p as NavigationPage)?.RootPage ?? p).BindingContext is IViewModel viewModel && viewModel.TabName == viewModelTitle);
            if (tab == null)
            {
                fallBackAction?.Invoke();
                return Task.CompletedTask;
            }

            tabs.CurrentPage = tab;
            Navigated?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        Page CreatePage(Type viewModelType, object viewModel, object args)
        {
            var pageViewModel = viewModel as IViewModel ?? pageLocator.CreateViewModel(viewModelType);
            if (args != null)
                pageViewModel.Init(args);
            var page = pageLocator.ResolvePage(pageViewModel);
            NavigationPage.SetHasNavigationBar(page, false);
            return page;
        }

        async Task Push(Page page, bool isAnimated, bool isModal)
        {
            if (isModal)
                await AppNavigation.PushModalAsync(page, isAnimated);
            else
                await CurrentNavigationPage.PushAsync(page, isAnimated);
            Navigated?.Invoke(this, EventArgs.Empty);
        }

        async Task Back(Func<Task> pop)
        {
            await pop();
            NavigatedBack?.Invoke(this, EventArgs.Empty);
        }
    }
}
