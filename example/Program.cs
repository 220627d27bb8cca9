// Does Office's part for the add-ins: opens stand-in Word or PowerPoint on a text file and loads
// the add-ins named by their ProgIds, as Office loads its registered add-ins.
//   Example word|powerpoint FILE PROGID... [--register|--unregister]
using System;
using System.IO;
using System.Reflection;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        foreach (var addin in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "com.dalvarel.*.dll"))
            Assembly.LoadFrom(addin);
        return NetOffice.StandIn.OfficeHost.Run(args);
    }
}
