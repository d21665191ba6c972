using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace GARTEDOR.Mobile.Core
{
    public static class Extensions
    {
        /// <summary>
        /// Separator of list values in a query, an encoded "|".
        /// </summary>
        const string WebListSeparator = "%7C";

        const string WithoutOldNavbarParameter = "oldNavbar=false";

        public static void VibrateFor(int milliseconds = 250)
        {
            Vibration.Vibrate(TimeSpan.FromMilliseconds(milliseconds));
        }

        public static bool KeyIsPresentAndNotNull(IDictionary<string, dynamic> dictionary, string key)
        {
            return dictionary.TryGetValue(key, out object value) && value != null;
        }

        /// <summary>
        /// Adds the parameter that asks the web portal to leave out its old navigation bar; it is
        /// appended to the last query of the address, which may sit in the '#' route.
        /// </summary>
        public static string GetUrlWithoutOldNavbar(this string url)
        {
            return url + (url.Contains("?") ? "&" : "?") + WithoutOldNavbarParameter;
        }

        /// <summary>
        /// The last two labels of a host name ("api.example.com" gives "example.com"); an IP
        /// address is its own base domain.
        /// </summary>
        public static string GetBaseDomain(this Uri uri)
        {
            if (uri.HostNameType != UriHostNameType.Dns)
                return uri.Host;
            var labels = uri.Host.Split('.');
            return labels.Length <= 2 ? uri.Host : labels[labels.Length - 2] + "." + labels[labels.Length - 1];
        }

        /// <summary>
        /// The values' names joined by an encoded "|", for a query that is sent unescaped.
        /// </summary>
        public static string ListToWebString<T>(this List<T> list)
        {
            return string.Join(WebListSeparator, list);
        }

        /// <summary>
        /// Starts the unstarted tasks in order, never more than maxParallel at a time, and completes
        /// when all have completed.
        /// </summary>
        public static async Task StartAndWaitAllThrottledAsync(this IEnumerable<Task> tasks, int maxParallel)
        {
            using (var throttler = new SemaphoreSlim(maxParallel))
            {
                var running = new List<Task>();
                foreach (var task in tasks)
                {
                    await throttler.WaitAsync();
                    running.Add(task.ContinueWith(t => throttler.Release()));
                    task.Start();
                }
                await Task.WhenAll(running);
            }
        }

        /// <summary>
        /// Declared on IList so that it does not clash with Xamarin.Forms.Internals' IEnumerable
        /// ForEach.
        /// </summary>
        public static void ForEach<T>(this IList<T> list, Action<T> action)
        {
            foreach (var item in list)
                action(item);
        }
    }
}
