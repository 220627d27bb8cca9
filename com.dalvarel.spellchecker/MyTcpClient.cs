/*
 * Talks to a spell server over plain TCP using ASCII text. Main is a console probe: it connects to
 * a fixed host, sends one typed line and prints the reply. The internal helpers build key=value
 * request strings joined by '&' and pass them to sendToServer. sendToServer opens a fresh
 * connection for each call, writes the request and reads back a single status character. None of
 * the helpers pass a second argument to sendToServer, so each request goes to the trial endpoint
 * and is encrypted first.
 */
using System;
using System.Net.Sockets;
using System.Text;

namespace com.dalvarel.spellchecker
{
    class MyTcpClient
    {
        /// <summary>
        /// Used only when sendToServer is called with isTrial false. All four endpoint values are
        /// read from application settings once, when the class is first used.
        /// </summary>
        private static string DEFAULT_HOSTNAME = Properties.Settings.Default.SpellServerHostName;
        private static int DEFAULT_PORT = Properties.Settings.Default.SpellServerPort;

        /// <summary>
        /// Used by the default isTrial true path, which every helper below takes.
        /// </summary>
        private static string TRIAL_HOSTNAME = Properties.Settings.Default.TrialHostName;
        private static int TRIAL_PORT = Properties.Settings.Default.TrialPort;

        static void Main()
        {
            try
            {
                TcpClient tc = new TcpClient();
                Console.WriteLine("Connecting.....");
                tc.Connect("spell-server.example", 9876);
                Console.WriteLine("Connected");
                Console.Write("Enter the string to be transmitted : ");

                String str = Console.ReadLine();
                NetworkStream stm = tc.GetStream();

                ASCIIEncoding asen = new ASCIIEncoding();
                byte[] ba = asen.GetBytes(str);
                Console.WriteLine("Transmitting.....");

                stm.Write(ba, 0, ba.Length);

                // One Read returns what has arrived, at most 100 bytes, and k is the count
                // actually received; only those bytes are printed.
                byte[] bb = new byte[100];
                int k = stm.Read(bb, 0, 100);

                for (int i = 0; i < k; i++)
                    Console.Write(Convert.ToChar(bb[i]));

                tc.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error..... " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns the server's one-character reply. If writing or reading threw, it returns "00";
        /// the error is logged and the connection is still closed. If connecting or getting the
        /// stream threw, it returns "Connection error!". Encryption runs only on the trial path, so
        /// the default endpoint gets the request as plain ASCII.
        /// </summary>
        static private string sendToServer(string sendingMsg, bool isTrial = true)
        {
            string status = "00";
            try
            {
                TcpClient tc = new TcpClient();
                if (isTrial)
                {
                    tc.Connect(TRIAL_HOSTNAME, TRIAL_PORT);
                }
                else
                {
                    tc.Connect(DEFAULT_HOSTNAME, DEFAULT_PORT);
                }

                using (NetworkStream ns = tc.GetStream())
                {
                    try
                    {
                        //encrypt
                        if (isTrial)
                        {
                            sendingMsg = Crypt.encrypt(sendingMsg);
                        }

                        //send
                        byte[] sendingBuffer = Encoding.ASCII.GetBytes(sendingMsg);
                        ns.Write(sendingBuffer, 0, sendingBuffer.Length);

                        //get response
                        byte[] responseBuffer = new byte[1];
                        // Only one byte is read, so the status is at most one character; callers
                        // compare it with "1".
                        ns.Read(responseBuffer, 0, 1);
                        status = Encoding.ASCII.GetString(responseBuffer).Trim();
                    }
                    catch (Exception ex)
                    {
                        Utility.writeLog("send error " + ex.Message);
                    }
                    finally
                    {
                        ns.Close();
                    }
                }
                tc.Close();
            }
            catch (Exception)
            {
                status = "Connection error!";
            }
            return status;
        }

        internal static string sendToken(string email, string fingerPrint)
        {
            return sendToServer("method=sendtoken&email=" + email + "&fingerprint=" + fingerPrint);
        }

        internal static string reSendToken(string email, string fingerPrint)
        {
            return sendToServer("method=resendtoken&email=" + email + "&fingerprint=" + fingerPrint);
        }

        /// <summary>
        /// True only when the reply is exactly "1"; "0", "00" or "Connection error!" all give
        /// false.
        /// </summary>
        internal static bool confirmToken(string email, string token)
        {
            bool isSuccess = false;
            string status = sendToServer("method=confirmtoken&email=" + email + "&token=" + token);
            if(status == "1")
            {
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// The status is dropped, so the caller learns nothing of the outcome beyond what
        /// sendToServer logs.
        /// </summary>
        internal static void setinfo(string email, string fon, string sector, string prof)
        {
            sendToServer("method=setinfo&email=" + email + "&fon=" + fon + "&sector=" + sector + "&prof=" + prof);
        }

        /// <summary>
        /// Same success rule as confirmToken: only a reply of "1" counts.
        /// </summary>
        internal static bool extend(string pkey, string email, string fon)
        {
            bool isSuccessExtend = false;

            string status = sendToServer("method=extend" + "&pkey=" + pkey + "&email=" + email + "&fon=" + fon);
            if (status == "1")
            {
                isSuccessExtend = true;
            }
            return isSuccessExtend;
        }
    }
}
