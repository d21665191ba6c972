// Launches the app as Android does when the user taps its icon or opens a link into it: builds the intent, creates MainActivity through
// Instrumentation, creates and resumes it, then prints what is on screen once the start has settled, and ends.
// Usage: dotnet run --project examples/Launch [-- [--data <folder>] [<uri>]]   (the app's data folder is HOME unless --data names one)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using GARTEDOR.Mobile.Droid;
using Xamarin.Forms;
using XApplication = Xamarin.Forms.Application;

var arguments = new Queue<string>(args);
string uri = null;
while (arguments.Count > 0)
{
    var argument = arguments.Dequeue();
    if (argument == "--data")
    {
        Environment.SetEnvironmentVariable("HOME", System.IO.Path.GetFullPath(arguments.Dequeue()));
    }
    else
    {
        uri = argument;
    }
}

var intent = uri == null ? new Intent(Intent.ActionMain) : new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri));
if (uri == null)
{
    intent.Categories.Add(Intent.CategoryLauncher);
}

var instrumentation = new Instrumentation();
var activity = instrumentation.NewActivity(typeof(MainActivity), intent);
instrumentation.CallActivityOnCreate(activity, null);
instrumentation.CallActivityOnResume(activity);

// The app chooses its first page in the background: wait until the screen has stayed the same for 2 s (30 s at most).
string screen = null;
var stable = 0;
for (var waited = 0; waited < 300 && stable < 20; waited++)
{
    Thread.Sleep(100);
    var now = Describe();
    stable = now == screen ? stable + 1 : 0;
    screen = now;
}
Console.WriteLine(screen);
return 0;

static string Describe()
{
    var lines = new List<string>();
    var app = XApplication.Current;
    lines.Add("Page: " + (app?.MainPage == null ? "(none)" : Name(app.MainPage)));
    lines.AddRange(app?.NavigationProxy.ModalStack.Select(page => "Modal page: " + Name(page)) ?? Enumerable.Empty<string>());
    lines.AddRange(DeviceScreen.Dialogs.OfType<AlertDialog>().Select(dialog =>
        $"Dialog: \"{dialog.Title}\" \"{dialog.Message}\" [{string.Join(", ", dialog.Buttons.Values)}]"));
    lines.AddRange(DeviceScreen.Toasts.Select(toast => $"Toast: \"{toast}\""));
    lines.AddRange(DeviceScreen.OpenedApps.Select(opened => $"Opened: {opened.Data}"));
    return string.Join(Environment.NewLine, lines);
}

// A page by its type and title, with the page a navigation or tabbed page shows.
static string Name(Page page)
{
    var name = $"{page.GetType().FullName} \"{page.Title}\"";
    return page is IPageContainer<Page> container && container.CurrentPage != null ? $"{name} > {Name(container.CurrentPage)}" : name;
}
