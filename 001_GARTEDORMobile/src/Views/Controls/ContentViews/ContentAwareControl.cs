/*
 * Renders one PIN slot as a frame holding a centred label. A change of Text, State or BorderColor
 * reruns Update, which redraws both the dot and the border colour. Only Update sets the label, so
 * the slot shows whether a digit is there and never the digit itself. NextItem is only stored here
 * for other code to read.
 */
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls.ContentViews
{
    /// <summary>
    /// One PIN slot: a bordered box showing a dot once it holds a digit. NextItem is the slot the
    /// cursor moves to after this one; Error and Success paint the border red or green over
    /// BorderColor.
    /// </summary>
    public class ContentAwareControl : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ContentAwareControl), string.Empty,
            propertyChanged: (bindable, oldValue, newValue) => ((ContentAwareControl)bindable).Update());

        public static readonly BindableProperty StateProperty = BindableProperty.Create(nameof(State), typeof(ContentAwareStates), typeof(ContentAwareControl), ContentAwareStates.Normal,
            propertyChanged: (bindable, oldValue, newValue) => ((ContentAwareControl)bindable).Update());

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ContentAwareControl), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((ContentAwareControl)bindable).Update());

        readonly Frame frame = new Frame { HasShadow = false, Padding = 0 };
        readonly Label label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ContentAwareStates State
        {
            get => (ContentAwareStates)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        /// <summary>
        /// Null and empty text both count as no value.
        /// </summary>
        public bool HasValue => !string.IsNullOrEmpty(Text);

        public View NextItem { get; set; }

        public ContentAwareControl()
        {
            frame.Content = label;
            Content = frame;
        }

        /// <summary>
        /// Error takes precedence over Success; any other state, Normal included, uses BorderColor,
        /// e.g. State Success with a grey BorderColor gives the green resource.
        /// </summary>
        void Update()
        {
            // U+25CF is the filled circle drawn as the dot.
            label.Text = HasValue ? "\u25CF" : string.Empty;
            // The red and green colours are read from the application resources on every update
            // while the state is Error or Success.
            frame.BorderColor = State == ContentAwareStates.Error ? (Color)Application.Current.Resources["GARTEDORRedColor"]
                : State == ContentAwareStates.Success ? (Color)Application.Current.Resources["GARTEDORGreenColor"]
                : BorderColor;
        }
    }
}
