using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace com.dalvarel.spellchecker {
  /// <summary>
  /// One line per thing that matters in the activation story of the Office add-in, so "it says not activated"
  /// has a trail to follow instead of a shrug. Everything goes to
  /// %TEMP%\Dalvarel.ValmeRel.ActivationTrace.log.
  ///
  /// Each line carries the component, pid and tid, so lines from several processes can be told apart, and a
  /// session-start header is written once per process. Once the file passes 256 KB it is moved to the .old log
  /// and a fresh one started.
  ///
  /// Every write clocks in at the door: a named mutex held around the move + append, so processes write in turn.
  /// Ta takes a result, logs it and gives it back, so a call site is still one line. And it never surfaces a
  /// failure: the trail is not allowed to break what it is recording.
  /// </summary>
  internal static class ActivationLog {
    const long MaxBytes = 256L * 1024;
    const string FileName = "Dalvarel.ValmeRel.ActivationTrace.log";
    const string OldFileName = "Dalvarel.ValmeRel.ActivationTrace.old.log";
    const string MutexName = @"Local\Dalvarel.ValmeRel.ActivationTrace";
    const int LockWaitMs = 50;
    const string Component = "OFFICE";
    static readonly UTF8Encoding Utf8NoBom = new UTF8Encoding(false);
    internal static string Where = "add-in";
    static bool sessionLogged;
    static int processId;
    [DllImport("kernel32.dll")]
    static extern uint GetCurrentThreadId();

    internal static void Write(string msg) {
      try {
        string tempDir = Environment.GetEnvironmentVariable("TEMP");
        if (String.IsNullOrEmpty(tempDir)) return;
        string log = Path.Combine(tempDir, FileName);
        Mutex mutex = null; bool locked = false;
        try {
          try { mutex = new Mutex(false, MutexName); } catch (UnauthorizedAccessException) { }
          if (mutex != null) {
            try { locked = mutex.WaitOne(LockWaitMs); }
            catch (AbandonedMutexException) { locked = true; }
            if (!locked) return;
            if (File.Exists(log) && new FileInfo(log).Length > MaxBytes) {
              string old = Path.Combine(tempDir, OldFileName);
              if (File.Exists(old)) File.Delete(old);
              File.Move(log, old);
            }
          }
          StringBuilder sb = new StringBuilder();
          if (!sessionLogged) {
            sessionLogged = true;
            sb.Append(FormatLine(SessionHeader()));
          }
          sb.Append(FormatLine(msg));
          File.AppendAllText(log, sb.ToString(), Utf8NoBom);
        } finally { if (locked) mutex.ReleaseMutex(); if (mutex != null) mutex.Close(); }
      } catch { /* the trail is never allowed to break the thing it is recording */ }
    }

    /// <summary>Log a Ta_* result and give it straight back, so a call site is still one line.</summary>
    internal static int Ta(string where, string call, int ret) {
      Write(where + ": " + call + " -> " + ret + " " + TaName(ret));
      return ret;
    }

    internal static string Describe(Exception exc) {
      return exc is PelribexActivateDllException ? exc.GetType().Name
          : exc.GetType().Name + ": " + exc.Message;
    }

    /// <summary>Cut a license key down to its first nine characters and never the rest: the remainder of a key
    /// is not to be kept in a temp file.</summary>
    internal static string MaskKey(string pkey) {
      return String.IsNullOrEmpty(pkey) || pkey.Length < 9 ? "<none>" : pkey.Substring(0, 9) + "-****";
    }

    static string FormatLine(string msg) {
      msg = (msg ?? "").Replace('\r', ' ').Replace('\n', ' ');
      return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + Component
          + " pid=" + ProcessId() + " tid=" + GetCurrentThreadId() + " | " + msg + "\r\n";
    }

    static int ProcessId() {
      if (processId == 0) processId = Process.GetCurrentProcess().Id;
      return processId;
    }

    static string SessionHeader() {
      string host;
      try { host = Process.GetCurrentProcess().ProcessName; } catch { host = "?"; }
      return "==== session start: office add-in " + typeof(ActivationLog).Assembly.GetName().Version
          + ", host=" + host + ", " + WindowsVersion()
          + ", process " + (IntPtr.Size == 8 ? "x64" : "x86");
    }

    // "windows \"Windows 10 Pro\" build 19045", from the registry.
    static string WindowsVersion() {
      object product = null, build = null;
      try {
        using (Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(
            Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64)) {
          using (Microsoft.Win32.RegistryKey nt = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion")) {
            if (nt != null) { product = nt.GetValue("ProductName"); build = nt.GetValue("CurrentBuild"); }
          }
        }
      } catch { }
      return "windows \"" + (product ?? "?") + "\" build " + (build ?? "?");
    }

    /// <summary>Name a Ta_* result, so the trail reads TA_E_PDETS rather than 8.</summary>
    internal static string TaName(int ret) {
      switch (ret) {
        case 0:
          return "TA_OK";
        case 1:
          return "TA_FAIL";
        case 2:
          return "TA_E_PKEY";
        case 3:
          return "TA_E_ACTIVATE";
        case 4:
          return "TA_E_INET";
        case 5:
          return "TA_E_INUSE";
        case 6:
          return "TA_E_REVOKED";
        case 8:
          return "TA_E_PDETS";
        case 9:
          return "TA_E_TRIAL";
        case 11:
          return "TA_E_COM";
        case 12:
          return "TA_E_TRIAL_EUSED";
        case 13:
          return "TA_E_EXPIRED";
        case 14:
          return "TA_E_INSUFFICIENT_BUFFER";
        case 15:
          return "TA_E_PERMISSION";
        case 16:
          return "TA_E_INVALID_FLAGS";
        case 17:
          return "TA_E_IN_VM";
        case 18:
          return "TA_E_EDATA_LONG";
        case 19:
          return "TA_E_INVALID_ARGS";
        case 20:
          return "TA_E_KEY_FOR_TURBOFLOAT";
        case 21:
          return "TA_E_INET_DELAYED";
        case 22:
          return "TA_E_FEATURES_CHANGED";
        case 23:
          return "TA_E_ANDROID_NOT_INIT";
        case 24:
          return "TA_E_NO_MORE_DEACTIVATIONS";
        case 25:
          return "TA_E_ACCOUNT_CANCELED";
        case 26:
          return "TA_E_ALREADY_ACTIVATED";
        case 27:
          return "TA_E_INVALID_HANDLE";
        case 28:
          return "TA_E_ENABLE_NETWORK_ADAPTERS";
        case 29:
          return "TA_E_ALREADY_VERIFIED_TRIAL";
        case 30:
          return "TA_E_TRIAL_EXPIRED";
        case 31:
          return "TA_E_MUST_SPECIFY_TRIAL_TYPE";
        case 32:
          return "TA_E_MUST_USE_TRIAL";
        case 33:
          return "TA_E_NO_MORE_TRIALS_ALLOWED";
        case 34:
          return "TA_E_BROKEN_WMI";
        case 35:
          return "TA_E_INET_TIMEOUT";
        case 36:
          return "TA_E_INET_TLS";
        default:
          return "(unknown)";
      }
    }
  }
}
