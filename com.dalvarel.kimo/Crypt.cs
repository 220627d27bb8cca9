/*
 * Provides two static string helpers that share no state. encrypt ASCII-encodes the text, encrypts
 * it with a freshly generated key and IV in CFB mode, and returns one Base64 string of key, IV and
 * ciphertext. md5 returns the lowercase hex MD5 digest of the UTF-8 bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace com.dalvarel.kimo
{
    class Crypt
    {
        internal static string encrypt(string plainText)
        {
            byte[] plainTextBytes = new byte[plainText.Length];
            // ASCII gives one byte per character, so exactly Length bytes are copied.
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(plainText), 0, plainTextBytes, 0, plainText.Length);

            SymmetricAlgorithm crypt = System.Security.Cryptography.SymmetricAlgorithm.Create();
            MemoryStream memoryStream = new MemoryStream();
            crypt.Mode = CipherMode.CFB;
            crypt.BlockSize = 128;
            crypt.FeedbackSize = 128;
            crypt.KeySize = 192;
            crypt.GenerateIV();
            // A new key and IV are made on every call, so the same input gives different output
            // each time.
            crypt.GenerateKey();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, crypt.CreateEncryptor(crypt.Key, crypt.IV), CryptoStreamMode.Write);
            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
            // Closing flushes the final block into memoryStream before ToArray reads it.
            cryptoStream.Close();

            byte[] encryptedData = memoryStream.ToArray();

            // With 192-bit keys and 128-bit blocks, the key fills bytes 0–23, the IV bytes 24–39,
            // and the ciphertext starts at byte 40.
            byte[] result = new byte[encryptedData.Length + crypt.IV.Length + crypt.Key.Length];
            Buffer.BlockCopy(crypt.Key, 0, result, 0, crypt.Key.Length);
            Buffer.BlockCopy(crypt.IV, 0, result, crypt.Key.Length, crypt.IV.Length);
            Buffer.BlockCopy(encryptedData, 0, result, crypt.Key.Length + crypt.IV.Length, encryptedData.Length);

            // Only '/' is swapped for '-'; any reader must swap it back before Base64 decoding.
            return Convert.ToBase64String(result).Replace("/", "-");
        }

        /// <summary>
        /// Return md5 hashed value of given raw text
        /// </summary>
        internal static string md5(string plainText)
        {

            using (MD5 md5Hash = MD5.Create())
            {
                byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(plainText));
                StringBuilder sBuilder = new StringBuilder();
                for (int i = 0; i < data.Length; i++)
                {
                    // "x2" writes two lowercase hex digits per byte, so the 16-byte digest becomes
                    // 32 characters.
                    sBuilder.Append(data[i].ToString("x2"));
                }

                return sBuilder.ToString();
            }
        }
    }
}
