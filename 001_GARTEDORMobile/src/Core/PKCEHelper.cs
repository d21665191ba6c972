using System;
using System.Security.Cryptography;
using System.Text;

namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// Proof Key for Code Exchange (RFC 7636) with the S256 method.
    /// </summary>
    public static class PKCEHelper
    {
        /// <summary>
        /// 32 random bytes, base64url-encoded: 43 characters.
        /// </summary>
        public static string CreateCodeVerifier()
        {
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            return Base64Url(bytes);
        }

        /// <summary>
        /// BASE64URL(SHA256(ASCII(verifier))).
        /// </summary>
        public static string CreateCodeChallenge(string verifier)
        {
            using (var sha256 = SHA256.Create())
                return Base64Url(sha256.ComputeHash(Encoding.ASCII.GetBytes(verifier)));
        }

        static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
