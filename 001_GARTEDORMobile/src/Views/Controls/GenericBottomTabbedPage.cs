using System;
using System.Collections;
using System.Collections.Specialized;
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.ViewModels;
using Xamarin.Forms;
using AndroidSpecific = Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// Tabs at the bottom, one per MenuItemViewModel of TabCollection: each tab is a navigation
    /// stack rooted at the page of the item's ViewModelType. Appearing and disappearing reach the
    /// IViewModel bound to this page.
    /// </summary>
    public class GenericBottomTabbedPage : TabbedPage
    {
        public static readonly BindableProperty TabCollectionProperty = BindableProperty.Create(nameof(TabCollection), typeof(IEnumerable), typeof(GenericBottomTabbedPage), null,
            propertyChanged: (bindable, oldValue, newValue) => ((GenericBottomTabbedPage)bindable).FollowTabCollection(oldValue as INotifyCollectionChanged, newValue as INotifyCollectionChanged));

        public IEnumerable TabCollection
        {
            get => (IEnumerable)GetValue(TabCollectionProperty);
            set => SetValue(TabCollectionProperty, value);
        }

        public Color SelectedTintColor
        {
            get => SelectedTabColor;
            set => SelectedTabColor = value;
        }

        public Color UnselectedTintColor
        {
            get => UnselectedTabColor;
            set => UnselectedTabColor = value;
        }

        /// <summary>
        /// Raised by the platform's tab bar when the selected tab is tapped again.
        /// </summary>
        public event Action<Page> OnTabReselected;

        public GenericBottomTabbedPage()
        {
            AndroidSpecific.TabbedPage.SetToolbarPlacement(this, AndroidSpecific.ToolbarPlacement.Bottom);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as IViewModel)?.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as IViewModel)?.OnDisappearing();
        }

        void FollowTabCollection(INotifyCollectionChanged oldCollection, INotifyCollectionChanged newCollection)
        {
            if (oldCollection != null)
                oldCollection.CollectionChanged -= TabCollection_CollectionChanged;
            if (newCollection != null)
                newCollection.CollectionChanged += TabCollection_CollectionChanged;
            BuildTabs();
        }

        void TabCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => BuildTabs();

        /// <summary>
        /// Rebuilds every tab with a new view model, initialised with the item's TabName and
        /// ViewModelParameters.
        /// </summary>
        void BuildTabs()
        {
            Children.Clear();
            if (TabCollection == null)
                return;

            var locator = App.Container.Resolve<IPageLocator>();
            foreach (MenuItemViewModel item in TabCollection)
            {
                var viewModel = locator.CreateViewModel(item.ViewModelType);
                viewModel.TabName = item.TabName;
                viewModel.Init(item.ViewModelParameters);
                var page = locator.ResolvePage(viewModel);
                NavigationPage.SetHasNavigationBar(page, false);
                Children.Add(new NavigationPage(page) { Title = item.Text, IconImageSource = item.Image });
            }
        }
    }
}
