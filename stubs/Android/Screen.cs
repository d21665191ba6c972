// Stands in for what the device shows outside the app's pages (Android.App dialogs, the status bar, the launcher, other apps), kept for the host to read; a dialog stays open until the host taps one of its buttons, as a user would.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.App
{
    public static class DeviceScreen
    {
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly List<string> toasts = new List<string>();
        static readonly List<Intent> openedApps = new List<Intent>();
        static bool keyboardVisible;

        internal static IWindowManager WindowManager { get; } = new WindowManagerImpl();

        // The activity in front.
        public static Activity Activity { get; internal set; }

        // Open dialogs, the newest last.
        public static IReadOnlyList<Dialog> Dialogs
        {
            get { lock (dialogs) return dialogs.ToList(); }
        }

        public static IReadOnlyList<string> Toasts
        {
            get { lock (toasts) return toasts.ToList(); }
        }

        // Intents that opened another app over this one, such as a browser tab; the newest last.
        public static IReadOnlyList<Intent> OpenedApps
        {
            get { lock (openedApps) return openedApps.ToList(); }
        }

        public static Notification[] Notifications => ((NotificationManager)Application.Context?.GetSystemService(Context.NotificationService))?.GetActiveNotifications() ?? new Notification[0];

        // The number on the app's launcher icon.
        public static int Badge { get; internal set; }

        // The soft keyboard; apps hear of it through KeyboardVisibilityEvent.
        public static bool KeyboardVisible
        {
            get => keyboardVisible;
            set
            {
                keyboardVisible = value;
                KeyboardVisibilityChanged?.Invoke(value);
            }
        }

        internal static event Action<bool> KeyboardVisibilityChanged;

        internal static void Show(Dialog dialog)
        {
            lock (dialogs) dialogs.Add(dialog);
        }

        internal static void Dismiss(Dialog dialog)
        {
            lock (dialogs) dialogs.Remove(dialog);
        }

        internal static void ShowToast(string text)
        {
            lock (toasts) toasts.Add(text);
        }

        internal static void Open(Intent intent)
        {
            lock (openedApps) openedApps.Add(intent);
        }

        class WindowManagerImpl : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }
    }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public Context Context { get; }

        public bool IsShowing => DeviceScreen.Dialogs.Contains(this);

        public void Show() => DeviceScreen.Show(this);

        public void Dismiss() => DeviceScreen.Dismiss(this);
    }

    public enum DialogButtonType { Negative = -2, Positive = -1 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        // The button (DialogButtonType) or the index of the list item tapped.
        public int Which { get; }
    }

    public class AlertDialog : Dialog
    {
        readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();
        EventHandler<DialogClickEventArgs> itemHandler;

        protected AlertDialog(Context context) : base(context) { }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string[] Items { get; private set; }
        public View View { get; private set; }

        public IReadOnlyDictionary<DialogButtonType, string> Buttons => buttons.ToDictionary(b => b.Key, b => b.Value.Text);

        public void SetTitle(string title) => Title = title;

        public void SetMessage(string message) => Message = message;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => buttons[(DialogButtonType)whichButton] = (text, handler);

        // The user taps a button: the dialog closes and the app hears of it.
        public void Tap(DialogButtonType button)
        {
            Dismiss();
            buttons[button].Handler?.Invoke(this, new DialogClickEventArgs((int)button));
        }

        // The user taps an item of the list.
        public void TapItem(int index)
        {
            Dismiss();
            itemHandler?.Invoke(this, new DialogClickEventArgs(index));
        }

        public class Builder
        {
            readonly AlertDialog dialog;

            public Builder(Context context) { dialog = new AlertDialog(context); }

            public Builder SetTitle(string title)
            {
                dialog.SetTitle(title);
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.SetMessage(message);
                return this;
            }

            public Builder SetView(View view)
            {
                dialog.View = view;
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Items = items;
                dialog.itemHandler = handler;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.SetButton((int)DialogButtonType.Positive, text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.SetButton((int)DialogButtonType.Negative, text, handler);
                return this;
            }

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }

    // A dialog with a spinner, or a bar filled to Progress of Max when not Indeterminate.
    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public bool Indeterminate { get; set; } = true;
        public int Max { get; set; } = 100;
        public int Progress { get; set; }
    }
}
