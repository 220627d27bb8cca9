/*
 * Holds two independent string helpers. encrypt encrypts ASCII text under a key and IV generated
 * for each call and returns them together with the ciphertext as one Base64 string. md5 returns
 * the lowercase hex MD5 digest of the UTF-8 text.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;


namespace com.dalvarel.spellchecker
{
    class Crypt
    {
        /// <summary>
        /// encrypt plain text
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        internal static string encrypt(string plainText)
        {
            // The ASCII encoder replaces non-ASCII characters with '?', one byte per char, so such
            // text cannot come back unchanged.
            byte[] toBeEncrypted = new byte[plainText.Length];
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(plainText), 0, toBeEncrypted, 0, plainText.Length);

         SymmetricAlgorithm RijndaelAlg = SymmetricAlgorithm.Create();
            MemoryStream memoryStream = new MemoryStream();

            RijndaelAlg.Mode = CipherMode.CFB;
            RijndaelAlg.BlockSize = 128;
            RijndaelAlg.FeedbackSize = 128;
            RijndaelAlg.KeySize = 192;
            // Because key and IV are new on every call, the same text encrypts differently each
            // time; the output holds the only copy of the key.
            RijndaelAlg.GenerateIV();
            RijndaelAlg.GenerateKey();

            CryptoStream cryptoStream = new CryptoStream(memoryStream, RijndaelAlg.CreateEncryptor(RijndaelAlg.Key, RijndaelAlg.IV), CryptoStreamMode.Write);
            cryptoStream.Write(toBeEncrypted, 0, toBeEncrypted.Length);
            cryptoStream.Close();

            byte[] cipher = memoryStream.ToArray();

            // Bytes 0 to 23 hold the key, 24 to 39 the IV and 40 onward the ciphertext. A reader
            // must turn '-' back into '/' before Base64 decoding and then split at these offsets.
            byte[] ret = new byte[cipher.Length + 16 + 24]; // Key (24 bytes) + IV (16 bytes) + cipher

            
            Buffer.BlockCopy(RijndaelAlg.Key, 0, ret, 0, 24);
            Buffer.BlockCopy(RijndaelAlg.IV, 0, ret, 24, 16);
            Buffer.BlockCopy(cipher, 0, ret, 40, cipher.Length);

            return Convert.ToBase64String(ret).Replace("/","-");
        }

        /// <summary>
        /// get md5 hash
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        internal static string md5(string plainText)
        {
            // Use input string to calculate MD5 hash
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                // Convert the byte array to hexadecimal string
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // Two hex digits per byte give a 32-character result.
                    sb.Append(hashBytes[i].ToString("x2"));
                }
           
                return sb.ToString();                
            }
        }
    
    }
}
