using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Melretro.CoreServices.Helpers
{
    /// <summary>
    /// Reversible encryption of stored secrets (connection and e-mail passwords, the token signing key):
    /// AES-256-CBC under the service's built-in key, a random IV in front of the cipher text, all in Base64.
    /// </summary>
    public static class EncryptionHelper
    {
        private static readonly byte[] Key = new Rfc2898DeriveBytes("Melretro.CoreServices.QuickCrypt",
            Encoding.ASCII.GetBytes("CoreServicesSalt"), 1000).GetBytes(32);

        /// <summary>Encrypts text; null stays null.</summary>
        public static string QuickEncrypt(string plainText)
        {
            if (plainText == null)
                return null;
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(bytes, 0, bytes.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>Decrypts what QuickEncrypt gave; null stays null. Other text throws a CryptographicException or FormatException.</summary>
        public static string QuickDecrypt(string encryptedText)
        {
            if (encryptedText == null)
                return null;
            byte[] data = Convert.FromBase64String(encryptedText);
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                if (data.Length < aes.IV.Length)
                    throw new CryptographicException("The encrypted text is too short.");
                byte[] iv = new byte[aes.IV.Length];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
