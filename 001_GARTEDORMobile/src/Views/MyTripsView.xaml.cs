/*
 * Shows the trip list page, choosing between an iOS and an Android copy of each control at run
 * time. The constructor builds one empty-state view and keeps its height equal to that platform's
 * refresh container. Each binding-context change binds the list header to TripService.HasTrips
 * through a converter that holds the empty-state view. It also moves the handler that copies
 * IsRefreshing into the refresh container over to the new view model. The back button is consumed,
 * so it never leaves this page.
 */
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views.Controls;
using GARTEDOR.Mobile.Views.Controls.ContentViews;
using GARTEDOR.Mobile.Views.Converters;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GARTEDOR.Mobile.Resources;

namespace GARTEDOR.Mobile.Views
{
    public partial class MyTripsView : BaseContentPage, IView<MyTripsViewModel>
    {
        #region Private Fields

        private View noItemHeaderView;
        private MyTripsViewModel viewModel;
        private PropertyChangedEventHandler refreshingHandler;

        #endregion

        #region Properties

        private View noItemHeader
        {
            get => noItemHeaderView;
            set
            {
                // Assigning the same instance, or null when already null, returns early and raises
                // no property change.
                if (Equals(noItemHeaderView, value))
                    return;

                noItemHeaderView = value;
                this.OnPropertyChanged();
            }
        }

        public MyTripsViewModel ViewModel
        {
            get => viewModel;
            set
            {
                if (Equals(viewModel, value))
                    return;

                viewModel = value;
                this.OnPropertyChanged();
            }
        }

        #endregion

        #region Constructors

        public MyTripsView()
        {
            InitializeComponent();

            // Built once here; every later binding-context change hands this same instance to a
            // new converter.
            this.noItemHeader = new EmptyDataContent
            {
                DataType = EmptyDataContent.DataTypes.Trip,
                Message = Resource.Empty_TripList,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Only the current platform's container gets a handler, so the empty-state view
                // fills the visible list area after every resize.
                this.refreshContaineriOS.SizeChanged += (object a, EventArgs c) =>
                {
                    this.noItemHeader.HeightRequest = this.refreshContaineriOS.Height;
                };
            }
            else
            {
                this.refreshContainerAndroid.SizeChanged += (object a, EventArgs c) =>
                {
                    this.noItemHeader.HeightRequest = this.refreshContainerAndroid.Height;
                };
            }
        }

        #endregion

        #region Protected methods

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The handler leaves the previous view model, so a single one follows the current one.
            if (ViewModel != null)
            {
                // On the first call refreshingHandler is still null, and removing a null delegate
                // from an event does nothing.
                ViewModel.PropertyChanged -= refreshingHandler;
            }

            if (BindingContext != null)
            {
                // The subscription below dereferences ViewModel, so any non-null binding context
                // must be a MyTripsViewModel.
                ViewModel = BindingContext as MyTripsViewModel;

                if (Device.RuntimePlatform == Device.iOS)
                {
                    // The path is resolved against the binding context; the converter turns
                    // HasTrips into the header value, with the empty-state view available to it.
                    this.tripListiOS.SetBinding(ListView.HeaderProperty, new Binding
                    {
                        Path = "TripService.HasTrips",
                        Converter = new ShowListHeaderConverter(this.noItemHeader),
                    });
                }
                else 
                {
                    this.tripListAndroid.SetBinding(ListView.HeaderProperty, new Binding
                    {
                        Path = "TripService.HasTrips",
                        Converter = new ShowListHeaderConverter(this.noItemHeader),
                    });
                }

                // The spinner state is copied on the main thread because the view model may raise
                // the event from a background thread.
                ViewModel.PropertyChanged += refreshingHandler = (object s, PropertyChangedEventArgs ev) =>
                  {
                      // Every other property change is ignored.
                      if (ev.PropertyName == nameof(ViewModel.IsRefreshing))
                      {
                          Device.BeginInvokeOnMainThread(() =>
                          {
                              if (Device.RuntimePlatform == Device.iOS)
                              {
                                  // ViewModel is read when the main-thread action runs, so it
                                  // reflects the value at that moment rather than when the event
                                  // fired.
                                  this.refreshContaineriOS.IsRefreshing = ViewModel.IsRefreshing;
                              }
                              else
                              {
                                  this.refreshContainerAndroid.IsRefreshing = ViewModel.IsRefreshing;
                              }
                          });
                      }
                  };
            }
        }

        #endregion

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the page is not popped.
            return true;
        }
    }
}
