/*
 * Contract for view models: property-change notification, a tab name, a busy flag, Init with an
 * untyped argument, appearing and disappearing hooks, and back handling through a command or a
 * bool-returning method that takes a callback.
 */
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.Views.Controls.ContentViews;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public interface IViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        string TabName { get; set; }

        bool IsBusy { get; set; }

        void Init(object args);

        void OnAppearing();

        void OnDisappearing();

        bool OnBackButtonPressed(System.Action callback);

        ICommand BackCommand { get; set; }
    }
}
