/*
 * Posts JSON requests to endpoints under the base URL from Config.getApiUrl. Each method sets TLS
 * 1.2 process-wide, serializes its fields, and posts with a new HttpClient that is disposed when
 * the method ends. Revoke and SendException add the message and signature headers from
 * Security.Generate; activation and extend-request posts send no such headers. Revoke and
 * SendExtendRequest hand exceptions to SendException in the background. Activation only writes
 * them to the local log.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace com.dalvarel.kimo
{
    class ControlAPI
    {
        /// <summary>
        /// Returns void, so callers cannot await completion or observe failures; serialization and
        /// request errors are only logged through Utility.writeLog, and the response status is not
        /// inspected.
        /// </summary>
        internal static async void SendAndActivateKeyIfNotActivated(string pkey)
        {
            // This assignment is process-wide and affects every later ServicePointManager
            // connection, not just this request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var url = Config.getApiUrl() + "/office-api/activate";
            var dict = new Dictionary<string, string>();
            dict.Add("pkey", pkey);
            string message;

            try
            {
                message = Newtonsoft.Json.JsonConvert.SerializeObject(dict); 
            }
            catch (Exception exc)
            {
                Utility.writeLog(exc.Message, true);
                return;
            }

            using (var client = new HttpClient())
            {
                try
                {
                    var stringContent = new StringContent(message, Encoding.UTF8, "application/json");
                    await client.PostAsync(url, stringContent);
                }
                catch (Exception exc)
                {
                    Utility.writeLog(exc.Message, true);
                }
            }
        }

        internal static async Task<string> Revoke(string pkey)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var url = Config.getApiUrl() + "/office-api/revoke";
            
            var dict = new Dictionary<string, string>()
            {
                {"pkey", pkey}
            };

            // result stays empty on success, so callers get "" for a 200 response, "Error" for any
            // other status, and an "Error serialize:" or "Error request:" text when an exception
            // occurs.
            string message, result = "";
            try
            {
                message = Newtonsoft.Json.JsonConvert.SerializeObject(dict);
            }
            catch (Exception exc)
            {
                // The report task is discarded so the error string returns without waiting for the
                // report post.
                _ = Task.Run(() => { return SendException(exc); });
                return "Error serialize: " + exc.Message + "\n" + exc.InnerException;
            }

            using (var client = new HttpClient())
            {
                try
                {
                    // The headers go on this client instance only, so each call generates its own
                    // token and signature pair.
                    var (token, signedHash) = Security.Generate();
                    client.DefaultRequestHeaders.Add("Kimo-Message", token);
                    client.DefaultRequestHeaders.Add("Kimo-Signature", signedHash);
                    var stringContent = new StringContent(message, Encoding.UTF8, "application/json");
                    var response = await client.PostAsync(url, stringContent);
                    var responseMessage = await response.Content.ReadAsStringAsync();

                    if (response.StatusCode != HttpStatusCode.OK)
                        result = "Error";

                    return result;
                }
                catch (Exception exc)
                {
                    _ = Task.Run(() => { return SendException(exc); });
                    return "Error request: " + exc.Message + "\n" + exc.InnerException;
                }
            }
        }

        internal static async Task<bool> SendExtendRequest(string pkey, string email, string phone)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // Sends pkey, email and phone as one flat JSON object without signature headers.
            var url = Config.getApiUrl() + "/office-api/extend-request";

            var dict = new Dictionary<string, string>()
            {
                {"pkey", pkey},
                {"email", email},
                {"phone", phone}
            };

            string message;
            try
            {
                message = Newtonsoft.Json.JsonConvert.SerializeObject(dict);
            }
            catch (Exception exc)
            {
                _ = Task.Run(() => { return SendException(exc); });
                return false;
            }


            using (var client = new HttpClient())
            {
                try
                {
                    var stringContent = new StringContent(message, Encoding.UTF8, "application/json");
                    var response = await client.PostAsync(url, stringContent);
                    // Only exactly 200 counts as success; for example, 201 or 204 returns false.
                    return response.StatusCode == HttpStatusCode.OK;
                }
                catch (Exception exc)
                {
                    _ = Task.Run(() => { return SendException(exc); });
                    return false;
                }
            }
        }

        internal static async Task<bool> SendException(Exception ex)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var url = Config.getApiUrl() + "/office-api/report-exception";

            // InnerException is concatenated through its string form; when it is null, that
            // segment is empty and two newlines sit side by side.
            string exception_message = ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace;
            string message;
            try
            {
                // Serializes a bare string, so the request body is a JSON string literal rather
                // than an object.
                message = Newtonsoft.Json.JsonConvert.SerializeObject(exception_message);
            }
            catch
            {
                // Every failure path returns false instead of throwing, so the background tasks
                // that call this method never see an exception.
                return false;
            }
            using (var client = new HttpClient())
            {
                try
                {
                    var (token, signedHash) = Security.Generate();
                    client.DefaultRequestHeaders.Add("Kimo-Message", token);
                    client.DefaultRequestHeaders.Add("Kimo-Signature", signedHash);
                    var stringContent = new StringContent(message, Encoding.UTF8, "application/json");
                    await client.PostAsync(url, stringContent);
                    // true only means the post completed without an exception; the response status
                    // code is not checked.
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
