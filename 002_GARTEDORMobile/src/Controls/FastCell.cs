using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// A list cell whose view is built once (InitializeCell) and then refilled for each item it
    /// shows (SetupCell), so a recycled row keeps its native views.
    /// </summary>
    public abstract class FastCell : ViewCell
    {
        public bool IsInitialized { get; private set; }

        public void PrepareCell()
        {
            InitializeCell();
            if (BindingContext != null)
            {
                SetupCell(false);
            }
            IsInitialized = true;
        }

        protected abstract void InitializeCell();

        protected abstract void SetupCell(bool isRecycled);

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (IsInitialized)
            {
                SetupCell(true);
            }
        }
    }
}
