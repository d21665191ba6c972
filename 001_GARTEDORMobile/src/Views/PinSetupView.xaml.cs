/*
 * Code-behind for a PIN entry screen with two six-character PIN rows, each filled from its own
 * on-screen keypad of digits 0–9. Each keypad button writes its digit into the row's current
 * label. Writing a digit moves the current position to the next label, and each position change
 * rebuilds the row's joined text into Pin1 or Pin2, which are bound two-way to the view model.
 * When the view model reports a wrong or correct second PIN, the labels show error or success. A
 * wrong PIN is cleared after a one-second pause, and a try-again message clears the row on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views.Controls.ContentViews;

using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views
{
    public partial class PinSetupView : IView<PinSetupViewModel>
    {
        #region Fields

        /// <summary>
        /// Buttons per keypad row; with the two rows built in BuildPin1Pads and BuildPin2Pads this
        /// gives ten buttons, numbered 0 to 9.
        /// </summary>
        const int maxColumnCOUNT = 5;
        PinSetupViewModel _viewModel;
        ICommand _clearPasswordCommand;
        View pin1PositionInUse;
        View pin2PositionInUse;
        /// <summary>
        /// Scratch list shared by both rows when their label texts are joined; it is cleared before
        /// each use.
        /// </summary>
        List<string> fullText = new List<string>();
        const int no_of_pin_characters = 6;

        #endregion Fields

        #region Bindable Properties 
        /// <summary>
        /// Bound two-way to the binding context's "Pin1" in the constructor, so the joined
        /// first-row digits flow to the view model.
        /// </summary>
        public static readonly BindableProperty Pin1Property =
            BindableProperty.Create("Pin1", typeof(string), typeof(PinSetupView), null, BindingMode.OneWay, null, null, null, null, null);

        public static readonly BindableProperty Pin2Property =
            BindableProperty.Create("Pin2", typeof(string), typeof(PinSetupView), null, BindingMode.OneWay, null, null, null, null, null);

        #endregion Bindable Properties 

        public PinSetupViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                if (Equals(_viewModel, value))
                    return;

                _viewModel = value;
                OnPropertyChanged();
            }
        }

        public ICommand ClearPasswordCommand
        {
            get { return _clearPasswordCommand; }
            set
            {
                if (Equals(_clearPasswordCommand, value))
                    return;

                _clearPasswordCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The label that the next keypad press writes into; every change raises PropertyChanged,
        /// which rebuilds Pin1 from the labels.
        /// </summary>
        View Pin1PositionInUse
        {
            get { return pin1PositionInUse; }
            set
            {
                if (Equals(pin1PositionInUse, value))
                    return;

                pin1PositionInUse = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same as Pin1PositionInUse, but for the second row and Pin2.
        /// </summary>
        View Pin2PositionInUse
        {
            get { return pin2PositionInUse; }
            set
            {
                if (Equals(pin2PositionInUse, value))
                    return;

                pin2PositionInUse = value;
                OnPropertyChanged();
            }
        }

        public string Pin1
        {
            get { return (string)GetValue(Pin1Property); }
            set
            {
                if (string.Equals(Pin1, value))
                    return;

                SetValue(Pin1Property, value);
                OnPropertyChanged();
            }
        }

        public string Pin2
        {
            get { return (string)GetValue(Pin2Property); }
            set
            {
                if (string.Equals(Pin2, value))
                    return;

                SetValue(Pin2Property, value);
                OnPropertyChanged();
            }
        }

        public PinSetupView()
        {
            InitializeComponent();

            // Labels are built before the pads because pad clicks write into the position these
            // builders set. The rebuild handler is attached further down, so the initial positions
            // do not yet compute Pin1 or Pin2.
            BuildPin1Labels();
            BuildPin2Labels();
            BuildPin1Pads();
            BuildPin2Pads();

            ClearPasswordCommand = new Command(ClearPassword);

            MessagingCenter.Subscribe<InvalidPinPopupViewModel>(this, Constants.MSG_TRYAGAIN_PIN, (args) => ClearPassword());

            clearButton.Command = ClearPasswordCommand;
            
            this.SetBinding(Pin1Property,new Binding("Pin1", BindingMode.TwoWay));

            this.SetBinding(Pin2Property,new Binding("Pin2", BindingMode.TwoWay));

            Pin2Container.SetBinding(IsVisibleProperty, "CanShowPin2View");

            // Rebuilds a PIN only when its position actually changes, because the property setters
            // skip equal values. Example: after digits 3 and 7 the first-row texts are "3", "7"
            // and four empty strings, so Pin1 becomes "37".
            PropertyChanged += (s,e)=>
            {
                var propname = e.PropertyName;
                if (propname == nameof(Pin1PositionInUse))
                {
                    fullText.Clear();
                    pinLabelContainer.Children.ForEach(pinLabel => fullText.Add((pinLabel as ContentAwareControl).Text));
                    Pin1 = string.Join("", fullText);
                }

                if (propname == nameof(Pin2PositionInUse))
                {
                    fullText.Clear();
                    pin2LabelContainer.Children.ForEach(pinLabel => fullText.Add((pinLabel as ContentAwareControl).Text));
                    Pin2 = string.Join("", fullText);
                }
            };
        }
        
        /// <summary>
        /// Clears only the row that is in use: if the second row is hidden, the first row is
        /// cleared; otherwise only the second. It dereferences ViewModel, so it needs a
        /// PinSetupViewModel binding context first.
        /// </summary>
        void ClearPassword()
        {
            ViewModel.WrongPinEntered = false;

            if (Pin2Container.IsVisible == false)
            {
                pinLabelContainer.Children.ForEach(pinLabel => ResetPinLabelState((pinLabel as ContentAwareControl)));
                // Moving the position back to the first label raises PropertyChanged, which
                // rebuilds the PIN from the now empty labels. If the position was already on the
                // first label, no rebuild happens.
                ResetPin1padPosition();
                return;
            }

            pin2LabelContainer.Children.ForEach(pinLabel => ResetPinLabelState((pinLabel as ContentAwareControl)));
            ResetPin2padPosition();
        }

        void ResetPinLabelState(ContentAwareControl pinLabel)
        {
            pinLabel.Text = string.Empty;
            pinLabel.State = ContentAwareStates.Normal;
        }

        /// <summary>
        /// Creates six labels and links each to the next through NextItem, forming a chain that the
        /// cursor follows. The last label's NextItem is never set here.
        /// </summary>
        void BuildPin1Labels()
        {
            var pinLabels = pinLabelContainer.Children;

            for (int y = 0; y < no_of_pin_characters; y++)
            {
                var pinLabel = new ContentAwareControl
                {
                    AutomationId = $"pinLabel{y}",
                };

                pinLabel.SetDynamicResource(StyleProperty, "PinLabelStyle");

                // The position moves on only when the changed label HasValue, so clearing a text
                // to empty does not advance the cursor.
                pinLabel.PropertyChanged += (s, e) =>
                {
                    var item = s as ContentAwareControl;
                    if (e.PropertyName == nameof(ContentAwareControl.Text))
                    {
                        if (item is { HasValue: true })
                        {
                            Pin1PositionInUse = item.NextItem;
                        }
                    }
                };

                // Links the previous label to this one before it is added, so the chain follows
                // the order on screen.
                if (pinLabels.Any())
                    (pinLabels.LastOrDefault() as ContentAwareControl).NextItem = pinLabel;

                pinLabels.Add(pinLabel);
            }
            ResetPin1padPosition();
        }

        void BuildPin2Labels()
        {
            var pin2Labels = pin2LabelContainer.Children;

            // Same chain as BuildPin1Labels, but for the second row. The initial position is set
            // inline rather than through ResetPin2padPosition.
            for (int y = 0; y < no_of_pin_characters; y++)
            {
                var pinLabel = new ContentAwareControl
                {
                    AutomationId = $"pinLabel{y}",
                };

                pinLabel.SetDynamicResource(StyleProperty, "PinLabelStyle");

                pinLabel.PropertyChanged += (s, e) =>
                {
                    var item = s as ContentAwareControl;
                    if (e.PropertyName == nameof(ContentAwareControl.Text))
                    {
                        if (item is { HasValue: true })
                        {
                            Pin2PositionInUse = item.NextItem;
                        }
                    }
                };

                if (pin2Labels.Any())
                    (pin2Labels.LastOrDefault() as ContentAwareControl).NextItem = pinLabel;

                pin2Labels.Add(pinLabel);
            }
            Pin2PositionInUse = pin2LabelContainer.Children.FirstOrDefault() as ContentAwareControl;
            pin2LabelContainer.Children.ForEach(x => SetFocusedState(x));
        }

        /// <summary>
        /// Points the first row at its first label and refreshes the highlight of every label in
        /// that row.
        /// </summary>
        void ResetPin1padPosition()
        {
            Pin1PositionInUse = pinLabelContainer.Children.FirstOrDefault() as ContentAwareControl;
            pinLabelContainer.Children.ForEach(x => SetFocusedState(x));
        }

        void ResetPin2padPosition()
        {
            Pin2PositionInUse = pin2LabelContainer.Children.FirstOrDefault() as ContentAwareControl;
            pin2LabelContainer.Children.ForEach(x => SetFocusedState(x));
        }

        /// <summary>
        /// Builds two horizontal rows of five buttons under pinWriterContainer; each button's text
        /// comes from GeneratePin.
        /// </summary>
        void BuildPin1Pads()
        {
            var row = 2;
            for (int y = 0; y < row; y++)
            {
                var pinNumberRow = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Center,
                    Spacing = 8,
                    Orientation = StackOrientation.Horizontal
                };

                for (int x = 0; x < maxColumnCOUNT; x++)
                {
                    var pinNo = GeneratePin(y, x);
                    var pinNumberButton = new Button { Text = pinNo, AutomationId = $"pinButton{pinNo}" };
                    pinNumberButton.SetDynamicResource(StyleProperty, Device.OS == TargetPlatform.iOS ? "PinPadStyleiOS" : "PinPadStyle");
                    pinNumberButton.Clicked += (a, c) =>
                    {
                        // Once the position has become null, further presses write nothing but
                        // still refresh the highlight.
                        if (this.Pin1PositionInUse is not null)
                        {
                            (this.Pin1PositionInUse as ContentAwareControl).Text = pinNumberButton.Text;
                        }
                        // Re-highlights after the write, because the write has already moved the
                        // position to the next label.
                        pinLabelContainer.Children.ForEach(x => this.SetFocusedState(x));
                    };
                    pinNumberRow.Children.Add(pinNumberButton);
                }

                pinWriterContainer.Children.Add(pinNumberRow);
            }
        }

        /// <summary>
        /// Mirror of BuildPin1Pads, writing into the second row through Pin2PositionInUse.
        /// </summary>
        void BuildPin2Pads()
        {
            var row = 2;
            for (int y = 0; y < row; y++)
            {
                var pinNumberRow = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Center,
                    Spacing = 8,
                    Orientation = StackOrientation.Horizontal
                };

                for (int x = 0; x < maxColumnCOUNT; x++)
                {
                    var pinNo = GeneratePin(y, x);
                    var pinNumberButton = new Button { Text = pinNo, AutomationId = $"pinButton{pinNo}" };
                    pinNumberButton.SetDynamicResource(StyleProperty, Device.OS == TargetPlatform.iOS ? "PinPadStyleiOS" : "PinPadStyle");
                    pinNumberButton.Clicked += (a, c) =>
                    {
                        if (this.Pin2PositionInUse is not null)
                        {
                            (this.Pin2PositionInUse as ContentAwareControl).Text = pinNumberButton.Text;
                        }
                        pin2LabelContainer.Children.ForEach(x => this.SetFocusedState(x));
                    };
                    pinNumberRow.Children.Add(pinNumberButton);
                }

                pin2WriterContainer.Children.Add(pinNumberRow);
            }
        }

        /// <summary>
        /// Row-major numbering: for example, row 1, column 3 gives 1*5+3 = "8".
        /// </summary>
        string GeneratePin(int row, int column) => $"{row * maxColumnCOUNT + column}";

        /// <summary>
        /// A label matching either row's current position gets the main color border and a Normal
        /// state. Every other label gets a fixed hex border color and keeps its state.
        /// </summary>
        void SetFocusedState(View pinPadView)
        {
            var boderControl = pinPadView as ContentAwareControl;
            if (boderControl == Pin1PositionInUse || boderControl == Pin2PositionInUse)
            {
                boderControl.SetDynamicResource(ContentAwareControl.BorderColorProperty, "GARTEDORMainColor");

                boderControl.State = ContentAwareStates.Normal;
                return;
            }
            boderControl.BorderColor = Color.FromHex("#263C4B55");
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Caches the context as ViewModel and subscribes to its changes on each non-null
            // context; an earlier context's handler is not removed here.
            if (BindingContext != null)
            {
                ViewModel = BindingContext as PinSetupViewModel;
                ViewModel.PropertyChanged += OnViewModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so it does not navigate away
        /// from this screen.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        void OnViewModel_PropertyChanged(object s, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var propname = e.PropertyName;
            // Only the second row is marked Error. After a one-second delay the clear command runs
            // and sets WrongPinEntered to false, which raises this handler again but does nothing
            // on false.
            if (propname is nameof(ViewModel.WrongPinEntered))
            {
                if (ViewModel.WrongPinEntered)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        pin2LabelContainer.Children.ForEach(x => (x as ContentAwareControl).State = ContentAwareStates.Error);
                        await Task.Delay(TimeSpan.FromSeconds(1));
                        // Because the second row is visible at this point, ClearPassword clears
                        // the second row rather than the first.
                        ClearPasswordCommand.Execute(null);
                    });
                }
            }

            if (propname is nameof(ViewModel.CorrectPinEntered))
            {
                // A correct PIN colors the second row Success and stops listening for try-again
                // messages, so a later message no longer clears the row.
                if (ViewModel.CorrectPinEntered)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        pin2LabelContainer.Children.ForEach(x => (x as ContentAwareControl).State = ContentAwareStates.Success);
                    });
                    MessagingCenter.Unsubscribe<InvalidPinPopupViewModel>(this, Constants.MSG_TRYAGAIN_PIN);
                }
            }
        }
    }
}
