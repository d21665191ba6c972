using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// Entry that moves the focus to Next when the user completes it.
    /// </summary>
    public class CustomEntry : Entry
    {
        public VisualElement Next { get; set; }

        public CustomEntry()
        {
            Completed += (s, e) => Next?.Focus();
        }
    }
}
