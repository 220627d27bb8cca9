// Stand-ins for two servers the spellchecker reaches and that cannot be had here:
// - the dictionary service (PelribexDictService.getWordFromPelribexDict, SOAP RPC/encoded): looks the
//   word up in mnen.tsv and answers the rows Translation.showResult reads, XORed with its key and Base64;
// - the trial server (MyTcpClient.extend): decrypts what Crypt.encrypt made, answers '1' to a
//   method=extend carrying pkey, email and fon, recording it in its log file, and '0' to anything else.
//   SpellServices DICTIONARY-PORT TRIAL-PORT [LOGFILE]   (LOGFILE defaults to trial-server.log)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace SpellServices
{
    public class Program
    {
        public static void Main(string[] args)
        {
            new DictionaryServer("http://127.0.0.1:" + args[0] + "/").Start();
            var trial = new TrialServer(int.Parse(args[1]), args.Length > 2 ? args[2] : "trial-server.log");
            trial.Start();
            Console.WriteLine("Dictionary service stand-in on port " + args[0] + ", trial server stand-in on port " + args[1] + ", log " + trial.LogFile);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class DictionaryServer
    {
        private const string key = "xbnoiuasdfmnb";
        private static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace soapenc = "http://schemas.xmlsoap.org/soap/encoding/";
        private static readonly XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly XNamespace xsd = "http://www.w3.org/2001/XMLSchema";
        private static readonly XNamespace wsdl = "http://old.dictionary.example/wsdl";
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> rows;

        public DictionaryServer(string prefix)
        {
            listener.Prefixes.Add(prefix);
            rows = File.ReadAllLines(Path.Combine(Path.GetDirectoryName(typeof(DictionaryServer).Assembly.Location), "mnen.tsv"))
                .Where(l => l.Trim() != "" && !l.StartsWith("#")).ToList();
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    var call = XDocument.Load(context.Request.InputStream);
                    string word = (string)call.Descendants().First(e => e.Name.LocalName == "wordstr");
                    string direction = (string)call.Descendants().First(e => e.Name.LocalName == "direction");
                    byte[] answer = Encoding.UTF8.GetBytes(Envelope(Lookup(word.Trim().ToLower(), direction)).ToString());
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>The exact hits, a "----------" row, then the words that begin with the one looked up;
        /// one row alone when nothing is found.</summary>
        private string[] Lookup(string word, string direction)
        {
            var words = direction == "mnen" ? rows : new List<string>();
            var exact = words.Where(r => r.Split(';')[0] == word).ToList();
            var similar = words.Where(r => r.Split(';')[0] != word && r.Split(';')[0].StartsWith(word) && word != "").ToList();
            if (exact.Count + similar.Count == 0)
                return new[] { Encode("") };
            return exact.Concat(new[] { "----------" }).Concat(similar).Select(Encode).ToArray();
        }

        private static string Encode(string row)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(row);
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] ^= (byte)key[i % key.Length];
            return Convert.ToBase64String(bytes);
        }

        private static XDocument Envelope(string[] result)
        {
            return new XDocument(new XElement(soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", soap), new XAttribute(XNamespace.Xmlns + "soapenc", soapenc),
                new XAttribute(XNamespace.Xmlns + "xsi", xsi), new XAttribute(XNamespace.Xmlns + "xsd", xsd),
                new XAttribute(soap + "encodingStyle", soapenc.NamespaceName),
                new XElement(soap + "Body",
                    new XElement(wsdl + "getWordFromPelribexDictResponse", new XAttribute(XNamespace.Xmlns + "tns", wsdl),
                        new XElement("return", new XAttribute(xsi + "type", "soapenc:Array"), new XAttribute(soapenc + "arrayType", "xsd:string[" + result.Length + "]"),
                            result.Select(r => new XElement("item", new XAttribute(xsi + "type", "xsd:string"), r)))))));
        }
    }

    public class TrialServer
    {
        private readonly TcpListener listener;

        public TrialServer(int port, string logFile)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            LogFile = logFile;
        }

        public string LogFile { get; private set; }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    using (client)
                    using (var stream = client.GetStream())
                    {
                        var buffer = new byte[8192];
                        int length = stream.Read(buffer, 0, buffer.Length);
                        Thread.Sleep(50);
                        while (stream.DataAvailable && length < buffer.Length)
                            length += stream.Read(buffer, length, buffer.Length - length);
                        byte answer = Answer(Encoding.ASCII.GetString(buffer, 0, length)) ? (byte)'1' : (byte)'0';
                        stream.Write(new[] { answer }, 0, 1);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        private bool Answer(string message)
        {
            Dictionary<string, string> fields;
            try
            {
                fields = KimoService.Server.Decrypt(message).Split('&').Select(p => p.Split(new[] { '=' }, 2))
                    .Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            }
            catch (Exception)
            {
                return false;
            }
            string method;
            if (!fields.TryGetValue("method", out method) || method != "extend" || !fields.ContainsKey("pkey")
                || !fields.ContainsKey("email") || fields["email"] == "" || !fields.ContainsKey("fon") || fields["fon"] == "")
                return false;
            lock (listener)
                File.AppendAllText(LogFile, DateTime.Now.ToString("s") + " extend pkey=" + fields["pkey"] + " email=" + fields["email"] + " fon=" + fields["fon"] + Environment.NewLine);
            return true;
        }
    }
}
