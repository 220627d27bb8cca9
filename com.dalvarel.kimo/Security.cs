using System;
using System.Globalization;

namespace com.dalvarel.kimo
{
    /// <summary>
    /// Signs requests to the Kimo service: the message is the current UTC time encrypted with
    /// Crypt.encrypt, and the signature the MD5 of the message and a secret the service shares.
    /// </summary>
    class Security
    {
        private const string sharedSecret = "kimo-office-api";

        internal static (string, string) Generate()
        {
            string message = Crypt.encrypt(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
            return (message, Crypt.md5(message + sharedSecret));
        }
    }
}
