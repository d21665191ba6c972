/*
 * Turns any content into a tappable control: the constructor adds a tap recognizer whose command
 * is bound to this view's Command.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// Any content made tappable: a tap runs Command.
    /// </summary>
    public class ContentButton : ContentView
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ContentButton));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public ContentButton()
        {
            var tap = new TapGestureRecognizer();
            // The source is this view, not its BindingContext, so a later or rebound Command is
            // followed.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            GestureRecognizers.Add(tap);
        }
    }
}
