/*
 * Shows a timed banner toast over the page the user is looking at, and wraps an IDialogService in
 * shorthand and task-returning calls. ShowBannerToast finds the visible page through SetController
 * and takes its root Grid. It lays a full-size overlay Grid on top and animates a coloured banner
 * in and out on the main thread. A static flag held under syncLock turns away a second toast while
 * one is being built. The dialog helpers fill a config object and pass it to the service, and the
 * Async variants complete a TaskCompletionSource from the config's callback, so their task
 * finishes only when the user answers.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.Views.Assets;
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Dialogs {

    public static class Extensions {

        /// <summary>
        /// Guards every read and write of isBuilding.
        /// </summary>
        private static object syncLock = new object();
        /// <summary>
        /// Used when the caller passes no duration, so a default toast stays fully shown for 2000
        /// ms.
        /// </summary>
        private static TimeSpan defaultDuration = TimeSpan.FromSeconds(2);
        /// <summary>
        /// True while a toast is being assembled; a call that arrives in that window returns at
        /// once and shows nothing.
        /// </summary>
        private static bool isBuilding;

        /// <summary>
        /// duration defaults to a zero TimeSpan, which stands for the two-second default.
        /// </summary>
        public static async Task ShowBannerToast(String message, TimeSpan duration = new TimeSpan(), ToastTypes messageType = ToastTypes.Info) {

            TimeSpan activeDuration = duration;
            // The check and the set happen under one lock, so two callers cannot both get past it.
            lock (syncLock) {
                if (isBuilding) {
                    return;
                }
                isBuilding = true;
            }

            try {

                //Default banner toast duration
                    if (activeDuration == new TimeSpan()) {
                        // Zero means no duration was given, so a call such as
                        // ShowBannerToast("Saved") ends up waiting 2000 ms below.
                        activeDuration = defaultDuration;
                    }

                    var rootGrid = new Grid();
                    Page currentController = null;
                    Page currentPage;
                    // The visible page is the selected tab or the current page of the navigation
                    // page; any other MainPage type makes the cast yield null, and the exception
                    // goes to the catch block.
                    if (Application.Current.MainPage is TabbedPage) {
                        currentPage = (Application.Current.MainPage as TabbedPage).CurrentPage;
                    } else {
                        currentPage = (Application.Current.MainPage as NavigationPage).CurrentPage;
                    }

                    // Prefers the top modal page over the navigation stack, so the toast appears
                    // on whatever page is in front.
                    SetController(ref currentController, currentPage);

                    // The banner needs a Grid to attach to: either the Grid inside a ScrollView,
                    // or the page content itself, which is then cast to Grid.
                    if ((currentController as ContentPage)?.Content is ScrollView) {
                        rootGrid = ((currentController as ContentPage).Content as ScrollView).Content as Grid;
                    } else {
                        rootGrid = (Grid)(currentController as ContentPage).Content;
                    }


                    Grid overlayGrid = new Grid {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    // Spanning every row and column makes the overlay cover the whole root grid;
                    // Math.Max gives a span of 1 for a grid with no row or column definitions.
                    Grid.SetRowSpan(overlayGrid, Math.Max(1, rootGrid.RowDefinitions.Count));
                    Grid.SetColumnSpan(overlayGrid, Math.Max(1, rootGrid.ColumnDefinitions.Count));
                    rootGrid.Children.Add(overlayGrid);

                    var messageTextBanner = new FontLabel {
                        Text = message,
                        TextColor = Color.White,
                        Margin = new Thickness(15, 0),
                        WidthRequest = 340,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                    };

                    // Bound as a dynamic resource, so the size follows the application resource
                    // named ListSecondaryLabelFont.
                    messageTextBanner.SetDynamicResource(FontLabel.FontSizeProperty, nameof(CustomFonts.ListSecondaryLabelFont));


                    // 72 is both the banner height and the distance it slides in the animation
                    // below.
                    var cellBackground = new StackLayout {
                        HeightRequest = 72,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children = {
                            messageTextBanner
                        }
                    };

                    // Error and Success take their colours from application resources; Info uses a
                    // fixed slate colour.
                    switch (messageType) {
                        case ToastTypes.Error:
                            cellBackground.BackgroundColor = (Color)Application.Current.Resources["GARTEDORRedColor"];
                            break;
                        case ToastTypes.Success:
                            cellBackground.BackgroundColor = (Color)Application.Current.Resources["GARTEDORGreenColor"];
                            break;
                        case ToastTypes.Info:
                            cellBackground.BackgroundColor = Color.FromHex("#3C4B55");
                            break;
                    }

                    // Runs on the UI thread. The method returns before this finishes, so
                    // isBuilding is cleared as soon as the banner is scheduled, not when it
                    // disappears.
                    Device.BeginInvokeOnMainThread(async () => {
                        overlayGrid.Children.Add(cellBackground);
                        // A zero-length move places the banner 72 units down, below its resting
                        // place, before it slides up over 400 ms.
                        await cellBackground.TranslateTo(0,72,0);
                        await cellBackground.TranslateTo(0, 0, 400, Easing.CubicOut);
                        // Keeps the banner fully shown for the requested time, for example 2000 ms
                        // by default.
                        await Task.Delay(int.Parse(activeDuration.TotalMilliseconds.ToString()));
                        await cellBackground.TranslateTo(0, 72, 225, Easing.CubicIn);
                        // Removing the overlay from the root grid removes the banner with it.
                        rootGrid.Children.Remove(overlayGrid);
                        cellBackground = null;
                        overlayGrid = null;
                    });
                } catch (Exception e) {
                    // Failures while locating the page or grid are logged and not thrown to the
                    // caller.
                    App.LogNativeError("Extensions.ShowBannerToast", e);
                }
 finally {
                // Releases the flag even after an exception, so later toasts are not blocked.
                lock (syncLock) {
                    isBuilding = false;
                }
            }
        }

        /// <summary>
        /// Turns the params array into the list that the config expects.
        /// </summary>
        public static void ActionSheet (this IDialogService dialogs, string title = null, params ActionSheetOption[] options) => dialogs.ActionSheet(new ActionSheetConfig {
                Title = title,
                Options = options.ToList()
            });


        public static void Alert(this IDialogService dialogs, string message, string title = null, string okText = "OK", Action onOk = null) => dialogs.Alert(new AlertConfig {
            Message = message,
            Title = title,
            OkText = okText,
            OnOk = onOk
        });


        /// <summary>
        /// The task completes when the OK callback runs, that is, when the alert is dismissed.
        /// </summary>
        public static Task AlertAsync(this IDialogService dialogs, string message, string title = null, string okText = "OK") {
            var tcs = new TaskCompletionSource<object>();
            dialogs.Alert(message, title, okText, () => tcs.SetResult(null));
            return tcs.Task;
        }


        public static Task AlertAsync(this IDialogService dialogs, AlertConfig config) {
            var tcs = new TaskCompletionSource<object>();
            // Replaces any OnOk already set on the caller's config.
            config.OnOk = () => tcs.SetResult(null);
            dialogs.Alert(config);
            return tcs.Task;
        }


        public static void Confirm(this IDialogService dialogs,
            string message,
            Action<bool> onConfirm,
            string title = null,
            string okText = "OK",
            string cancelText = "Cancel") => dialogs.Confirm(new ConfirmConfig {
                CancelText = cancelText,
                Message = message,
                OkText = okText,
                OnConfirm = onConfirm,
                Title = title
            });


        public static Task<bool> ConfirmAsync(this IDialogService dialogs,
            string message,
            string title = null,
            string okText = "OK",
            string cancelText = "Cancel") {
            var tcs = new TaskCompletionSource<bool>();
            // tcs.SetResult is passed as the Action<bool>, so the task's value is the choice the
            // service reports.
            dialogs.Confirm(message, tcs.SetResult, title, okText, cancelText);
            return tcs.Task;
        }


        public static Task<bool> ConfirmAsync(this IDialogService dialogs, ConfirmConfig config) {
            var tcs = new TaskCompletionSource<bool>();
            // Overwrites any OnConfirm already set on the config.
            config.OnConfirm = tcs.SetResult;
            dialogs.Confirm(config);
            return tcs.Task;
        }


        public static void Prompt(this IDialogService dialogs,
            string message,
            Action<PromptResult> onResult,
            string title = null,
            string okText = "OK",
            string cancelText = "Cancel",
            string placeholder = null,
            bool secure = false) => dialogs.Prompt(new PromptConfig {
                CancelText = cancelText,
                Message = message,
                OkText = okText,
                OnResult = onResult,
                Title = title,
                Placeholder = placeholder,
                IsSecure = secure
            });


        public static Task<PromptResult> PromptAsync(this IDialogService dialogs,
            string message,
            string title = null,
            string okText = "OK",
            string cancelText = "Cancel",
            string placeholder = "",
            bool secure = false
        ) {
            var tcs = new TaskCompletionSource<PromptResult>();
            // Completes with the PromptResult the service hands back; placeholder defaults to an
            // empty string here but to null in Prompt.
            dialogs.Prompt(message, tcs.SetResult, title, okText, cancelText, placeholder, secure);
            return tcs.Task;
        }


        public static Task<PromptResult> PromptAsync(this IDialogService dialogs, PromptConfig config) {
            var tcs = new TaskCompletionSource<PromptResult>();
            // Overwrites any OnResult already set on the config.
            config.OnResult = tcs.SetResult;
            dialogs.Prompt(config);
            return tcs.Task;
        }


        /// <summary>
        /// Shows an indeterminate progress dialog; Progress below differs only in setting
        /// IsDeterministic to true.
        /// </summary>
        public static IProgressDialog Loading(this IDialogService dialogs,
            string title = null,
            Action onCancel = null,
            string cancelText = "Cancel",
            bool show = true)
                => dialogs.Progress(new ProgressConfig {
                    Title = title,
                    AutoShow = show,
                    CancelText = cancelText,
                    IsDeterministic = false,
                    OnCancel = onCancel
                });


        public static IProgressDialog Progress(this IDialogService dialogs,
            string title = null,
            Action onCancel = null,
            string cancelText = "Cancel",
            bool show = true)
                => dialogs.Progress(new ProgressConfig {
                    Title = title,
                    AutoShow = show,
                    CancelText = cancelText,
                    IsDeterministic = true,
                    OnCancel = onCancel
                });

        /// <summary>
        /// Writes through ref the top modal page if one is open, else the last page of the
        /// navigation stack, which is null when that stack is empty.
        /// </summary>
        static void SetController(ref Page controller, Page currentPage) {

            if (currentPage.Navigation.ModalStack.Any()) {
                controller = currentPage.Navigation.ModalStack.LastOrDefault();
            } else {
                controller = currentPage.Navigation.NavigationStack.LastOrDefault();
            }
        }

    }
}
