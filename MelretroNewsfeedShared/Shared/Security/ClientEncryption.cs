using System;
using System.Security.Cryptography;
using System.Text;

namespace Melretro.Newsfeed.Shared.Security
{
    /// <summary>
    /// Encrypts what a client sends the Newsfeed platform (such as a password) with the RSA public key
    /// the platform hands out (an RSA key in XML form); only the holder of the private key reads it.
    /// </summary>
    public static class ClientEncryption
    {
        public static byte[] EncryptString(string publicKey, string value)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKey);
                return rsa.Encrypt(Encoding.UTF8.GetBytes(value ?? String.Empty), false);
            }
        }

        /// <summary>
        /// Decrypts a value encrypted with <see cref="EncryptString"/>; the key must hold the private part
        /// of the key pair, or a CryptographicException is thrown.
        /// </summary>
        public static string DecryptString(string key, byte[] value)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(key);
                if (rsa.PublicOnly)
                    throw new CryptographicException("A public key cannot decrypt; the private key is needed.");
                return Encoding.UTF8.GetString(rsa.Decrypt(value, false));
            }
        }
    }
}
