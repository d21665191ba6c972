/*
 * Implements IEncryptionService as a pass-through: each AES and hash overload ignores its
 * password, salt, iteration and key arguments and returns its input unchanged, so data passes
 * through encrypt and decrypt as plain text.
 */
namespace GARTEDOR.Mobile.Services.Mocks
{
    public class MockEncryptionService : IEncryptionService
    {
        public MockEncryptionService()
        {
        }

        public string AESDecrypt(string input, string password, string salt = "", int iterations = 0, string VIKey = "")
        {
            return input;
        }

        public byte[] AESDecrypt(byte[] input, string password, byte[] salt = null, int iterations = 0, byte[] VIKey = null)
        {
            return input;
        }

        public string AESEncrypt(string input, string password, string salt = "", int iterations = 0, string VIKey = "")
        {
            return input;
        }

        /// <summary>
        /// The byte-array overloads return the same array reference, so changing the result also
        /// changes the caller's input.
        /// </summary>
        public byte[] AESEncrypt(byte[] input, string password, byte[] salt = null, int iterations = 0, byte[] VIKey = null)
        {
            return input;
        }

        /// <summary>
        /// The hash overloads return the input itself, not a fixed-length digest: a 5-byte input
        /// comes back as the same 5 bytes, and a null input comes back as null.
        /// </summary>
        public byte[] GetMD5Hash(byte[] input, bool salt = false)
        {
            return input;
        }

        public string GetMD5Hash(string input, bool salt = false)
        {
            return input;
        }

        public byte[] GetSHA256Hash(byte[] input, bool salt = true)
        {
            return input;
        }

        public string GetSHA256Hash(string input, bool salt = true)
        {
            return input;
        }
    }
}
