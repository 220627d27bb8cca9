using System;
using System.IO;
using System.Windows.Forms;
using com.dalvarel.spellchecker;
using Microsoft.Win32;
using NetOffice.StandIn;

namespace Tests
{
    /// <summary>The spellchecker's world as its installer leaves it: the main module (stubs/MainModule,
    /// built beside the tests) registered as "Manifest", edition 1; the online check points at this machine.</summary>
    static class Spell
    {
        public const string RegisterPath = @"Software\Dalvarel\PelribexDuran";
        public static readonly string MainPath = Path.GetDirectoryName(typeof(Spell).Assembly.Location);
        public static readonly string Temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "spell-" + Guid.NewGuid().ToString("N"))).FullName;

        static Spell()
        {
            typeof(Addin).Assembly.GetTypes();
            Environment.SetEnvironmentVariable("TEMP", Temp);
            Install();
            Online(true);
        }

        public static void Install()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(RegisterPath))
            {
                key.SetValue("Manifest", MainPath);
                key.SetValue("Edition", "1");
            }
        }

        public static void Online(bool online)
        {
            com.dalvarel.spellchecker.Properties.Settings.Default["OnlineCheckAddress"] = online ? "127.0.0.1" : "offline.invalid";
        }

        /// <summary>Office starts with the spellchecker; the user tries a key at the activation form and closes it.</summary>
        public static (OfficeHost, Addin) Connect(string application, string text, Dialogs dialogs = null)
        {
            using (dialogs == null ? new Dialogs(Dialogs.TryKeyThenClose) : null)
            {
                var host = new OfficeHost(application, Samples.File(text));
                host.Load("com.dalvarel.spellchecker.Addin");
                host.RaiseWindowActivate();
                return (host, (Addin)host.Addins[0].Addin);
            }
        }
    }
}
