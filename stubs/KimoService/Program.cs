// Stand-in for the maker's Kimo web service (Config.getApiUrl), which cannot be had here: a small
// HTTP server on 127.0.0.1 that checks Security.Generate's signature, transliterates Mongolian
// Cyrillic into Mongolian script letter by letter, rewrites Mongolian Baiti sequences, explains
// words from a small lexicon, and logs activations, revocations, extension requests and reports.
//   KimoService PORT [LOGFILE]   (LOGFILE defaults to kimo-service.log)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace KimoService
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var server = new Server("http://127.0.0.1:" + args[0] + "/", args.Length > 1 ? args[1] : "kimo-service.log");
            server.Start();
            Console.WriteLine("Kimo service stand-in on " + server.Prefix + ", log " + server.LogFile);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }

    public class Server
    {
        private const string sharedSecret = "kimo-office-api";
        private static readonly Dictionary<char, string> letters = new Dictionary<char, string>
        {
            {'а', "ᠠ"}, {'б', "ᠪ"}, {'в', "ᠸ"}, {'г', "ᠭ"}, {'д', "ᠳ"}, {'е', "ᠶᠡ"}, {'ё', "ᠶᠣ"}, {'ж', "ᠵ"},
            {'з', "ᠽ"}, {'и', "ᠢ"}, {'й', "ᠢ"}, {'к', "ᠺ"}, {'л', "ᠯ"}, {'м', "ᠮ"}, {'н', "ᠨ"}, {'о', "ᠣ"},
            {'ө', "ᠥ"}, {'п', "ᠫ"}, {'р', "ᠷ"}, {'с', "ᠰ"}, {'т', "ᠲ"}, {'у', "ᠤ"}, {'ү', "ᠦ"}, {'ф', "ᠹ"},
            {'х', "ᠬ"}, {'ц', "ᠼ"}, {'ч', "ᠴ"}, {'ш', "ᠱ"}, {'щ', "ᠱ"}, {'ъ', ""}, {'ы', "ᠢ"}, {'ь', ""},
            {'э', "ᠡ"}, {'ю', "ᠶᠦ"}, {'я', "ᠶᠠ"}
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string[]> lexicon;
        private readonly List<string[]> suffixes;
        private readonly List<string[]> baiti;

        public Server(string prefix, string logFile)
        {
            Prefix = prefix;
            LogFile = logFile;
            string dir = Path.GetDirectoryName(typeof(Server).Assembly.Location);
            lexicon = Table(Path.Combine(dir, "lexicon.tsv")).ToDictionary(r => r[0]);
            suffixes = Table(Path.Combine(dir, "suffixes.tsv")).OrderByDescending(r => r[0].Length).ToList();
            baiti = Table(Path.Combine(dir, "baiti.tsv")).Select(r => r.Select(Sequence).ToArray()).ToList();
            listener.Prefixes.Add(prefix);
        }

        public string Prefix { get; private set; }

        public string LogFile { get; private set; }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(Serve, null);
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(Serve, null);
            }
            catch (Exception)
            {
                return;
            }
            int status = 200;
            string answer = "";
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                (status, answer) = Answer(context.Request.Url.AbsolutePath, context.Request.Headers, body);
            }
            catch (JsonException)
            {
                status = 400;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (int, string) Answer(string path, System.Collections.Specialized.NameValueCollection headers, string body)
        {
            string name = path.StartsWith("/office-api/") ? path.Substring("/office-api/".Length) : "";
            if (name != "activate" && name != "extend-request" && !SignatureChecksOut(headers["Kimo-Message"], headers["Kimo-Signature"]))
                return (401, "");
            var input = JToken.Parse(body);
            switch (name)
            {
                case "kimo":
                    return (200, JsonConvert.SerializeObject(Transliterate((string)input, headers["Use-Variable-Words"] == "1", headers["Convert-Numbers"] == "1")));
                case "fix-baiti":
                    if (input.Type == JTokenType.Array)
                        return (200, JsonConvert.SerializeObject(input.Values<string>().Select(FixBaiti)));
                    return (200, JsonConvert.SerializeObject(FixBaiti((string)input)));
                case "explain":
                    return (200, JsonConvert.SerializeObject(Regex.Matches((string)input, "[А-Яа-яӨөҮүЁё]+").Cast<Match>().Select(m => Explain(m.Value))));
                case "extend-request":
                    if (string.IsNullOrWhiteSpace((string)input["email"]) || string.IsNullOrWhiteSpace((string)input["phone"]))
                        return (400, JsonConvert.SerializeObject("email and phone are required"));
                    goto case "activate";
                case "activate":
                case "revoke":
                case "report-exception":
                    lock (listener)
                        File.AppendAllText(LogFile, DateTime.Now.ToString("s") + " " + name + " " + input.ToString(Formatting.None) + Environment.NewLine);
                    return (200, "");
                default:
                    return (404, "");
            }
        }

        /// <summary>The message is a UTC time that Crypt.encrypt made (key, IV, cipher; '-' for '/'),
        /// signed with the MD5 of the message and the shared secret; it is good for ten minutes.</summary>
        private static bool SignatureChecksOut(string message, string signature)
        {
            if (message == null || signature == null || signature != Md5(message + sharedSecret))
                return false;
            try
            {
                var sent = DateTime.Parse(Decrypt(message), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                return Math.Abs((DateTime.UtcNow - sent).TotalMinutes) <= 10;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Reads what Crypt.encrypt made: Base64 with '-' for '/', of a 24-byte key, a 16-byte IV
        /// and the text encrypted with them (Rijndael, CFB).</summary>
        public static string Decrypt(string message)
        {
            byte[] data = Convert.FromBase64String(message.Replace("-", "/"));
            using (var rijndael = new RijndaelManaged { Mode = CipherMode.CFB, BlockSize = 128, FeedbackSize = 128, KeySize = 192 })
            using (var decryptor = rijndael.CreateDecryptor(data.Take(24).ToArray(), data.Skip(24).Take(16).ToArray()))
                return Encoding.ASCII.GetString(decryptor.TransformFinalBlock(data, 40, data.Length - 40));
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        private string Transliterate(string text, bool useVariableWords, bool convertNumbers)
        {
            return Regex.Replace(text, "[А-Яа-яӨөҮүЁё]+|[0-9]", m =>
            {
                if (char.IsDigit(m.Value[0]))
                    return convertNumbers ? ((char)(0x1810 + m.Value[0] - '0')).ToString() : m.Value;
                var (stem, found) = Split(m.Value.ToLower());
                if (useVariableWords && found.Count > 0 && found.All(s => s[2] == "1"))
                    return Script(stem) + "\u202F" + Script(string.Concat(found.Select(s => s[0])));
                return Script(m.Value.ToLower());
            });
        }

        private static string Script(string word)
        {
            return string.Concat(word.Select(c => letters.TryGetValue(c, out var s) ? s : c.ToString()));
        }

        private string FixBaiti(string text)
        {
            foreach (var pair in baiti)
                text = text.Replace(pair[0], pair[1]);
            return text;
        }

        private object Explain(string word)
        {
            var (stem, found) = Split(word.ToLower());
            lexicon.TryGetValue(stem, out var entry);
            return new Dictionary<string, object>
            {
                { "converted", Script(word.ToLower()) },
                { "sense", entry == null ? "" : entry[2] },
                { "class", entry == null ? "" : entry[1] },
                { "suffixes", found.Select(s => "-" + s[0] + " (" + s[1] + ")").ToList() }
            };
        }

        /// <summary>Splits suffixes off the word's end until the stem is in the lexicon; a word whose stem
        /// is not found keeps all its letters and no suffixes.</summary>
        private (string, List<string[]>) Split(string word)
        {
            var found = new List<string[]>();
            string stem = word;
            while (!lexicon.ContainsKey(stem))
            {
                var suffix = suffixes.FirstOrDefault(s => stem.EndsWith(s[0]) && stem.Length - s[0].Length >= 2);
                if (suffix == null)
                    return (word, new List<string[]>());
                found.Insert(0, suffix);
                stem = stem.Substring(0, stem.Length - suffix[0].Length);
            }
            return (stem, found);
        }

        private static IEnumerable<string[]> Table(string path)
        {
            return File.ReadAllLines(path).Where(l => l.Trim() != "" && !l.StartsWith("#")).Select(l => l.Split('\t'));
        }

        private static string Sequence(string hex)
        {
            return string.Concat(hex.Split(' ').Select(h => (char)int.Parse(h, NumberStyles.HexNumber)));
        }
    }
}
