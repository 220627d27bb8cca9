// Stand-in for ValmerelAgent.exe of the spellchecker's main module, which btnAbout starts: it notes
// each start in ValmerelAgent.log beside it.
using System;
using System.IO;

static class Program
{
    static void Main()
    {
        File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValmerelAgent.log"), DateTime.Now.ToString("s") + " started" + Environment.NewLine);
    }
}
