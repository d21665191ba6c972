/*
 * Implements ISettings with no storage behind it: reading All, the encryption flag or the
 * password, and every key operation, throws NotSupportedException.
 */
using System;

namespace GARTEDOR.Mobile.Services.Mocks
{
    public class MockSettings : ISettings
    {
        public ISettingsDictionary All => throw new NotSupportedException();

        public bool ShouldUseEncryption { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public string EncryptionPassword { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Contains throws instead of returning false, so code that checks for a key before calling
        /// Get cannot use it to detect a missing setting.
        /// </summary>
        public bool Contains(string key)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The defaultValue is never returned, because Get throws even for a key that would be
        /// absent.
        /// </summary>
        public string Get(string key, string defaultValue = null)
        {
            throw new NotSupportedException();
        }

        public void Remove(string key)
        {
            throw new NotSupportedException();
        }

        public void Resync()
        {
            throw new NotSupportedException();
        }

        public void Set(string key, string value)
        {
            throw new NotSupportedException();
        }
    }
}
