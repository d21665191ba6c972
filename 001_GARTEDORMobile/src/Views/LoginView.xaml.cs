/*
 * The PIN slots and the digit pad are built in code inside containers that InitializeComponent
 * creates. Key presses append digits to the view model's Pin, and the clear button empties it.
 * Once BindingContext holds a LoginViewModel, its PropertyChanged events drive the view: a Pin
 * change redraws the slots, and WrongPinEntered or CorrectPinEntered turning true gives every slot
 * the Error or Success state. Each UI change is posted to the main thread.
 */
using System.ComponentModel;
using System.Linq;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views.Controls;
using GARTEDOR.Mobile.Views.Controls.ContentViews;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views
{
    /// <summary>
    /// PIN login: six slots showing the view model's Pin and a 0-9 pad that types into it. The
    /// view model logs in by itself once the sixth digit is in.
    /// </summary>
    public partial class LoginView : BaseContentPage, IView<LoginViewModel>
    {
        /// <summary>
        /// Sets both the number of slots built and the limit on key presses, so changing it changes
        /// both.
        /// </summary>
        const int pinLength = 6;
        LoginViewModel viewModel;

        public LoginViewModel ViewModel
        {
            get => viewModel;
            set
            {
                // Setting the same view model again raises no PropertyChanged.
                if (Equals(viewModel, value))
                    return;
                viewModel = value;
                OnPropertyChanged();
            }
        }

        public LoginView()
        {
            InitializeComponent();

            for (int i = 0; i < pinLength; i++)
            {
                // The styles are dynamic resources, so the slots follow later changes to
                // PinLabelStyle and GARTEDORMainColor.
                var slot = new ContentAwareControl { AutomationId = $"pinLabel{i}" };
                slot.SetDynamicResource(StyleProperty, "PinLabelStyle");
                slot.SetDynamicResource(ContentAwareControl.BorderColorProperty, "GARTEDORMainColor");
                pinLabelContainer.Children.Add(slot);
            }

            // Two rows of five keys: 0-4, then 5-9.
            for (int row = 0; row < 2; row++)
            {
                var keys = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Spacing = 8 };
                for (int column = 0; column < 5; column++)
                {
                    // Each key keeps its own digit string for its handler. For example, row 1,
                    // column 2 gives "7".
                    var digit = $"{row * 5 + column}";
                    var key = new Button { Text = digit, AutomationId = $"pinButton{digit}" };
                    key.SetDynamicResource(StyleProperty, Device.RuntimePlatform == Device.iOS ? "PinPadStyleiOS" : "PinPadStyle");
                    key.Clicked += (s, e) =>
                    {
                        // Presses after the sixth digit are ignored. This line reads Pin.Length
                        // directly, so it expects Pin to be non-null, whereas ShowPin treats null
                        // as empty.
                        if (ViewModel.Pin.Length < pinLength)
                            ViewModel.Pin += digit;
                    };
                    keys.Children.Add(key);
                }
                pinWriterContainer.Children.Add(keys);
            }

            // Clearing raises a Pin change that redraws every slot empty. Because the pin is then
            // empty, ShowPin leaves the slot state as it was.
            clearButton.Clicked += (s, e) => ViewModel.Pin = string.Empty;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext == null)
                return;

            ViewModel = BindingContext as LoginViewModel;
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            // Runs right away so the slots show any Pin the view model already held before it was
            // bound.
            ShowPin();
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(LoginViewModel.Pin):
                    // The event may be raised on any thread, so the redraw is posted to the main
                    // thread rather than run inline.
                    Device.BeginInvokeOnMainThread(ShowPin);
                    break;
                // The when clauses react only when a flag becomes true. A reset to false changes
                // nothing here, and the Error state is cleared by the next digit through ShowPin.
                case nameof(LoginViewModel.WrongPinEntered) when ViewModel.WrongPinEntered:
                    Device.BeginInvokeOnMainThread(() => SetState(ContentAwareStates.Error));
                    break;
                case nameof(LoginViewModel.CorrectPinEntered) when ViewModel.CorrectPinEntered:
                    Device.BeginInvokeOnMainThread(() => SetState(ContentAwareStates.Success));
                    break;
            }
        }

        /// <summary>
        /// Slot i holds the i-th digit of Pin; typing again after a wrong PIN clears its red state.
        /// </summary>
        void ShowPin()
        {
            var pin = ViewModel.Pin ?? string.Empty;
            var slots = pinLabelContainer.Children.Cast<ContentAwareControl>().ToList();
            for (int i = 0; i < slots.Count; i++)
                slots[i].Text = i < pin.Length ? pin[i].ToString() : string.Empty;
            // An empty Pin, such as after clearing, keeps the current Error or Success state on
            // the slots.
            if (pin.Length > 0)
                SetState(ContentAwareStates.Normal);
        }

        void SetState(ContentAwareStates state)
        {
            // The cast in foreach relies on every child of pinLabelContainer being one of the
            // ContentAwareControl slots built in the constructor.
            foreach (ContentAwareControl slot in pinLabelContainer.Children)
                slot.State = state;
        }
    }
}
