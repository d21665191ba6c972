// Stands in for the Amplitude Android SDK (Com.Amplitude.Api) and Org.Json: events are queued on the device and handed to Amplitude when
// uploaded; what Amplitude has received is kept for the host to read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        readonly string json;

        public JSONObject(string json) { this.json = json; }

        public override string ToString() => json;
    }
}

namespace Com.Amplitude.Api
{
    public static class Amplitude
    {
        public static AmplitudeClient Instance { get; } = new AmplitudeClient();
    }

    public class AmplitudeClient : Java.Lang.Object
    {
        readonly List<Event> pending = new List<Event>();
        readonly List<Event> received = new List<Event>();
        bool offline;

        public string ApiKey { get; private set; }
        public string UserId { get; private set; }
        public string DeviceId { get; private set; } = Guid.NewGuid().ToString();
        public bool IsOptedOut { get; private set; }
        public bool ForegroundTracking { get; private set; }
        // When the current session started, in milliseconds since 1970; -1 before the first session.
        public long SessionId { get; private set; } = -1;

        public IReadOnlyList<Event> Pending
        {
            get { lock (pending) return pending.ToList(); }
        }

        // The events Amplitude has received.
        public IReadOnlyList<Event> Received
        {
            get { lock (pending) return received.ToList(); }
        }

        public AmplitudeClient Initialize(Android.Content.Context context, string apiKey, string userId)
        {
            ApiKey = apiKey;
            UserId = userId ?? UserId;
            SessionId = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            return this;
        }

        public AmplitudeClient EnableForegroundTracking(Android.App.Application app)
        {
            ForegroundTracking = true;
            return this;
        }

        public AmplitudeClient SetUserId(string userId)
        {
            UserId = userId;
            return this;
        }

        public AmplitudeClient SetDeviceId(string deviceId)
        {
            DeviceId = deviceId;
            return this;
        }

        public AmplitudeClient SetOptOut(bool optOut)
        {
            IsOptedOut = optOut;
            return this;
        }

        public AmplitudeClient SetOffline(bool offline)
        {
            this.offline = offline;
            return this;
        }

        // Opted-out users log nothing; an event out of session does not extend the session.
        public void LogEvent(string eventType, Org.Json.JSONObject eventProperties, bool outOfSession)
        {
            if (IsOptedOut || ApiKey == null)
            {
                return;
            }
            lock (pending) pending.Add(new Event(eventType, eventProperties?.ToString(), UserId, DeviceId, outOfSession ? -1 : SessionId));
        }

        // Sends the queued events, unless the device is offline.
        public void UploadEvents()
        {
            lock (pending)
            {
                if (offline)
                {
                    return;
                }
                received.AddRange(pending);
                pending.Clear();
            }
        }

        public class Event
        {
            public Event(string eventType, string properties, string userId, string deviceId, long sessionId)
            {
                EventType = eventType;
                Properties = properties;
                UserId = userId;
                DeviceId = deviceId;
                SessionId = sessionId;
            }

            public string EventType { get; }
            public string Properties { get; }
            public string UserId { get; }
            public string DeviceId { get; }
            public long SessionId { get; }
        }
    }
}
