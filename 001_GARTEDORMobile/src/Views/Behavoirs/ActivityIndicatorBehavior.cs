/*
 * Shows a busy overlay on a Grid while the view model bound to that grid reports IsBusy. Once
 * attached, the behavior listens for binding context changes; each change removes the handler from
 * the previous model and adds one to the new IViewModel's PropertyChanged. An "IsBusy"
 * notification queues ShowOrHideIndicator on the main thread. That method either builds an overlay
 * spanning the whole grid, holding an indicator and a label, or removes it. Label and background
 * changes reach an overlay that is already shown, while IndicatorColor and IsRunning are read only
 * when the overlay is built.
 */
using System;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views.Converters;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Behavoirs
{
    public class ActivityIndicatorBehavior : Behavior<Grid>
    {
        #region Private Member/Controls

        private ActivityIndicator l_ActivityIndicator;
        /// <summary>
        /// _SubGrid is non-null exactly while the overlay is in the grid, so null checks on it
        /// decide whether to build, update or remove.
        /// </summary>
        private Grid _SubGrid;
        private Label _Label;
        private Grid localControl;
        /// <summary>
        /// The handler delegate is stored so the same instance can be removed later, because a
        /// freshly written lambda would not match it.
        /// </summary>
        private IViewModel viewModelInUse;
        private System.ComponentModel.PropertyChangedEventHandler isBusyHandler;

        #endregion

        #region Bindable Properties

        /// <summary>
        /// Defaults to Wheat; it is copied into the indicator only when the overlay is created.
        /// </summary>
        public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(
            "IndicatorColor", typeof(Color), typeof(ActivityIndicatorBehavior), Color.Wheat, BindingMode.OneWay);

        public Color IndicatorColor
        {
            get { return (Color)GetValue(IndicatorColorProperty); }
            set
            {
                // The equality check skips SetValue and a redundant change notification when
                // nothing changed.
                if (IndicatorColor == value)
                    return;
                SetValue(IndicatorColorProperty, value);
                OnPropertyChanged("IndicatorColor");
            }
        }

        /// <summary>
        /// Defaults to null; changes are pushed into an existing label through UpdateLabel.
        /// </summary>
        public static readonly BindableProperty LabelProperty = BindableProperty.Create<ActivityIndicatorBehavior, string>(
            p => p.Label, null, BindingMode.OneWay,
            propertyChanged: (d, o, n) => (d as ActivityIndicatorBehavior).Label_Changed(o, n));

        private void Label_Changed(string oldvalue, string newvalue)
        {
            UpdateLabel();
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set
            {
                if (string.Equals(Label, value, StringComparison.Ordinal))
                    return;
                SetValue(LabelProperty, value);
                OnPropertyChanged("Label");
            }
        }

        public static readonly BindableProperty LabelColorProperty = BindableProperty.Create<ActivityIndicatorBehavior, Color>(
            p => p.LabelColor, Color.White, BindingMode.OneWay,
            propertyChanged: (d, o, n) => (d as ActivityIndicatorBehavior).LabelColor_Changed(o, n));

        private void LabelColor_Changed(Color oldvalue, Color newvalue)
        {
            UpdateLabel();
        }

        public Color LabelColor
        {
            get { return (Color)GetValue(LabelColorProperty); }
            set
            {
                if (LabelColor == value)
                    return;
                SetValue(LabelColorProperty, value);
                OnPropertyChanged("LabelColor");
            }
        }

        /// <summary>
        /// Defaults to black at 0.5 alpha, which dims the content underneath without hiding it.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create<ActivityIndicatorBehavior, Color>(
            p => p.BackgroundColor, Color.FromRgba(0d, 0d, 0d, 0.5), BindingMode.OneWay,
            propertyChanged: (d, o, n) => (d as ActivityIndicatorBehavior).BackgroundColor_Changed(o, n));

        private void BackgroundColor_Changed(Color oldvalue, Color newvalue)
        {
            // Before the overlay exists there is nothing to recolor, and the current value is read
            // when it is built.
            if (_SubGrid == null)
                return;
            _SubGrid.BackgroundColor = BackgroundColor;
        }

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set
            {
                if (BackgroundColor == value)
                    return;
                SetValue(BackgroundColorProperty, value);
                OnPropertyChanged("BackgroundColor");
            }
        }

        /// <summary>
        /// Defaults to true and is copied into the indicator when the overlay is built; the type
        /// converter lets XAML supply it as a string.
        /// </summary>
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create<ActivityIndicatorBehavior, bool>(
            p => p.IsRunning, true, BindingMode.OneWay,
            propertyChanged: (d, o, n) => (d as ActivityIndicatorBehavior).IsRunning_Changed(o, n));

        private void IsRunning_Changed(bool oldvalue, bool newvalue)
        {
        }

        [TypeConverter(typeof(StringToBoleanTypeConverter))]
        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set
            {
                if (IsRunning == value)
                    return;
                SetValue(IsRunningProperty, value);
                OnPropertyChanged("IsRunning");
            }
        }

        #endregion

        /// <summary>
        /// The grid is kept because the binding context events, the overlay's parent and the row
        /// and column counts all come from it.
        /// </summary>
        protected override void OnAttachedTo(Grid grid)
        {
            base.OnAttachedTo(grid);
            localControl = grid;
            localControl.BindingContextChanged += bindable_BindingContextChanged;
        }

        /// <summary>
        /// Both subscriptions are dropped so neither the grid nor the model keeps calling into this
        /// behavior after detaching.
        /// </summary>
        protected override void OnDetachingFrom(Grid grid)
        {
            localControl.BindingContextChanged -= bindable_BindingContextChanged;
            if (viewModelInUse != null)
                viewModelInUse.PropertyChanged -= isBusyHandler;
            base.OnDetachingFrom(grid);
        }

        private void bindable_BindingContextChanged(object sender, EventArgs e)
        {
            // The handler leaves the previous model, so only the current one toggles the overlay.
            if (viewModelInUse != null)
                viewModelInUse.PropertyChanged -= isBusyHandler;

            // A non-null context means there may be a model to watch, while a null context leaves
            // no model and removes any visible overlay.
            if ((sender as Grid).BindingContext != null)
            {
                AttachToObservableObject();
                return;
            }

            if (_SubGrid != null)
            {
                localControl?.Children?.Remove(_SubGrid);
                _SubGrid = null;
            }
        }

        private void AttachToObservableObject()
        {
            if (localControl == null)
                return;

            // A context that does not implement IViewModel leaves viewModelInUse null, so no
            // handler is added and Update returns early.
            viewModelInUse = localControl.BindingContext as IViewModel;
            if (viewModelInUse != null)
            {
                // The assignment inside += records the delegate in isBusyHandler for later
                // removal.
                viewModelInUse.PropertyChanged += isBusyHandler = (s, e) =>
                {
                    // All other property names are ignored, so only IsBusy toggles the overlay.
                    if (e.PropertyName == "IsBusy")
                        Update();
                };
            }
        }

        private void Update()
        {
            // Changing the visual tree must happen on the main thread, and PropertyChanged may be
            // raised from any thread, so the work is queued rather than run here.
            lock (this)
            {
                try
                {
                    if (localControl == null || viewModelInUse == null)
                        return;

                    Device.BeginInvokeOnMainThread(ShowOrHideIndicator);
                }
                catch (Exception ex)
                {
                    // Exceptions are logged rather than rethrown, so a failure here does not
                    // propagate into the code that raised PropertyChanged.
                    App.LogNativeError("ActivityIndicatorBehavior.Update", ex);
                }
            }
        }

        private void UpdateLabel()
        {
            // With no label built yet, the values are applied when ShowOrHideIndicator calls this
            // during construction.
            if (_Label == null)
                return;
            _Label.Text = Label;
            _Label.TextColor = LabelColor;
        }

        private void ShowOrHideIndicator()
        {
            // A repeated IsBusy=true while the overlay is up does nothing, so it is built once per
            // busy period.
            if (viewModelInUse.IsBusy)
            {
                if (_SubGrid == null)
                {
                    _SubGrid = new Grid { AutomationId = "ViewIsBusy" };
                    // A grid with no definitions reports a count of 0, but a span must be at least
                    // 1; for 3 rows and 2 columns the spans are 3 and 2, covering the whole grid.
                    Grid.SetRowSpan(_SubGrid, Math.Max(1, localControl.RowDefinitions.Count));
                    Grid.SetColumnSpan(_SubGrid, Math.Max(1, localControl.ColumnDefinitions.Count));
                    _SubGrid.HorizontalOptions = LayoutOptions.Fill;
                    _SubGrid.VerticalOptions = LayoutOptions.Fill;
                    _SubGrid.BackgroundColor = BackgroundColor;

                    var activityIndicatorView = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center
                    };

                    l_ActivityIndicator = new ActivityIndicator
                    {
                        Scale = Device.OnPlatform<double>(1.5, 1d, 1d)
                    };
                    l_ActivityIndicator.AutomationId = "IsWorkingView";
                    l_ActivityIndicator.IsRunning = IsRunning;
                    l_ActivityIndicator.Color = IndicatorColor;
                    l_ActivityIndicator.HorizontalOptions = LayoutOptions.Center;
                    l_ActivityIndicator.VerticalOptions = LayoutOptions.Center;
                    l_ActivityIndicator.WidthRequest = 128;
                    
                    activityIndicatorView.Children.Add(l_ActivityIndicator);
                    _Label = new Label();
                    // Only Windows sets a font size, using the platform's Small named size.
                    if (Device.OS == TargetPlatform.Windows)
                    {
                        _Label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    }
                    _Label.HorizontalOptions = LayoutOptions.Center;
                    UpdateLabel();
                    activityIndicatorView.Children.Add(_Label);
                    _SubGrid.Children.Add(activityIndicatorView);
                    // Because it is added last, the overlay sits above the grid's existing
                    // children in drawing order.
                    localControl?.Children?.Add(_SubGrid);
                }
            }
            else
            {
                // Clearing the reference lets the next busy period build a fresh overlay.
                if (_SubGrid != null)
                {
                    // remove all together
                    localControl?.Children?.Remove(_SubGrid);

                    // Make garbage collectable
                    _SubGrid = null;
                }
            }
        }
    }
}
