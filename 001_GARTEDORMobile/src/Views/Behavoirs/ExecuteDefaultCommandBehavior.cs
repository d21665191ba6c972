/*
 * Runs the bound view model's DefaultCommand when the user completes text in an Entry. The
 * Completed handler is subscribed on attach and removed on detach.
 */
namespace GARTEDOR.Mobile.Views.Behavoirs
{
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public class ExecuteDefaultCommandBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.Completed += OnEntryTextCompleted;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.Completed -= OnEntryTextCompleted;
            base.OnDetachingFrom(entry);
        }

        void OnEntryTextCompleted(object sender, EventArgs e)
        {
            if (!(sender is Entry entry))
                return;

            // Nothing happens if the binding context is not a ViewModel, if DefaultCommand is not
            // an ICommand, or if CanExecute(null) is false; null is the command parameter.
            if (!(entry.BindingContext is ViewModels.ViewModel vm))
                return;

            if (vm.DefaultCommand is System.Windows.Input.ICommand command && command.CanExecute(null))
                command.Execute(null);
        }
    }
}
