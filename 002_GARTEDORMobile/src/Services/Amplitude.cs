/*
 * Implements IAmplitude by forwarding each member to the Amplitude SDK's shared client. It is
 * registered with the Xamarin.Forms DependencyService. Register must run before Initialize,
 * because Initialize hands the stored activity to the SDK.
 */
using System;
using Android.App;
using Com.Amplitude.Api;
using GARTEDOR.Mobile.Services;
using Newtonsoft.Json;
using Org.Json;

[assembly: Xamarin.Forms.Dependency(typeof(GARTEDOR.Mobile.Services.Amplitude))]

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Analytics through the Amplitude Android SDK. Register gives it the activity whose
    /// application it tracks once initialised.
    /// </summary>
    public class Amplitude : IAmplitude
    {
        /// <summary>
        /// This field is shared by every instance the DependencyService creates. It stays null
        /// until Register is called, and Initialize dereferences it.
        /// </summary>
        static Activity activity;

        static AmplitudeClient Client => Com.Amplitude.Api.Amplitude.Instance;

        public static void Register(Activity activity) => Amplitude.activity = activity;

        public string UserId
        {
            get => Client.UserId;
            set => Client.SetUserId(value);
        }

        public string DeviceId
        {
            get => Client.DeviceId;
            set => Client.SetDeviceId(value);
        }

        public bool OptOut
        {
            get => Client.IsOptedOut;
            set => Client.SetOptOut(value);
        }

        /// <summary>
        /// Write-only, with no getter, so the current offline state cannot be read back through
        /// this class.
        /// </summary>
        public bool Offline
        {
            set => Client.SetOffline(value);
        }

        public long SessionId => Client.SessionId;

        /// <summary>
        /// Foreground tracking is enabled on the activity's Application, so the SDK follows the app
        /// moving into and out of the foreground for its sessions.
        /// </summary>
        public void Initialize(string apiKey, string userId = null) => Client.Initialize(activity, apiKey, userId).EnableForegroundTracking(activity.Application);

        /// <summary>
        /// The properties go to Amplitude as the JSON object they serialize to.
        /// </summary>
        public void LogEvent(string eventType, object properties = null, bool outOfSession = false) =>
            Client.LogEvent(eventType, properties == null ? null : new JSONObject(JsonConvert.SerializeObject(properties)), outOfSession);

        public void UploadEvents() => Client.UploadEvents();

        /// <summary>
        /// Writes the number of events in the client's Pending collection to the console.
        /// </summary>
        public void PrintEventsCount() => Console.WriteLine($"Amplitude: {Client.Pending.Count} events waiting for upload");
    }
}
