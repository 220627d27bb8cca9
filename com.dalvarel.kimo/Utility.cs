using System;
using System.Diagnostics;
using System.Globalization;
using Microsoft.Win32;

namespace com.dalvarel.kimo
{
    /// <summary>
    /// Kimo's settings under its own registry key: the installer records the main module's folder
    /// ("Manifest") under HKLM, and the user's extension request and expiry reminder live under HKCU.
    /// </summary>
    class Utility
    {
        private const string registerPath = @"Software\Dalvarel\Kimo";

        internal static string getMainPathFromRegister()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(registerPath))
            {
                return key?.GetValue("Manifest")?.ToString();
            }
        }

        internal static bool is64BitProcess()
        {
            return IntPtr.Size == 8;
        }

        internal static string getExtensionRequestInfo()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(registerPath))
            {
                return key.GetValue("ExtentionRequestInfo", "").ToString();
            }
        }

        internal static void updateExtensionRequestInfo(string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(registerPath))
            {
                key.SetValue("ExtentionRequestInfo", value);
            }
        }

        /// <summary>True while the user was reminded of the expiry less than four days ago.</summary>
        internal static bool getDateExpirationReminder()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(registerPath))
            {
                if (!key.GetValue("DateExpireReminder", "0").Equals("1"))
                    return false;
                var lastDate = DateTime.ParseExact(key.GetValue("ReminderDate", DateTime.Now.ToString("yyyy-MM-dd")).ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                if ((DateTime.Now - lastDate).Days <= 3)
                    return true;
            }
            setExpirationDateReminder(false);
            return false;
        }

        internal static void setExpirationDateReminder(bool value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(registerPath))
            {
                if (value)
                    key.SetValue("ReminderDate", DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                key.SetValue("DateExpireReminder", value ? "1" : "0");
            }
        }

        internal static void writeLog(string msg, bool isError = true)
        {
            try
            {
                string source = "Kimo";
                if (!EventLog.SourceExists(source))
                    EventLog.CreateEventSource(source, "Setup");
                EventLog.WriteEntry(source, msg + " callerMethod: " + new StackTrace().GetFrame(1).GetMethod().Name,
                    isError ? EventLogEntryType.Error : EventLogEntryType.Information, 1001);
            }
            catch { }
        }
    }
}
