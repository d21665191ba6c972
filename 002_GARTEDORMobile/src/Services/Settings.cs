/*
 * Stores string preferences in one private shared-preferences file, optionally encrypting each
 * value with AES through the encryption service resolved from the app's Autofac container.
 * Encryption applies only while ShouldUseEncryption is set and EncryptionPassword is non-empty.
 * Set encrypts under the state at write time, while Get and All decrypt under the state at read
 * time. Values therefore read back as written only when both use the same setting and password.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Autofac;
using GARTEDOR.Mobile.Services;

[assembly: Xamarin.Forms.Dependency(typeof(Settings))]

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// The app's preferences, kept in Android's shared preferences. Changes are applied at once
    /// and Resync writes the store to disk.
    /// </summary>
    public class Settings : ISettings
    {
        readonly ISharedPreferences preferences = Android.App.Application.Context.GetSharedPreferences("GARTEDOR.Mobile.Settings", FileCreationMode.Private);

        public static void Initialize() => Xamarin.Forms.DependencyService.Register<ISettings, Settings>();

        /// <summary>
        /// Each stored value is cast to string, so the file must hold only strings. Keys stay as
        /// stored; only the values are decrypted, into a new copy.
        /// </summary>
        public ISettingsDictionary All => new Entries(preferences.All.ToDictionary(v => v.Key, v => Decrypt((string)v.Value)));

        public bool ShouldUseEncryption { get; set; }

        public string EncryptionPassword { get; set; }

        bool Encrypted => ShouldUseEncryption && !string.IsNullOrEmpty(EncryptionPassword);

        string Encrypt(string value) => Encrypted && value != null ? App.Container.Resolve<IEncryptionService>().AESEncrypt(value, EncryptionPassword) : value;

        string Decrypt(string value) => Encrypted && value != null ? App.Container.Resolve<IEncryptionService>().AESDecrypt(value, EncryptionPassword) : value;

        /// <summary>
        /// Contains is checked first, so a missing key returns defaultValue without going through
        /// Decrypt.
        /// </summary>
        public string Get(string key, string defaultValue = null) => preferences.Contains(key) ? Decrypt(preferences.GetString(key, null)) : defaultValue;

        /// <summary>
        /// A null value passes through Encrypt unchanged, and Android treats putting null as
        /// removing the key, so a later Get returns the default.
        /// </summary>
        public void Set(string key, string value) => preferences.Edit().PutString(key, Encrypt(value)).Apply();

        public void Remove(string key) => preferences.Edit().Remove(key).Apply();

        public void Clear() => preferences.Edit().Clear().Apply();

        /// <summary>
        /// Commit on an empty editor writes synchronously and blocks until the earlier Apply writes
        /// are on disk.
        /// </summary>
        public void Resync() => preferences.Edit().Commit();

        public bool Contains(string key) => preferences.Contains(key);

        /// <summary>
        /// A copy of the entries (001's SettingsDictionary can only be created there).
        /// </summary>
        class Entries : System.Collections.ObjectModel.ObservableDictionary<string, string>, ISettingsDictionary
        {
            public Entries(IDictionary<string, string> entries) : base(entries) { }
        }
    }
}
