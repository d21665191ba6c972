/*
 * Shows alerts, confirmations, action sheets, prompts, progress dialogs, a loading dialog and
 * toasts as native Android views. Each is built on whichever activity CrossCurrentActivity reports
 * at the moment of the call. Results come back only through the config callbacks, which run when a
 * button or item is tapped; a dialog closed any other way calls none of them. One shared loading
 * dialog is kept in a field, so ShowLoading replaces it and HideLoading closes it. Progress
 * instead returns its own DeviceProgress wrapper, which the caller then owns.
 */
using System;
using System.Linq;
using Android.App;
using Android.Widget;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Services;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(DialogService))]

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Shows the app's dialogs as Android dialogs over the current activity. Each call returns at
    /// once; the config's callback runs when the user taps a button.
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// The loading dialog ShowLoading last opened, or null; Progress dialogs are never stored
        /// here.
        /// </summary>
        ProgressDialog loading;

        /// <summary>
        /// Read on every call, so each dialog attaches to the activity that is current at that
        /// moment.
        /// </summary>
        static Activity Activity => CrossCurrentActivity.Current.Activity;

        public static void Initialize() => Xamarin.Forms.DependencyService.Register<IDialogService, DialogService>();

        public void Alert(AlertConfig config)
        {
            new AlertDialog.Builder(Activity)
                .SetTitle(config.Title)
                .SetMessage(config.Message)
                .SetPositiveButton(config.OkText, (s, e) => config.OnOk?.Invoke())
                .Show();
        }

        public void Confirm(ConfirmConfig config)
        {
            new AlertDialog.Builder(Activity)
                .SetTitle(config.Title)
                .SetMessage(config.Message)
                .SetPositiveButton(config.OkText, (s, e) => config.OnConfirm?.Invoke(true))
                .SetNegativeButton(config.CancelText, (s, e) => config.OnConfirm?.Invoke(false))
                .Show();
        }

        public void ActionSheet(ActionSheetConfig config)
        {
            new AlertDialog.Builder(Activity)
                .SetTitle(config.Title)
                .SetItems(config.Options.Select(o => o.Text).ToArray(), (s, e) => config.Options[e.Which].Action?.Invoke())
                .Show();
        }

        /// <summary>
        /// An Android list shows long option texts in full, wrapped, so this is the same list.
        /// </summary>
        public void DecriptiveActionSheet(ActionSheetConfig config) => ActionSheet(config);

        public void Prompt(PromptConfig config)
        {
            // The field is read only when a button is tapped, so both results carry the text typed
            // so far, including on cancel.
            var input = new EditText(Activity) { Hint = config.Placeholder, IsPassword = config.IsSecure };
            new AlertDialog.Builder(Activity)
                .SetTitle(config.Title)
                .SetMessage(config.Message)
                .SetView(input)
                .SetPositiveButton(config.OkText, (s, e) => config.OnResult?.Invoke(new PromptResult { Ok = true, Text = input.Text }))
                .SetNegativeButton(config.CancelText, (s, e) => config.OnResult?.Invoke(new PromptResult { Ok = false, Text = input.Text }))
                .Show();
        }

        public IProgressDialog Progress(ProgressConfig config)
        {
            // When IsDeterministic is false the dialog shows an indeterminate spinner, with no
            // percentage.
            var progress = new DeviceProgress(new ProgressDialog(Activity) { Indeterminate = !config.IsDeterministic }) { Title = config.Title };
            if (config.OnCancel != null)
            {
                progress.SetCancel(config.OnCancel, config.CancelText);
            }
            if (config.AutoShow)
            {
                progress.Show();
            }
            return progress;
        }

        public void ShowLoading(string title = "Loading")
        {
            // Closing any earlier loading dialog first keeps at most one open; calling this twice
            // leaves only the second.
            HideLoading();
            loading = new ProgressDialog(Activity);
            loading.SetTitle(title);
            loading.Show();
        }

        public void HideLoading()
        {
            loading?.Dismiss();
            loading = null;
        }

        /// <summary>
        /// A toast lasts 2 s (short) or 3.5 s (long); the longer timeouts get the long one. Android
        /// toasts take no taps, so onClick is not called.
        /// </summary>
        public void Toast(string message, int timeoutSeconds = 3, Action onClick = null)
        {
            // For example, the default of 3, or any value above 2, gives Long; 2 or less gives
            // Short.
            Android.Widget.Toast.MakeText(Activity, message, timeoutSeconds > 2 ? ToastLength.Long : ToastLength.Short).Show();
        }

        class DeviceProgress : IProgressDialog
        {
            readonly ProgressDialog dialog;

            public DeviceProgress(ProgressDialog dialog) { this.dialog = dialog; }

            public string Title
            {
                get => dialog.Title;
                set => dialog.SetTitle(value);
            }

            public int PercentComplete
            {
                get => dialog.Progress;
                // Clamped to 0 through 100, so 150 becomes 100 and -5 becomes 0.
                set => dialog.Progress = Math.Max(0, Math.Min(100, value));
            }

            public bool IsDeterministic
            {
                get => !dialog.Indeterminate;
                set => dialog.Indeterminate = !value;
            }

            public bool IsShowing => dialog.IsShowing;

            public void SetCancel(Action onCancel, string cancelText = "Cancel") =>
                dialog.SetButton((int)DialogButtonType.Negative, cancelText, (s, e) => onCancel());

            public void Show() => dialog.Show();

            public void Hide() => dialog.Dismiss();

            /// <summary>
            /// Disposing dismisses the dialog, so a using block closes it when the block ends.
            /// </summary>
            public void Dispose() => Hide();
        }
    }
}
