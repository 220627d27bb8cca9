// Does Office's part for the add-ins: opens stand-in Word or PowerPoint on a text file and loads
// the add-ins named by their ProgIds, as Office loads its registered add-ins. The spellchecker's main
// module (stubs/MainModule) sits beside this program, registered here as its installer would.
//   Example word|powerpoint FILE PROGID... [--register|--unregister]
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        foreach (var addin in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "com.dalvarel.*.dll"))
            Assembly.LoadFrom(addin);
        using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Dalvarel\PelribexDuran"))
        {
            key.SetValue("Manifest", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
            if (key.GetValue("Edition") == null)
                key.SetValue("Edition", "1");
        }
        return NetOffice.StandIn.OfficeHost.Run(args);
    }
}
