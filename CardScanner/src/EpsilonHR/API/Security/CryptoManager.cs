using System.Security.Cryptography;
using System.Text;

namespace EpsilonHR.API.Security
{
    /// <summary>
    /// Reversible text cipher: AES-256-CBC with a key derived in code (PBKDF2) and a random IV
    /// written in front of the cipher text; the result is Base64.
    /// </summary>
    public static class CryptoManager
    {
        private static readonly byte[] Key = Rfc2898DeriveBytes.Pbkdf2("EpsilonHR.API.Security.CryptoManager",
            Encoding.UTF8.GetBytes("CardScanner.ApplicationPin"), 10000, HashAlgorithmName.SHA256, 32);

        public static string Encrypt(string plainText)
        {
            using var aes = Aes.Create();
            aes.Key = Key;
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
        }

        public static string Decrypt(string cipherText)
        {
            var data = Convert.FromBase64String(cipherText);
            using var aes = Aes.Create();
            aes.Key = Key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
        }
    }
}
