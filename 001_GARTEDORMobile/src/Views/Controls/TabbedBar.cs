/*
 * A two-column grid holds one button per tab. Each button's text is bound to Tab1Text or Tab2Text,
 * and the selected tab's button is drawn bold. A click sets SelectedTab, whose change handler
 * re-bolds both buttons, and then runs SelectCommand with a null parameter.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// Two-tab header. A tap selects its tab and runs SelectCommand; setting SelectedTab in code
    /// only changes the look.
    /// </summary>
    public class TabbedBar : Grid
    {
        /// <summary>
        /// The values start at 1, so a Tabs value of 0 matches neither tab and UpdateTabs would
        /// leave both buttons plain.
        /// </summary>
        public enum Tabs
        {
            Tab1 = 1,
            Tab2 = 2
        }

        public static readonly BindableProperty Tab1TextProperty = BindableProperty.Create(nameof(Tab1Text), typeof(string), typeof(TabbedBar));

        public static readonly BindableProperty Tab2TextProperty = BindableProperty.Create(nameof(Tab2Text), typeof(string), typeof(TabbedBar));

        /// <summary>
        /// Defaults to Tab1. The change callback runs only when the value really changes, so
        /// tapping the tab that is already selected skips UpdateTabs but still runs SelectCommand.
        /// </summary>
        public static readonly BindableProperty SelectedTabProperty = BindableProperty.Create(nameof(SelectedTab), typeof(Tabs), typeof(TabbedBar), Tabs.Tab1,
            propertyChanged: (bindable, oldValue, newValue) => ((TabbedBar)bindable).UpdateTabs());

        readonly Button tab1 = new Button();
        readonly Button tab2 = new Button();

        public string Tab1Text
        {
            get => (string)GetValue(Tab1TextProperty);
            set => SetValue(Tab1TextProperty, value);
        }

        public string Tab2Text
        {
            get => (string)GetValue(Tab2TextProperty);
            set => SetValue(Tab2TextProperty, value);
        }

        public Tabs SelectedTab
        {
            get => (Tabs)GetValue(SelectedTabProperty);
            set => SetValue(SelectedTabProperty, value);
        }

        public ICommand SelectCommand { get; set; }

        public TabbedBar()
        {
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition());
            // With source set to this, the button text follows Tab1Text and Tab2Text whatever the
            // bar's own BindingContext is.
            tab1.SetBinding(Button.TextProperty, new Binding(nameof(Tab1Text), source: this));
            tab2.SetBinding(Button.TextProperty, new Binding(nameof(Tab2Text), source: this));
            tab1.Clicked += (s, e) => Select(Tabs.Tab1);
            tab2.Clicked += (s, e) => Select(Tabs.Tab2);
            Children.Add(tab1, 0, 0);
            Children.Add(tab2, 1, 0);
            // The default Tab1 never raises the change callback, so this explicit call is what
            // bolds the first button at start.
            UpdateTabs();
        }

        void Select(Tabs tab)
        {
            // SelectedTab already holds the tapped tab when the command runs, and the command
            // itself gets no parameter.
            SelectedTab = tab;
            SelectCommand?.Execute(null);
        }

        void UpdateTabs()
        {
            tab1.FontAttributes = SelectedTab == Tabs.Tab1 ? FontAttributes.Bold : FontAttributes.None;
            tab2.FontAttributes = SelectedTab == Tabs.Tab2 ? FontAttributes.Bold : FontAttributes.None;
        }
    }
}
