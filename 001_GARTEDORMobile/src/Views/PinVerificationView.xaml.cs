/*
 * Shows six PIN slots and a pad of two rows of digit buttons, 0 to 9, and keeps the bindable Pin
 * in step with the digits entered. Each slot is linked to the next, so writing a digit into the
 * slot in use moves PinPositionInUse on, and every change of that position joins all slot texts
 * again into Pin, which is bound two-way to the binding context. The view model's WrongPinEntered
 * and CorrectPinEntered flags colour the slots as error or success, and a wrong PIN clears every
 * slot after one second. The clear command and the lifecycle handlers read ViewModel, so a binding
 * context must be set before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Views.Controls;
using GARTEDOR.Mobile.Views.Controls.ContentViews;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views
{
    public partial class PinVerificationView : BaseContentPage, IView<GARTEDOR.Mobile.ViewModels.PinVerificationViewModel>
    {
        /// <summary>
        /// Buttons per pad row; two rows of five give the ten digits 0 to 9.
        /// </summary>
        const int maxColumnCOUNT = 5;
        /// <summary>
        /// Number of slots built, and so the most digits Pin can hold.
        /// </summary>
        const int no_of_pin_characters = 6;

        /// <summary>
        /// The slot that the next pressed digit goes into; it becomes null once the sixth slot is
        /// filled, because that slot has no NextItem.
        /// </summary>
        View pinPositionInUse;
        /// <summary>
        /// Buffer reused each time Pin is rebuilt from the slot texts.
        /// </summary>
        List<string> fullText;
        GARTEDOR.Mobile.ViewModels.PinVerificationViewModel viewModel;
        System.Windows.Input.ICommand clearPasswordCommand;

        #region Lifecycle

        public PinVerificationView()
        {
            fullText = new List<string>();

            InitializeComponent();

            // Building the slots sets the position before the handler that rebuilds Pin is
            // attached at the end of the constructor, so Pin is not computed during construction.
            BuildPinLabels();

            BuildPinPads();

            // Clearing sets the view model's flag back to false, empties every slot, returns its
            // state to normal, and puts the position back on the first slot.
            ClearPasswordCommand = new Command(() =>
            {
                ViewModel.WrongPinEntered = false;

                pinLabelContainer.Children.ForEach(pinLabel => ResetPinLabelState(pinLabel as ContentAwareControl));
                ResetPinpadPosition();
            });
            clearButton.Command = ClearPasswordCommand;

            // Binds Pin to a property named Pin on the binding context, two-way, so the entered
            // digits reach the view model.
            SetBinding(PinProperty, new Binding(nameof(Pin), mode: BindingMode.TwoWay));
            this.PropertyChanged += PinVerificationView_PropertyChanged;
        }

        void PinVerificationView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PinPositionInUse))
            {
                // Pin is rebuilt only when the position changes. Writing a digit moves the
                // position, so for slots "4", "7" and four empty ones, Pin becomes "47".
                fullText.Clear();
                pinLabelContainer.Children.ForEach(pinLabel => fullText.Add((pinLabel as ContentAwareControl).Text));
                Pin = string.Join("", fullText);
            }
        }

        #endregion
        #region Build UI

        void ResetPinLabelState(ContentAwareControl pinLabel)
        {
            pinLabel.Text = string.Empty;
            pinLabel.State = ContentAwareStates.Normal;
        }

        void BuildPinLabels()
        {
            var items = pinLabelContainer.Children;
            for (int i = 0; i < no_of_pin_characters; i++)
            {
                var single = new ContentAwareControl { AutomationId = $"pinLabel{i}" };

                single.SetDynamicResource(StyleProperty, "PinLabelStyle");
                single.PropertyChanged += (object s, System.ComponentModel.PropertyChangedEventArgs e) =>
                {
                    // Only a text change that leaves a value moves the position on; emptying a
                    // slot does not.
                    if (e.PropertyName == nameof(ContentAwareControl.Text) && s is ContentAwareControl ca && ca.HasValue)
                    {
                        PinPositionInUse = ca.NextItem;
                    }
                };

                // Each new slot becomes the NextItem of the slot added just before it. This forms
                // a chain from the first slot to the sixth.
                if (items.Any())
                {
                    (items.LastOrDefault() as ContentAwareControl).NextItem = single;
                }

                items.Add(single);
            }

            ResetPinpadPosition();
        }

        void ResetPinpadPosition()
        {
            // The position returns to the first slot, then every slot's border is refreshed to
            // match.
            PinPositionInUse = pinLabelContainer.Children.FirstOrDefault() as ContentAwareControl;
            pinLabelContainer.Children.ForEach(x => SetFocusedState(x));
        }

        void BuildPinPads()
        {
            for (int i = 0; i < 2; i++)
            {
                var stackLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Center,
                    Spacing = 8,
                    Orientation = StackOrientation.Horizontal
                };

                for (int j = 0; j < maxColumnCOUNT; j++)
                {
                    var pin = GeneratePin(i, j);
                    var pinNumberButton = new Button
                    {
                        Text = pin,
                        AutomationId = $"pinButton{pin}"
                    };

                    pinNumberButton.SetDynamicResource(StyleProperty, Device.RuntimePlatform == Device.iOS ? "PinPadStyleiOS" : "PinPadStyle");
                    pinNumberButton.Clicked += (object a, EventArgs c) =>
                    {
                        // When every slot is filled the position is null, so further presses
                        // change no text.
                        if (PinPositionInUse != null)
                        {
                            (PinPositionInUse as ContentAwareControl).Text = pinNumberButton.Text;
                        }
                        pinLabelContainer.Children.ForEach(x => SetFocusedState(x));
                    };

                    stackLayout.Children.Add(pinNumberButton);
                }

                this.pinWriterContainer.Children.Add(stackLayout);
            }
        }

        string GeneratePin(int row, int column)
        {
            // Row times five plus column; for example, row 1 and column 2 give "7".
            return ((row * maxColumnCOUNT) + column).ToString();
        }

        void SetFocusedState(View pinPadView)
        {
            var pinLabel = pinPadView as ContentAwareControl;
            // The slot in use gets the theme-colour border and a normal state. Every other slot
            // gets a fixed border colour and keeps its state.
            if (pinLabel == PinPositionInUse)
            {
                pinLabel.SetDynamicResource(ContentAwareControl.BorderColorProperty, "GARTEDORMainColor");
                pinLabel.State = ContentAwareStates.Normal;
            }
            else
            {
                pinLabel.BorderColor = Color.FromHex("#263C4B55");
            }
        }
        #endregion

        #region Properties

        View PinPositionInUse
        {
            get => this.pinPositionInUse;
            set
            {
                // Setting the same slot again raises nothing, so Pin is not rebuilt.
                if (Equals(this.pinPositionInUse, value))
                    return;
                this.pinPositionInUse = value;
                this.OnPropertyChanged();
            }
        }

        public static readonly BindableProperty PinProperty = BindableProperty.Create(nameof(Pin), typeof(string), typeof(PinVerificationView), default(string), BindingMode.OneWay);
        public GARTEDOR.Mobile.ViewModels.PinVerificationViewModel ViewModel
        {
            get => this.viewModel;
            set
            {
                if (Equals(this.viewModel, value))
                    return;
                this.viewModel = value;
                this.OnPropertyChanged();
            }
        }
        public System.Windows.Input.ICommand ClearPasswordCommand
        {
            get => this.clearPasswordCommand;
            set
            {
                if (Equals(this.clearPasswordCommand, value))
                    return;
                this.clearPasswordCommand = value;
                this.OnPropertyChanged();
            }
        }
        public string Pin
        {
            get => (string)GetValue(PinProperty);
            set
            {
                // Ordinal comparison; an unchanged string skips both SetValue and the extra
                // notification.
                if (string.Equals(Pin, value, StringComparison.Ordinal))
                    return;
                SetValue(PinProperty, value);
                this.OnPropertyChanged();
            }
        }
        #endregion

        #region Events
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.BindingContext == null)
            {
                return;
            }

            // The next line subscribes on the result of this cast, so the context must be a
            // PinVerificationViewModel.
            this.ViewModel = this.BindingContext as GARTEDOR.Mobile.ViewModels.PinVerificationViewModel;
            this.ViewModel.PropertyChanged += this.ViewModel_PropertyChanged;
        }

        void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(GARTEDOR.Mobile.ViewModels.PinVerificationViewModel.WrongPinEntered):
                    if (this.ViewModel.WrongPinEntered)
                    {
                        // On the UI thread, marks all slots as errors, holds that for one second,
                        // then runs the clear command. The command sets WrongPinEntered back to
                        // false, and that second change arrives here with the flag false, so
                        // nothing more happens.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            pinLabelContainer.Children.ForEach(x => (x as ContentAwareControl).State = ContentAwareStates.Error);
                            await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(1));
                            this.ClearPasswordCommand.Execute(null);
                        });
                    }
                    break;
                case nameof(GARTEDOR.Mobile.ViewModels.PinVerificationViewModel.CorrectPinEntered):
                    if (this.ViewModel.CorrectPinEntered)
                    {
                        // A correct PIN only recolours the slots; nothing is cleared.
                        Device.BeginInvokeOnMainThread(() => pinLabelContainer.Children.ForEach(x => (x as ContentAwareControl).State = ContentAwareStates.Success));
                    }
                    break;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return this.ViewModel.OnBackButtonPressed(null);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reattaches what OnDisappearing detached, so a page shown again still rebuilds Pin and
            // reacts to the view model. Removing first keeps a single handler on the first showing.
            this.PropertyChanged -= PinVerificationView_PropertyChanged;
            this.PropertyChanged += PinVerificationView_PropertyChanged;
            this.ViewModel.PropertyChanged -= this.ViewModel_PropertyChanged;
            this.ViewModel.PropertyChanged += this.ViewModel_PropertyChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Both handlers are detached here and reattached in OnAppearing.
            this.PropertyChanged -= PinVerificationView_PropertyChanged;
            this.ViewModel.PropertyChanged -= this.ViewModel_PropertyChanged;
        }
        #endregion
    }
}
