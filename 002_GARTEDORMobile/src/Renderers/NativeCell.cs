using Xamarin.Forms;

namespace GARTEDOR.Mobile.Renderers
{
    internal sealed partial class NativeCell
    {
        /// <summary>
        /// Lays out the nested stack and absolute layouts again, which a forced layout of their
        /// parent leaves at their old bounds.
        /// </summary>
        private void FixChildLayouts(Layout<Xamarin.Forms.View> layout)
        {
            foreach (var child in layout.Children)
            {
                if (child is StackLayout || child is AbsoluteLayout)
                {
                    var childLayout = (Layout<Xamarin.Forms.View>)child;
                    childLayout.ForceLayout();
                    FixChildLayouts(childLayout);
                }
            }
        }
    }
}
