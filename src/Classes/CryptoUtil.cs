/*
 * Encrypts a string with AES and returns the result as Base64 text. encryptViaAES decodes the
 * Base64 key and supplies a 16-byte IV, and EncryptStringToBytes_Aes writes the text through a
 * CryptoStream into memory. The key must decode to 16, 24 or 32 bytes, or setting it on the
 * provider throws.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Torritix.Services.PHome.Web.Classes
{
    public class CryptoUtil
    {
        public CryptoUtil()
        {
        }

        public static string encryptViaAES(string privateKey, string clientInfo)
        {
            Byte[] key = Convert.FromBase64String(privateKey);
            Byte[] encrypted, iv;
            // The length of 16 bytes matches the AES block size, which the IV length must equal.
            Byte[] initializationVector = new Byte[16];
            iv = initializationVector;
            encrypted = EncryptStringToBytes_Aes(clientInfo, key, iv);
            string encryptedValue = Convert.ToBase64String(encrypted);
            return encryptedValue;
        }

        private static byte[] EncryptStringToBytes_Aes(string clientInfo, byte[] Key, byte[] IV)
        {
            // Null or empty text and an empty key or IV are rejected before any cryptographic work
            // starts.
            if (clientInfo == null || clientInfo.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (Key == null || Key.Length <= 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length <= 0)
                throw new ArgumentNullException("Key");
            byte[] encrypted;

            using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // Disposing the writer flushes the CryptoStream and writes the final
                        // padded block. That is why the memory buffer is read only after this
                        // inner block closes.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(clientInfo);
                        }
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            return encrypted;
        }
    }
}
