/*
 * Hashing and AES helpers, each offered for byte arrays and for strings; the AES overloads take a
 * password plus an optional salt, iteration count and VIKey.
 */
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace GARTEDOR.Mobile.Services
{
    public interface IEncryptionService
    {
        //derivating key
        byte[] GetMD5Hash(byte[] input,bool salt = false);
        string GetMD5Hash(string input, bool salt = false);
        /// <summary>
        /// The salt flag defaults to true here for SHA256 but to false for MD5, so omitting it
        /// passes a different value for each algorithm.
        /// </summary>
        byte[] GetSHA256Hash(byte[] input,bool salt = true);
        string GetSHA256Hash(string input, bool salt = true);

        //AES
        string AESEncrypt(string input, string password, string salt="", int iterations = 0, string VIKey = "");
        byte[] AESEncrypt(byte[] input, string password, byte[] salt = null, int iterations = 0, byte[] VIKey = null);

        string AESDecrypt(string input, string password, string salt="", int iterations = 0, string VIKey = "");
        byte[] AESDecrypt(byte[] input, string password, byte[] salt = null, int iterations = 0, byte[] VIKey = null);
    }
}
