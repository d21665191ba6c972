/*
 * Makes a View pulse its opacity each time its IsVisible property becomes true. The lambda handler
 * is stored in a field so that the attach and detach methods subscribe and unsubscribe the same
 * delegate.
 */
namespace GARTEDOR.Mobile.Views.Behavoirs
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    
    public class FlashInOutBehavior : Behavior<View>
    {
        int flashCount = 2;
        PropertyChangedEventHandler visibilityHandler;

        protected override async void OnAttachedTo(View view)
        {
            base.OnAttachedTo(view);

            // Kept so that OnDetachingFrom can remove it.
            view.PropertyChanged += visibilityHandler = async (object sender, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == "IsVisible"
                    && (sender as View).IsVisible)
                {
                    // Because of <=, the loop runs flashCount + 1 times, so with 2 there are three
                    // dips to 0.55 opacity of 400 ms each, about 1.2 s.
                    for (int i = 0; i <= flashCount; i++)
                    {
                        await Task.Delay(200);
                        view.Opacity = 0.55;
                        await Task.Delay(200);
                        view.Opacity = 1.0;
                    }
                }
            };
        }

        protected override void OnDetachingFrom(View view)
        {
            view.PropertyChanged -= visibilityHandler;
            base.OnDetachingFrom(view);
        }
    }
}
