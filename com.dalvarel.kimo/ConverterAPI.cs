/*
 * Sends document text to a remote service and returns converted text, text with corrected legacy
 * font encoding, or per-word explanations. Every method follows the same path: force TLS 1.2,
 * build the endpoint from Config.getApiUrl(), serialize the input to JSON, attach a signature pair
 * from Security.Generate() and any option headers, then POST and deserialize a 200 reply. Each
 * method returns a tuple of the result and a message, where an empty or null message means
 * success. Exceptions are reported through ControlAPI.SendException on a background task and
 * turned into a message rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace com.dalvarel.kimo
{
    /// <summary>
    /// All members are static and each call creates its own HttpClient, so no connection or header
    /// state is shared between requests.
    /// </summary>
    class ConverterAPI
    {
        /// <summary>
        /// Converts one text and returns (convertedText, "") on HTTP 200, ("", "Error") on any
        /// other status, and ("", "Error serialize: ..." or "Error request: ...") when an exception
        /// occurs.
        /// </summary>
        internal static async Task<(string, string)> Convert(string text, bool useVariableWords, bool convertNumbers)
        {            
            // The protocol setting is process-wide, so it is applied again before every request
            // and also affects any other connection the process opens afterwards.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            string url = Config.getApiUrl() + "/office-api/kimo";

            string convertedText = "";
            string result = "";

            string jsonContent;

            try
            {
                // The text is sent as a JSON string literal, so quotes and line breaks are
                // escaped; for example hello becomes "hello" in the body.
                jsonContent = JsonConvert.SerializeObject(text);
            }
            catch (Exception ex)
            {
                // The report is started without awaiting it, so the caller gets the message at
                // once and the report's own outcome is never observed.
                Task.Run(() => ControlAPI.SendException(ex));

                return (convertedText, "Error serialize: " + ex.Message + "\n" + ex.InnerException);
            }
            
            // A new client per call means the headers below go into a fresh collection; adding
            // them to a reused client would give each header repeated values.
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    var (token, signedHash) = Security.Generate();

                    // A fresh message and signature pair from Security.Generate() is sent in these
                    // two headers with every request.
                    client.DefaultRequestHeaders.Add("Kimo-Message", token);
                    client.DefaultRequestHeaders.Add("Kimo-Signature", signedHash);
                    // Options travel as headers, "1" for true and "0" for false, while the body
                    // carries only the text.
                    client.DefaultRequestHeaders.Add("Use-Variable-Words", useVariableWords ? "1" : "0");
                    client.DefaultRequestHeaders.Add("Convert-Numbers", convertNumbers ? "1" : "0");
            
                    var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(url, content);
                    var responseContent = await response.Content.ReadAsStringAsync();

                    // Only 200 counts as success; any other 2xx status, such as 204, is treated as
                    // an error and its body is ignored.
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // A 200 body is expected to be a JSON string; a body of null deserializes
                        // to null, so convertedText can be null even when the message is empty.
                        convertedText = JsonConvert.DeserializeObject<string>(responseContent);
                    }
                    else
                    {
                        // This generic "Error" carries neither the status code nor the response
                        // body, unlike the message built in Explain.
                        result = "Error";
                    }

                    return (convertedText, result);
                }
                catch (Exception ex)
                {
                    Task.Run(() => ControlAPI.SendException(ex));

                    // The inner exception is appended after a line break; when it is null, the
                    // concatenation adds nothing after the break.
                    return (convertedText, "Error request: " + ex.Message + "\n" + ex.InnerException);
                }
            }
        }

        /// <summary>
        /// List form of Convert without the Convert-Numbers header: the texts are sent as a JSON
        /// array, a JSON array of strings is expected back, and any failure returns an empty list.
        /// </summary>
        internal static async Task<(List<string>, string)> ConvertList(List<string> texts, bool useVariableWords)
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            string url = Config.getApiUrl() + "/office-api/kimo-list";

            List<string> convertedTexts = new List<string>();
            string result = "";

            string jsonContent;

            try
            {
                jsonContent = JsonConvert.SerializeObject(texts);
            }
            catch (Exception ex)
            {
                Task.Run(() => ControlAPI.SendException(ex));

                return (convertedTexts, "Error serialize: " + ex.Message + "\n" + ex.InnerException);
            }
            
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    var (token, signedHash) = Security.Generate();

                    client.DefaultRequestHeaders.Add("Kimo-Message", token);
                    client.DefaultRequestHeaders.Add("Kimo-Signature", signedHash);
                    client.DefaultRequestHeaders.Add("Use-Variable-Words", useVariableWords ? "1" : "0");

                    var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(url, content);
                    var responseContent = await response.Content.ReadAsStringAsync();

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // The reply list replaces the empty list; its length and order come from
                        // the service and are not checked against texts.
                        convertedTexts = JsonConvert.DeserializeObject<List<string>>(responseContent);
                    }
                    else
                    {
                        result = "Error";
                    }

                    return (convertedTexts, result);
                }
                catch (Exception ex)
                {
                    Task.Run(() => ControlAPI.SendException(ex));

                    return (convertedTexts, "Error request: " + ex.Message + "\n" + ex.InnerException);
                }
            }
        }

        /// <summary>
        /// Sends one text to the fix-baiti endpoint with only the signature headers and no option
        /// flags, under the same result and message contract as Convert.
        /// </summary>
        internal static async Task<(string, string)> ConvertBaitiToTungaamal(string text)
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            string url = Config.getApiUrl() + "/office-api/fix-baiti";

            string convertedText = "";
            string result = "";

            string jsonContent;

            try
            {
                jsonContent = JsonConvert.SerializeObject(text);
            }
            catch (Exception ex)
            {
                Task.Run(() => ControlAPI.SendException(ex));

                return (convertedText, "Error serialize: " + ex.Message + "\n" + ex.InnerException);
            }

            using (HttpClient client = new HttpClient())
            {
                try
                {
                    var (token, signedHash) = Security.Generate();

                    client.DefaultRequestHeaders.Add("Kimo-Message", token);
                    client.DefaultRequestHeaders.Add("Kimo-Signature", signedHash);

                    var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(url, content);
                    var responseContent = await response.Content.ReadAsStringAsync();

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        convertedText = JsonConvert.DeserializeObject<string>(responseContent);
                    }
                    else
                    {
                        result = "Error";
                    }

                    return (convertedText, result);
                }
                catch (Exception ex)
                {
                    Task.Run(() => ControlAPI.SendException(ex));

                    return (convertedText, "Error request: " + ex.Message + "\n" + ex.InnerException);
                }
            }
        }

        /// <summary>
        /// List form of ConvertBaitiToTungaamal: the texts go as a JSON array to the same fix-baiti
        /// endpoint, and a string array is expected back.
        /// </summary>
        internal static async Task<(List<string>, string)> ConvertBaitiToTungaamalList(List<string> texts)
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            string url = Config.getApiUrl() + "/office-api/fix-baiti";

            List<string> convertedTexts = new List<string>();
            string result = "";

            string jsonContent;

            try
            {
                jsonContent = JsonConvert.SerializeObject(texts);
            }
            catch (Exception ex)
            {
                Task.Run(() => ControlAPI.SendException(ex));

                return (convertedTexts, "Error serialize: " + ex.Message + "\n" + ex.InnerException);
            }

            using (HttpClient client = new HttpClient())
            {
                try
                {
                    var (token, signedHash) = Security.Generate();

                    client.DefaultRequestHeaders.Add("Kimo-Message", token);
                    client.DefaultRequestHeaders.Add("Kimo-Signature", signedHash);

                    var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(url, content);
                    var responseContent = await response.Content.ReadAsStringAsync();

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // An empty list is kept when the status is not 200, so callers must check
                        // the message rather than the list's length to tell failure from an empty
                        // reply.
                        convertedTexts = JsonConvert.DeserializeObject<List<string>>(responseContent);
                    }
                    else
                    {
                        result = "Error";
                    }

                    return (convertedTexts, result);
                }
                catch (Exception ex)
                {
                    Task.Run(() => ControlAPI.SendException(ex));

                    return (convertedTexts, "Error request: " + ex.Message + "\n" + ex.InnerException);
                }
            }
        }

        /// <summary>
        /// Returns one tuple per reply entry as (converted, sense, class, suffix names). Success
        /// gives a null message rather than an empty string, and error messages include the status
        /// code or the stack trace.
        /// </summary>
        internal static async Task< (List<(string, string, string, List<string>)>, string)> Explain(string text)
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            string url = Config.getApiUrl() + "/office-api/explain";

            List<(string, string, string, List<string>)> explainResult = new List<(string, string, string, List<string>)>(); 
            string message = "";
            
            string jsonContent;

            try
            {
                jsonContent = JsonConvert.SerializeObject(text);
            }
            catch (Exception ex)
            {
                Task.Run(() => ControlAPI.SendException(ex));

                return (explainResult, "Error serialize: " + ex.Message + "\n" + ex.InnerException);
            }
            
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    var (token, signedHash) = Security.Generate();

                    client.DefaultRequestHeaders.Add("Kimo-Message", token);
                    client.DefaultRequestHeaders.Add("Kimo-Signature", signedHash);

                    var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(url, content);
                    var responseContent = await response.Content.ReadAsStringAsync();

                    // Trimming lets a reply of whitespace, or a padded "null", count as empty in
                    // the check below.
                    responseContent = responseContent.Trim();

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // An empty body or the JSON literal null means there is nothing to
                        // explain, so the empty list comes back with the same null message as a
                        // success.
                        if (responseContent == null || responseContent == "null" || responseContent == "")
                        {
                            return (explainResult, null);
                        }

                        // The reply must be a JSON array of objects; if it is not an array,
                        // JArray.Parse throws and the catch below turns the exception into the
                        // returned message.
                        JArray results = JArray.Parse(responseContent);

                        foreach (JToken result in results)
                        {
                            string convertedWord = result["converted"].Value<string>();
                            string sense = result["sense"].Value<string>();
                            string classValue = result["class"].Value<string>();
                            // Values<string>() yields each element of the suffixes array as a
                            // string; copying it into a new List keeps the tuple independent of
                            // the parsed JSON.
                            IEnumerable<string> matchedSuffixNames = result["suffixes"].Values<string>();

                            // The tuple order is the converted word, then the sense, then class, then suffixes.
                            explainResult.Add((convertedWord, sense, classValue, new List<string>(matchedSuffixNames)));
                        }

                        return (explainResult, null);
                    }
                    else
                    {
                        // For example, a 404 reply with an empty body yields "Error.  Status:
                        // NotFound", with two spaces where the body would be.
                        message = "Error. " + responseContent + " Status: " + response.StatusCode.ToString();
                    }

                    return (explainResult, message);
                }
                catch (Exception ex)
                {
                    Task.Run(() => ControlAPI.SendException(ex));

                    // A message box with the exception details is shown as well as the returned
                    // message, so the user sees the error even if the caller ignores it.
                    MessageBox.Show(ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace);

                    return (explainResult, "Error request: " + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Returns true when the text holds at least one Cyrillic letter from the listed set or an
        /// ASCII digit; null returns false.
        /// </summary>
        public static bool ContainsCyrillic(string text)
        {
            if (text == null)
            {
                return false;
            }

            // Ё and ё are listed separately because they lie outside the А-Я and а-я ranges;
            // digits also match, so "abc 12" returns true while "abc" returns false.
            return System.Text.RegularExpressions.Regex.IsMatch(text, "[А-Яа-яӨөҮүЁё0-9]+");
        }
    }
}
