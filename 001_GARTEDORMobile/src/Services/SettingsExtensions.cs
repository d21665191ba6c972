/*
 * Setters write the value's JSON through ISettings.Set, and getters read it back through GetObject
 * into a nullable type, so that a missing key can fall through to the default.
 */
using System;
using Newtonsoft.Json;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Typed values over the strings of ISettings, each stored as its JSON text; a missing key
    /// reads as the default.
    /// </summary>
    public static class SettingsExtensions
    {
        /// <summary>
        /// Reading as bool? makes a missing key give null, which ?? replaces with defaultValue,
        /// while a stored false stays false.
        /// </summary>
        public static bool GetBool(this ISettings settings, string key, bool defaultValue) => settings.GetObject<bool?>(key) ?? defaultValue;

        public static void SetBool(this ISettings settings, string key, bool value) => settings.SetObject(key, value);

        public static int GetInt(this ISettings settings, string key, int defaultValue) => settings.GetObject<int?>(key) ?? defaultValue;

        public static void SetInt(this ISettings settings, string key, int value) => settings.SetObject(key, value);

        /// <summary>
        /// The default fills in for a missing key, so this yields a value whenever reading
        /// succeeds.
        /// </summary>
        public static DateTime? GetDateTime(this ISettings settings, string key, DateTime defaultValue) => settings.GetObject<DateTime?>(key) ?? defaultValue;

        public static void SetDateTime(this ISettings settings, string key, DateTime value) => settings.SetObject(key, value);

        public static T GetObject<T>(this ISettings settings, string key)
        {
            // When Get returns null, the result is default(T), which is null for a nullable or
            // reference type. Stored text that is not valid JSON for T makes DeserializeObject
            // throw.
            var json = settings.Get(key);
            return json == null ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }

        public static void SetObject(this ISettings settings, string key, object value) => settings.Set(key, JsonConvert.SerializeObject(value));
    }
}
