// Stands in for Google Play services tasks and Firebase (Messaging, Crashlytics): push tokens issued to the device, pushed messages, and the crash reports sent (kept for the host to read).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.App;

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    public class Task : Java.Lang.Object
    {
        internal Task(System.Threading.Tasks.Task<Java.Lang.Object> work) { Work = work; }

        internal System.Threading.Tasks.Task<Java.Lang.Object> Work { get; }

        // Throws when the task failed.
        public Java.Lang.Object Result => Work.Result;
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => task.Work.GetAwaiter();
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        readonly object sync = new object();
        string token;

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public Android.Gms.Tasks.Task DeleteToken()
        {
            lock (sync) token = null;
            return new Android.Gms.Tasks.Task(System.Threading.Tasks.Task.FromResult<Java.Lang.Object>(null));
        }

        // The device's registration token; Firebase issues a new one after the old was deleted.
        public Android.Gms.Tasks.Task GetToken()
        {
            lock (sync)
            {
                token ??= Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ":APA91b" + Guid.NewGuid().ToString("N");
                return new Android.Gms.Tasks.Task(System.Threading.Tasks.Task.FromResult<Java.Lang.Object>(new Java.Lang.String(token)));
            }
        }
    }

    // A message pushed to the device: its data payload.
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = data; }

        public IDictionary<string, string> Data { get; }
    }

    // Firebase starts the app's messaging service and hands it each message pushed to the device.
    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
            Console.WriteLine($"FirebaseMessagingService: message with {message.Data.Count} values received");
        }

        public virtual void OnNewToken(string token)
        {
            Console.WriteLine("FirebaseMessagingService: new token");
        }
    }
}

namespace Firebase.Crashlytics
{
    // What Crashlytics sends to its console: the user, the custom keys and the exceptions recorded.
    public class FirebaseCrashlytics : Java.Lang.Object
    {
        readonly Dictionary<string, string> customKeys = new Dictionary<string, string>();
        readonly List<Java.Lang.Throwable> reports = new List<Java.Lang.Throwable>();

        public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();

        public string UserId { get; private set; }

        public IReadOnlyDictionary<string, string> CustomKeys
        {
            get { lock (reports) return new Dictionary<string, string>(customKeys); }
        }

        public IReadOnlyList<Java.Lang.Throwable> Reports
        {
            get { lock (reports) return reports.ToArray(); }
        }

        public void SetUserId(string identifier) => UserId = identifier;

        public void SetCustomKey(string key, string value)
        {
            lock (reports) customKeys[key] = value;
        }

        public void RecordException(Java.Lang.Throwable throwable)
        {
            lock (reports) reports.Add(throwable);
        }
    }
}
