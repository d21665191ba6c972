// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a Forms app. It makes the app current and
// starts it, shows its main page and the modal pages pushed over it (each page shown gets its renderer and Appearing, each page hidden
// Disappearing; each view of a page shown that has a renderer registered gets it, also when added later), hands the back button to the
// page on screen, and tells the app when it goes to sleep (pause) and comes back (resume).
using System.ComponentModel;
using System.Linq;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        readonly System.Collections.Generic.HashSet<Page> watched = new System.Collections.Generic.HashSet<Page>();
        readonly System.Runtime.CompilerServices.ConditionalWeakTable<View, object> rendered = new System.Runtime.CompilerServices.ConditionalWeakTable<View, object>();
        Xamarin.Forms.Application application;
        bool paused;

        // The page on screen: the top modal page, or else the main page.
        Page Shown => application.NavigationProxy.ModalStack.LastOrDefault() ?? application.MainPage;

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            this.application = application ?? throw new System.ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.SetCurrentApplication(application);
            application.PropertyChanging += OnApplicationPropertyChanging;
            application.PropertyChanged += OnApplicationPropertyChanged;
            application.ModalPushing += OnModalPushing;
            application.ModalPushed += OnModalPushed;
            application.ModalPopped += OnModalPopped;
            Show(Shown);
            application.SendStart();
        }

        // The page shown gets its renderer, as does the page a container (navigation or tabbed page) shows, and appears.
        // One page change at a time, as on the device's UI thread.
        void Show(Page page)
        {
            lock (watched)
            {
                for (var shown = page; shown != null; shown = (shown as IPageContainer<Page>)?.CurrentPage)
                {
                    if (Platform.GetRenderer(shown) == null)
                    {
                        var first = shown;
                        first.DescendantAdded += (s, e) => Render(first, e.Element);
                        foreach (var view in Views(first))
                        {
                            Render(first, view);
                        }
                    }
                    Platform.SetRenderer(shown, Platform.CreateRendererWithContext(shown, this));
                    Watch(shown);
                }
                page?.SendAppearing();
            }
        }

        // The views an element holds, not those of a page inside it.
        static System.Collections.Generic.IEnumerable<Element> Views(Element element) =>
            ((IElementController)element).LogicalChildren.ToList().OfType<View>().SelectMany(view => new Element[] { view }.Concat(Views(view)));

        // Each view that the page holds (not one of a page inside it) and that has a renderer registered gets it once, laid out over the
        // screen: nothing draws here. Views are added on any thread (the page hears of each view added, with all it holds), so only taking
        // the view is locked, not the app's code.
        void Render(Page page, Element element)
        {
            var owner = element.Parent;
            while (owner != null && !(owner is Page))
            {
                owner = owner.Parent;
            }
            IVisualElementRenderer renderer = null;
            lock (rendered)
            {
                if (element is View view && owner == page && rendered.TryAdd(view, null))
                {
                    renderer = Xamarin.Forms.Internals.Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(view, this);
                }
            }
            if (renderer != null)
            {
                Platform.SetRenderer((View)element, renderer);
                renderer.SetElement((View)element);
                renderer.View.Layout(0, 0, Resources.DisplayMetrics.WidthPixels, Resources.DisplayMetrics.HeightPixels);
            }
        }

        // Pages pushed on a navigation page, or a tab chosen, take the place of the page shown before.
        void Watch(Page container)
        {
            if (container is NavigationPage navigation && watched.Add(container))
            {
                navigation.Pushed += (s, e) =>
                {
                    var stack = navigation.Navigation.NavigationStack;
                    stack[stack.Count - 2].SendDisappearing();
                    Show(e.Page);
                };
                navigation.Popped += (s, e) =>
                {
                    e.Page.SendDisappearing();
                    Show(navigation.CurrentPage);
                };
                navigation.PoppedToRoot += (s, e) =>
                {
                    ((PoppedToRootEventArgs)e).PoppedPages.LastOrDefault()?.SendDisappearing();
                    Show(navigation.CurrentPage);
                };
            }
            else if (container is TabbedPage tabs && watched.Add(container))
            {
                tabs.PropertyChanging += (s, e) =>
                {
                    if (e.PropertyName == nameof(TabbedPage.CurrentPage))
                    {
                        tabs.CurrentPage?.SendDisappearing();
                    }
                };
                tabs.CurrentPageChanged += (s, e) => Show(tabs.CurrentPage);
            }
        }

        void OnApplicationPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
            {
                Shown?.SendDisappearing();
            }
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
            {
                Show(Shown);
            }
        }

        void OnModalPushing(object sender, ModalPushingEventArgs e) => Shown?.SendDisappearing();

        void OnModalPushed(object sender, ModalPushedEventArgs e) => Show(e.Modal);

        void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            e.Modal.SendDisappearing();
            Show(Shown);
        }

        // The back button goes to the page on screen (a modal page closes by default); a press no page takes finishes the activity. It runs
        // with a synchronization context, as on Android's main thread.
        public override void OnBackPressed()
        {
            var context = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(context ?? new System.Threading.SynchronizationContext());
            try
            {
                if (!(Shown?.SendBackButtonPressed() ?? false))
                {
                    base.OnBackPressed();
                }
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        protected internal override void OnPause()
        {
            base.OnPause();
            paused = true;
            application?.SendSleep();
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            if (paused)
            {
                paused = false;
                application?.SendResume();
            }
        }

        protected internal override void OnDestroy()
        {
            if (application != null)
            {
                application.PropertyChanging -= OnApplicationPropertyChanging;
                application.PropertyChanged -= OnApplicationPropertyChanged;
                application.ModalPushing -= OnModalPushing;
                application.ModalPushed -= OnModalPushed;
                application.ModalPopped -= OnModalPopped;
            }
            base.OnDestroy();
        }
    }
}
