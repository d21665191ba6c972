using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Hashes and AES-256-CBC on System.Security.Cryptography. Strings are UTF-8 going in and
    /// base64 coming out (ciphertexts and hashes alike).
    /// </summary>
    public class EncryptionService : IEncryptionService
    {
        /// <summary>
        /// Appended to the input of a salted hash.
        /// </summary>
        private static readonly byte[] HashSalt = Encoding.UTF8.GetBytes("GARTEDOR.Mobile");

        public byte[] GetMD5Hash(byte[] input, bool salt = false) => MD5.HashData(Salt(input, salt));

        public string GetMD5Hash(string input, bool salt = false) => Convert.ToBase64String(GetMD5Hash(Encoding.UTF8.GetBytes(input), salt));

        public byte[] GetSHA256Hash(byte[] input, bool salt = true) => SHA256.HashData(Salt(input, salt));

        public string GetSHA256Hash(string input, bool salt = true) => Convert.ToBase64String(GetSHA256Hash(Encoding.UTF8.GetBytes(input), salt));

        public string AESEncrypt(string input, string password, string salt = "", int iterations = 0, string VIKey = "") =>
            Convert.ToBase64String(AESEncrypt(Encoding.UTF8.GetBytes(input), password, Encoding.UTF8.GetBytes(salt), iterations, Encoding.UTF8.GetBytes(VIKey)));

        public byte[] AESEncrypt(byte[] input, string password, byte[] salt = null, int iterations = 0, byte[] VIKey = null)
        {
            using (var aes = CreateAes(password, salt, iterations, VIKey))
            {
                return aes.EncryptCbc(input, aes.IV);
            }
        }

        public string AESDecrypt(string input, string password, string salt = "", int iterations = 0, string VIKey = "") =>
            Encoding.UTF8.GetString(AESDecrypt(Convert.FromBase64String(input), password, Encoding.UTF8.GetBytes(salt), iterations, Encoding.UTF8.GetBytes(VIKey)));

        public byte[] AESDecrypt(byte[] input, string password, byte[] salt = null, int iterations = 0, byte[] VIKey = null)
        {
            using (var aes = CreateAes(password, salt, iterations, VIKey))
            {
                return aes.DecryptCbc(input, aes.IV);
            }
        }

        private static byte[] Salt(byte[] input, bool salt) => salt ? input.Concat(HashSalt).ToArray() : input;

        /// <summary>
        /// Key and IV are derived from the password with PBKDF2 (48 bytes: 32 of key, 16 of IV); a
        /// VIKey given by the caller replaces the derived IV.
        /// </summary>
        private static Aes CreateAes(string password, byte[] salt, int iterations, byte[] VIKey)
        {
            var derived = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt ?? Array.Empty<byte>(), iterations, HashAlgorithmName.SHA256, 48);
            var aes = Aes.Create();
            aes.Key = derived.Take(32).ToArray();
            aes.IV = VIKey != null && VIKey.Length > 0 ? VIKey : derived.Skip(32).ToArray();
            return aes;
        }
    }
}
