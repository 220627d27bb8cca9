/*
 * Keeps the add-in's per-user and machine-wide state in the registry and sets up Office to use the
 * bundled speller. Reads and writes go through getHKCURegisterPath, which opens or creates the
 * per-user key, or getHKLMRegisterPath, which only opens the machine key read-only; on a 64-bit OS
 * both fall back to a second path. The reminder methods share the ReminderDate and
 * DateExpireReminder values, so setting the reminder stamps today's date that later checks measure
 * against. configureSpellerEngine writes engine paths and a status flag, then calls
 * configureCustomDictionary. reEnableSpellerAddIn deletes disabled-item entries that name the
 * speller DLL, and failures in these Office steps go to writeLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using com.dalvarel.spellchecker.Properties;
using System.Net.NetworkInformation;
using System.Reflection;

namespace com.dalvarel.spellchecker
{
    /// <summary>
    /// Holds static helpers only and has no fields, so each method opens its registry key afresh
    /// and nothing is cached between calls.
    /// </summary>
    class Utility
    {
        /// <summary>
        /// Returns true only when the per-user UserSettings value is the exact string "true". A
        /// missing value is first written as "true", so a new user starts with the setting on. Any
        /// other stored text, or a key that cannot be opened, gives false.
        /// </summary>
        internal static bool getUserSettings()
        {
            RegistryKey registerPath = getHKCURegisterPath(true);
            if (registerPath != null)
            {
                if (!registerValueExists("UserSettings"))
                {
                    registerPath.SetValue("UserSettings", "true");
                }
                // The comparison is case-sensitive, so a stored "True" or "TRUE" counts as false.
                if (registerPath.GetValue("UserSettings").ToString().Equals("true"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the strings "true" and "false" because getUserSettings compares against that
        /// exact text rather than a boolean or DWord.
        /// </summary>
        internal static void setUserSettings(bool value)
        {
            RegistryKey registerPath = getHKCURegisterPath(true);
            if (registerPath != null)
            {
                if (value)
                {
                    registerPath.SetValue("UserSettings", "true");
                }
                else
                {
                    registerPath.SetValue("UserSettings", "false");
                }
            }
        }

        /// <summary>
        /// Returns the stored ExtentionRequestInfo text, or an empty string when the key or the
        /// value is absent. The value name is spelled ExtentionRequestInfo here and in
        /// updateExtensionRequestInfo, so any rename must change both together.
        /// </summary>
        internal static string getExtensionRequestInfo()
        {
            string extensionRequestInfo = "";
            RegistryKey registerPath = getHKCURegisterPath(true);
            if (registerPath != null && registerValueExists("ExtentionRequestInfo"))
            {
                extensionRequestInfo = registerPath.GetValue("ExtentionRequestInfo").ToString();
            }
            return extensionRequestInfo;
        }

        internal static void updateExtensionRequestInfo(string value)
        {
            RegistryKey registerPath = getHKCURegisterPath(true);
            if (registerPath != null)
            {
                registerPath.SetValue("ExtentionRequestInfo", value);
            }
        }

        /// <summary>
        /// Returns true while the reminder flag is "1" and at most three days have passed since
        /// ReminderDate. After that it clears the flag itself, so later calls return false without
        /// checking the date. A missing flag is created as "0", which means off.
        /// </summary>
        internal static bool getDateExpirationReminder()
        {
            RegistryKey registerPath = getHKCURegisterPath(true);
            if (registerPath != null)
            {
                if (!registerValueExists("DateExpireReminder"))
                {
                    registerPath.SetValue("DateExpireReminder", "0");
                }
                if (registerPath.GetValue("DateExpireReminder").ToString().Equals("1"))
                {
                    // For example, if the flag was set two days ago the interval is 2 and the
                    // method returns true. At 4 days the flag is reset to "0" and the method
                    // returns false.
                    if (reminderDateInterval() <= 3)
                    {
                        return true;
                    }
                    setExpirationDateReminder(false);
                }
            }
            return false;
        }

        /// <summary>
        /// Turns the reminder on or off through the DateExpireReminder string value, which
        /// getDateExpirationReminder compares against "1".
        /// </summary>
        internal static void setExpirationDateReminder(bool value)
        {
            RegistryKey registerPath = getHKCURegisterPath(true);
            if (registerPath != null)
            {
                if (value)
                {
                    // The date is stamped before the flag is raised, so the three-day window in
                    // getDateExpirationReminder starts from this call.
                    updateLastReminderValue();
                    registerPath.SetValue("DateExpireReminder", "1");
                }
                else
                {
                    registerPath.SetValue("DateExpireReminder", "0");
                }
            }
        }

        /// <summary>
        /// Returns the number of whole days between now and the stored ReminderDate.
        /// </summary>
        internal static int reminderDateInterval()
        {
            RegistryKey registerPath = getHKCURegisterPath(true);
            // When no date is stored yet, today is recorded and 0 is returned, so the first check
            // always falls inside the reminder window.
            if (!registerValueExists("ReminderDate"))
            {
                updateLastReminderValue();
                return 0;
            }
            string lastReminderValue = registerPath.GetValue("ReminderDate").ToString();
            DateTime currentDate = DateTime.Now;
            // The format must match the one updateLastReminderValue writes. The parsed date is
            // midnight of that day, while DateTime.Now carries the current time.
            DateTime lastDate = DateTime.ParseExact(lastReminderValue, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

            // TimeSpan.Days truncates. With a date stored two calendar days ago and any time
            // today, the span is 2 days plus some hours, so the result is 2.
            return (currentDate - lastDate).Days;
        }

        /// <summary>
        /// Stores today's date as yyyy-MM-dd in the invariant culture, so reminderDateInterval can
        /// parse it back whatever the user's locale is.
        /// </summary>
        internal static void updateLastReminderValue()
        {
            RegistryKey registerPath = getHKCURegisterPath(true);
            if (registerPath != null)
            {
                string lastDateReminderValue = DateTime.Now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                registerPath.SetValue("ReminderDate", lastDateReminderValue);
            }
        }

        /// <summary>
        /// Opens the per-user key read-only and reports whether LicenseExpired reads as "1". A
        /// missing value, or any exception (which is logged), gives false.
        /// </summary>
        internal static bool getLicenseExpired()
        {
            try
            {
                RegistryKey registerPath = getHKCURegisterPath(false);
                if (registerPath != null)
                {
                    object val = registerPath.GetValue("LicenseExpired");
                    // setLicenseExpired stores a DWord, and its ToString gives "1" or "0". A
                    // string value of "1" is accepted as well.
                    return (val != null && val.ToString().Equals("1"));   
                }
            }
            catch (Exception ex)
            {
                writeLog(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Stores the expired state as a DWord 1 or 0. Any registry error is logged instead of
        /// being thrown to the caller.
        /// </summary>
        internal static void setLicenseExpired(bool value)
        {
            try
            {
                RegistryKey registerPath = getHKCURegisterPath(true);
                if (registerPath != null)
                {
                    registerPath.SetValue("LicenseExpired", (value) ? 1 : 0, RegistryValueKind.DWord);
                }
            }
            catch (Exception ex)
            {
                writeLog(ex.Message);
            }
        }

        /// <summary>
        /// Reads the Edition value from the machine key and returns 1 when the key or the value is
        /// missing.
        /// </summary>
        internal static int getEdition()
        {
            int edition = 1;
            RegistryKey registerPath = getHKLMRegisterPath();
            if (registerPath != null)
            {
                object val = registerPath.GetValue("Edition");
                if (val != null)
                {
                    // TryParse writes 0 to edition when the text isn't a number. A present but
                    // non-numeric value therefore yields 0, not the default 1.
                    int.TryParse(val.ToString(), out edition);
                }
            }
            return edition;
        }

        /// <summary>
        /// Checks for a value name by exact, case-sensitive match in the per-user key, or in the
        /// machine key when isHKLM is set. It opens its own key handle, separate from the caller's.
        /// </summary>
        private static bool registerValueExists(string keyName, bool isHKLM = false)
        {
            RegistryKey registerPath = null;
            if (isHKLM)
            {
                registerPath = getHKLMRegisterPath();
            }
            else {
                registerPath = getHKCURegisterPath(true);
            }
            if (registerPath != null)
            {
                foreach (string s in registerPath.GetValueNames())
                {
                    if (s.Equals(keyName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the machine key read-only, trying RegisterPath first. On a 64-bit OS it falls back
        /// to RegisterPath64. It returns null when neither exists and never creates a key.
        /// </summary>
        private static RegistryKey getHKLMRegisterPath()
        {
            RegistryKey registerPath = Registry.LocalMachine.OpenSubKey(Resources.RegisterPath);
            if (registerPath == null && is64BitOS())
            {
                registerPath = Registry.LocalMachine.OpenSubKey(Resources.RegisterPath64);
            }
            return registerPath;
        }

        /// <summary>
        /// Opens the per-user key, trying RegisterPath first, then RegisterPath64 on a 64-bit OS.
        /// If neither exists it creates one, so a null result is rare and callers still check for
        /// it.
        /// </summary>
        private static RegistryKey getHKCURegisterPath(bool writable = false) 
        {
            RegistryKey registerPath = Registry.CurrentUser.OpenSubKey(Resources.RegisterPath, writable);
            if (registerPath == null)
            {
                if (is64BitOS())
                {
                    registerPath = Registry.CurrentUser.OpenSubKey(Resources.RegisterPath64, writable);
                    if (registerPath == null)
                    {
                        // A key made by CreateSubKey is writable even when writable is false. A
                        // first call from a read-only caller can therefore create the key.
                        registerPath = Registry.CurrentUser.CreateSubKey(Resources.RegisterPath64);
                    }
                }
                else
                {
                    registerPath = Registry.CurrentUser.CreateSubKey(Resources.RegisterPath);
                }
            }
            return registerPath;
        }

        /// <summary>
        /// A pointer size of 8 bytes means the current process runs as 64-bit. This can differ from
        /// is64BitOS when a 32-bit process runs on a 64-bit OS.
        /// </summary>
        internal static bool is64BitProcess()
        {
            return (IntPtr.Size == 8);
        }

        internal static bool is64BitOS()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// Returns the Manifest value from the machine key, or null when that key cannot be opened.
        /// </summary>
        internal static string getMainPathFromRegister()
        {
            RegistryKey registerPath = getHKLMRegisterPath();
            if (registerPath == null)
            {
                return null;
            }
            return registerPath.GetValue("Manifest").ToString();
        }

        /// <summary>
        /// Returns the stored email, or an empty string when the key or the value is missing.
        /// </summary>
        internal static string getEmail()
        {
            string email = "";
            RegistryKey registerPath = getHKCURegisterPath(false);
            if (registerPath != null && registerPath.GetValue("email") != null)
            {
                email = registerPath.GetValue("email").ToString();
            }
            return email;
        }

        internal static void setEmail(string email)
        {
            RegistryKey registerPath = getHKCURegisterPath(true);
            if (registerPath != null)
            {
                registerPath.SetValue("email", email);
            }
        }

        /// <summary>
        /// Sets InstallLanguage under Office's LanguageResources key for the given major version.
        /// On a 64-bit OS it does the same under the Wow6432Node path. Only keys that already exist
        /// are changed; none are created.
        /// </summary>
        internal static void configureEditingLanguage(int officeVersion)
        {
            RegistryKey registerPath = null;
            String version = officeVersion.ToString();
            List<String> registerPathList = new List<String>();
            // For officeVersion 16 the path is
            // Software\Microsoft\Office\16.0\Common\LanguageResources.
            registerPathList.Add(@"Software\Microsoft\Office\"+version+@".0\Common\LanguageResources");
            if (is64BitOS())
            {
                registerPathList.Add(@"Software\Wow6432Node\Microsoft\Office\" + version + @".0\Common\LanguageResources");
            }
            foreach (string rPath in registerPathList)
            {
                // Each path has its own try block, so a failure on one path is logged and the next
                // path is still tried.
                try
                {
                    registerPath = Registry.CurrentUser.OpenSubKey(rPath, true);
                    if (registerPath != null)
                    {
                        registerPath.SetValue("InstallLanguage", 1104, RegistryValueKind.DWord);
                    }
                }
                catch (Exception ex)
                {
                    writeLog(ex.Message);
                }
            }
        }

        /// <summary>
        /// Points the speller registry entries at the engine files under installationPath, clears
        /// the repeated-word flag, then registers the custom dictionary. Each registry path is
        /// handled in its own try block, so one failure doesn't stop the rest.
        /// </summary>
        internal static void configureSpellerEngine(string installationPath)
        {
            RegistryKey registerPath = null;
            // For example, with installationPath C:\Speller this gives C:\Speller\MSSP7MN.DLL,
            // C:\Speller\x64\MSSP7MN.DLL and C:\Speller\MSSP7MN.LEX.
            string dllPath = Path.Combine(installationPath, "MSSP7MN.DLL");
            string dllPath64 = Path.Combine(installationPath, @"x64\MSSP7MN.DLL");
            string lexPath = Path.Combine(installationPath, "MSSP7MN.LEX");

            List<String> registerPathList = new List<String>();
            registerPathList.Add(Resources.SpellerRegisterPath);
            if (is64BitOS())
            {
                registerPathList.Add(Resources.SpellerRegisterPath64);
            }
            foreach (string rPath in registerPathList)
            {
                try
                {
                    registerPath = Registry.CurrentUser.OpenSubKey(rPath, true);
                    if (registerPath == null)
                    {
                        // A missing speller key is created, unlike the LanguageResources keys in
                        // configureEditingLanguage.
                        registerPath = Registry.CurrentUser.CreateSubKey(rPath);
                    }
                    if (registerPath != null)
                    {
                        registerPath.SetValue("DLL", dllPath);
                        registerPath.SetValue("LEX", lexPath);
                        registerPath.SetValue("DLL64", dllPath64);
                        // LEX and LEX64 both point at the same lexicon file. Only the DLL has a
                        // separate x64 copy.
                        registerPath.SetValue("LEX64", lexPath);
                    }
                }
                catch (Exception ex)
                {
                    writeLog(ex.Message);
                }
            }

            //status
            List<String> registerPathStatus = new List<String>();
            registerPathStatus.Add(Resources.RepeatedFlagRegisterPath);
            if (is64BitOS())
            {
                registerPathStatus.Add(Resources.RepeatedFlagRegisterPath64);
            }
            foreach (string rPath in registerPathStatus)
            {
                try
                {
                    registerPath = Registry.CurrentUser.OpenSubKey(rPath, true);
                    if (registerPath == null)
                    {
                        registerPath = Registry.CurrentUser.CreateSubKey(rPath);
                    }
                    if (registerPath != null)
                    {
                        // FlagRepeatedWord is written as DWord 0 under each status path, creating
                        // the key first if needed.
                        registerPath.SetValue("FlagRepeatedWord", 0, RegistryValueKind.DWord);
                    }
                }
                catch (Exception ex)
                {
                    writeLog(ex.Message);
                }
            }
            // The custom dictionary is registered last, after the engine and flag keys are
            // written.
            configureCustomDictionary();
        }

        /// <summary>
        /// Adds an mn-MN entry for CUSTOM_MN.DIC to each dictionary list key unless one is already
        /// there. Running it again therefore doesn't add a second entry.
        /// </summary>
        private static void configureCustomDictionary()
        {
            RegistryKey registerPath = null;
            //dictionary languages
            List<String> registerPathDic = new List<String>();
            registerPathDic.Add(Resources.UserDbRegisterPath);
            if (is64BitOS())
            {
                registerPathDic.Add(Resources.UserDbRegisterPath64);
            }
            foreach (string rPath in registerPathDic)
            {
                bool foundKey = false;
                try
                {
                    registerPath = Registry.CurrentUser.OpenSubKey(rPath, true);
                    if (registerPath == null)
                    {
                        registerPath = Registry.CurrentUser.CreateSubKey(rPath);
                    }
                    if (registerPath != null)
                    {
                        foreach (string v in registerPath.GetValueNames())
                        {
                            // Any value whose name contains culturetag is checked. The match on
                            // mn-mn ignores case, so an existing mn-MN entry counts.
                            if (v.Contains("culturetag"))
                            {
                                string currentValue = (string)registerPath.GetValue(v);
                                if (currentValue.ToLower().Equals("mn-mn"))
                                {
                                    foundKey = true;
                                    break;
                                }
                            }
                        }
                        if (!foundKey)
                        {
                            // The state is the UTF-16 bytes of "1", which are 0x31 and 0x00,
                            // stored as binary.
                            byte[] state = Encoding.Unicode.GetBytes("1");
                            int slot = 2;
                            // Slots are numbered from 2, and the first unused one is taken. If
                            // values 2 and 3 exist, slot 4 is used, and 4, 4_culturetag and
                            // 4_state are written.
                            while (registerPath.GetValue(slot.ToString()) != null)
                            {
                                slot++;
                            }
                            registerPath.SetValue(slot.ToString(), "CUSTOM_MN.DIC");
                            registerPath.SetValue(slot + "_culturetag", "mn-MN");
                            registerPath.SetValue(slot + "_state", state, RegistryValueKind.Binary);
                        }
                    }
                }
                catch (Exception ex)
                {
                    writeLog(ex.Message);
                }
            }
        }

        /// <summary>
        /// Deletes entries from the chosen Office app's Resiliency\DisabledItems key when their
        /// embedded path contains mssp7mn. Types 2, 3 and 4 select Word, Outlook and PowerPoint;
        /// any other number means Excel.
        /// </summary>
        internal static void reEnableSpellerAddIn(int officeAppType, int officeVersion)
        {
            string appName = "Excel";
            if (officeAppType == 2) appName = "Word";
            else if (officeAppType == 3) appName = "Outlook";
            else if (officeAppType == 4) appName = "PowerPoint";
            RegistryKey registerPath = null;
            String version = officeVersion.ToString();
            List<String> registerPathList = new List<String>();
            registerPathList.Add(@"Software\Microsoft\Office\" + version + @".0\" + appName + @"\Resiliency\DisabledItems");
            if (is64BitOS())
            {
                registerPathList.Add(@"Software\Wow6432Node\Microsoft\Office\" + version + @".0\" + appName + @"\Resiliency\DisabledItems");
            }
            foreach (string rPath in registerPathList)
            {
                try
                {
                    registerPath = Registry.CurrentUser.OpenSubKey(rPath, true);
                    if (registerPath != null)
                    {
                        // GetValueNames returns an array, so deleting a value inside the loop
                        // doesn't change the list being walked. Only binary values are examined.
                        foreach (String s in registerPath.GetValueNames())
                        {
                            if (registerPath.GetValueKind(s) == RegistryValueKind.Binary)
                            {
                                byte[] data = ((byte[])registerPath.GetValue(s));
                                BinaryReader reader = new BinaryReader(new MemoryStream(data));

                                // The first Int32 is skipped. The second is taken as the byte
                                // length of the text, which starts at offset 12.
                                reader.ReadInt32();
                                int num = reader.ReadInt32();

                                reader.Close();
                                // For example, num 40 needs at least 52 bytes of data. Then 38
                                // bytes are decoded as UTF-16, giving 19 characters and leaving
                                // out the last two bytes. Shorter data is left alone.
                                if (data.Length >= (12 + num))
                                {
                                    String path = Encoding.Unicode.GetString(data, 12, (num - 2));
                                    if (path.ToLower().Contains("mssp7mn"))
                                    {
                                        // The match ignores case, so any entry whose text contains
                                        // MSSP7MN in any case is removed.
                                        registerPath.DeleteValue(s);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    writeLog(ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds the license-extension link from the product key. Without a key, the link ends
        /// with an empty key segment.
        /// </summary>
        internal static string buyLicenseOnline()
        {
            string key = "";
            string productKey = ValmerelActivate.getInstance().getProductKey();
            if (productKey != "")
            {
                // Only the first 19 characters of the product key are used.
                productKey = productKey.Substring(0, 19);
                char[] arr = productKey.ToCharArray();
                Array.Reverse(arr);
                string reversedPK = new string(arr);
                // The hash input is the key, a dash, and the key reversed. For AAAA-BBBB-CCCC-DDDD
                // it is AAAA-BBBB-CCCC-DDDD-DDDD-CCCC-BBBB-AAAA.
                key = Crypt.md5(productKey + "-" + reversedPK);
            }
            return "https://buy.vendor.example/7/license/extendkey/" + key;
        }

        /// <summary>
        /// Builds the same extension link as buyLicenseOnline when a product key exists. Without a
        /// key it returns the customer license page instead.
        /// </summary>
        internal static string getExtendLicenseUrl()
        {
            string productKey = ValmerelActivate.getInstance().getProductKey();
            if (productKey != "")
            {
                productKey = productKey.Substring(0, 19);
                char[] arr = productKey.ToCharArray();
                Array.Reverse(arr);
                string reversedPK = new string(arr);
                string key = Crypt.md5(productKey + "-" + reversedPK);
                return "https://buy.vendor.example/7/license/extendkey/" + key;
            }
            else
            {
                return "https://buy.vendor.example/4/customer/license";
            }
        }

        /// <summary>
        /// Writes msg to the Windows event log under its own source, adding the name of the calling
        /// method. The source is registered in the Setup log on first use. Any failure is
        /// swallowed, so logging never throws to the caller.
        /// </summary>
        internal static void writeLog(string msg, bool isError = true)
        {
            try
            {
                EventLogEntryType logEntryType = EventLogEntryType.Error;
                if (!isError) logEntryType = EventLogEntryType.Information;
                // Frame 1 is the method that called writeLog, since frame 0 is writeLog itself.
                string callerMethod = new StackTrace().GetFrame(1).GetMethod().Name;
                string source = "PelribexDuran";
                if (!EventLog.SourceExists(source))
                {
                    EventLog.CreateEventSource(source, "Setup");
                }
                // Each entry uses event ID 1001 and is logged as an error unless isError is false.
                EventLog.WriteEntry(source, msg + " callerMethod: " + callerMethod, logEntryType, 1001);
            }
            catch { }
        }

        /// <summary>
        /// Maps Environment.OSVersion to a Windows name such as Windows 7, adding the service pack
        /// text when there is one. An unrecognised version returns an empty string.
        /// </summary>
        internal static string getOSInfo()
        {
            System.OperatingSystem osInfo = System.Environment.OSVersion;
            Version osVersion = osInfo.Version;
            String osVersionStr = "";
            if (osInfo.Platform == PlatformID.Win32Windows)
            {
                switch (osVersion.Minor)
                {
                    case 0: osVersionStr = "95"; break;
                    case 10:
                        if (osVersion.Revision.ToString() == "2222A")
                            osVersionStr = "98SE";
                        else
                            osVersionStr = "98";
                        break;

                    case 90: osVersionStr = "Me"; break;
                }
            }
            else if (osInfo.Platform == PlatformID.Win32NT)
            {
                // Windows 11 still reports major version 10, so the build number is checked first.
                // For example, 10.0.22621 gives 11 and 10.0.19045 gives 10.
                if (osVersion.Build >= 22000)
                {
                    osVersionStr = "11";
                }
                else
                {
                    switch (osVersion.Major)
                    {
                        case 3: osVersionStr = "NT 3.51"; break;
                        case 4: osVersionStr = "NT 4.0"; break;
                        case 5:
                            if (osVersion.Minor == 0)
                                osVersionStr = "2000";
                            else
                                osVersionStr = "XP";
                            break;
                        // With major 6, minor 0 is Vista, 1 is 7 and 2 is 8. Any higher minor,
                        // such as 6.3, is reported as 8.1.
                        case 6:
                            if (osVersion.Minor == 0)
                                osVersionStr = "Vista";
                            else if (osVersion.Minor == 1)
                                osVersionStr = "7";
                            else if (osVersion.Minor == 2)
                                osVersionStr = "8";
                            else
                                osVersionStr = "8.1";
                            break;
                        case 10: osVersionStr = "10"; break;
                    }
                }
            }
            if (osVersionStr != "")
            {
                osVersionStr = "Windows " + osVersionStr;
                // For example, 6.1 with ServicePack "Service Pack 1" gives Windows 7 Service Pack
                // 1.
                if (osInfo.ServicePack != "")
                {
                    osVersionStr = osVersionStr + " " + osInfo.ServicePack;
                }
            }
            return osVersionStr;
        }

        /// <summary>
        /// Lists the build each Office app last recorded under the 16.0 licensing key, joined with
        /// semicolons. For example: Word: a; PowerPoint: b; Excel: c; Outlook: d.
        /// </summary>
        internal static string getOfficeInfo()
        {
            
            try
            {
                string keyName = "Software\\Microsoft\\Office\\16.0\\Common\\Licensing\\LastKnownC2RProductReleaseId";
                string[] apps = { "Word", "PowerPoint", "Excel", "Outlook" };
                string officeVersionInstalled = "";

                int count = apps.Length;
                int inx = 0;
                foreach(string app in apps)
                {
                    // A missing app value comes back as null and appears as an empty text after
                    // the colon. A missing key makes the call throw, which lands in the catch.
                    string officeBuild = (string)Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyName).GetValue(app);
                    // The separator is left off after the last app, since inx equals count - 1
                    // there.
                    officeVersionInstalled = officeVersionInstalled + app + ": " + officeBuild + ((inx < count-1) ? "; " : "");
                    inx++;
                }
                return officeVersionInstalled;
            }
            catch (Exception)
            {
                // Any exception while reading gives this fixed text instead of a build list.
                return "MS OFFICE REGISTRY NOT FOUND!";
            }
        }

        /// <summary>
        /// Pings the address in the OnlineCheckAddress setting with a 3000 ms timeout. It returns
        /// true only on a successful reply; a failed ping or any exception gives false.
        /// </summary>
        internal static bool isOnline()
        {
            try
            {
                using (Ping pingSender = new Ping())
                {
                    PingReply reply = pingSender.Send(Properties.Settings.Default.OnlineCheckAddress, 3000);
                    return (reply.Status == IPStatus.Success);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

    }

}
