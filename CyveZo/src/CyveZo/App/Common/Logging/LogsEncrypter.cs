using System;
using System.Security.Cryptography;
using System.Text;

namespace CyveZo.App.Common.Logging
{
    /// <summary>
    /// Encrypts log lines with AES (CBC, PKCS7) under a key made from the given secret (SHA-256).
    /// Each line gets its own random IV and is written as Base64 "iv:ciphertext".
    /// </summary>
    public class LogsEncrypter
    {
        private readonly byte[] _key;

        public LogsEncrypter(byte[] secret)
        {
            if (secret == null)
                throw new ArgumentNullException(nameof(secret));
            _key = SHA256.HashData(secret);
        }

        public string Encrypt(string line)
        {
            using var aes = Aes.Create();
            aes.Key = _key;
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(line ?? string.Empty), aes.IV, PaddingMode.PKCS7);
            return Convert.ToBase64String(aes.IV) + ":" + Convert.ToBase64String(cipher);
        }

        public string Decrypt(string encryptedLine)
        {
            var parts = encryptedLine.Split(':');
            using var aes = Aes.Create();
            aes.Key = _key;
            var plain = aes.DecryptCbc(Convert.FromBase64String(parts[1]), Convert.FromBase64String(parts[0]), PaddingMode.PKCS7);
            return Encoding.UTF8.GetString(plain);
        }
    }
}
