/*
 * Wraps one TurboActivate handle in a lazily created shared instance and decides whether the
 * product may run. IsActivated asks the library for a genuine check and falls back to a local
 * activation check when the server cannot be reached. It then refuses the licence if the
 * expired_date feature fails the date check. The other methods handle key entry, file-based
 * offline activation, deactivation and expiry reminders, and they report problems in dialogs.
 * Expiry state is shared with the rest of the add-in through Utility flags, and every date check
 * logs the library's return codes.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using com.dalvarel.spellchecker.Properties;
using System.Diagnostics;

namespace com.dalvarel.spellchecker
{
    class ValmerelActivate
    {
        private static ValmerelActivate instance;
        /// <summary>
        /// A failed construction leaves instance null, so every getInstance call retries. Only the
        /// first failure is logged, but every one is rethrown.
        /// </summary>
        private static bool initFailureLogged;
        private readonly PelribexActivateDll ta;

        internal ValmerelActivate(string path, string activationPath)
        {
            LimeLM.APIKey = "YOUR_LIMELM_API_KEY";
            ta = new PelribexActivateDll("YOUR_TURBOACTIVATE_VERSION_GUID",path,activationPath);
        }

        internal static ValmerelActivate getInstance()
        {
            if (instance == null)
            {
                string path = Utility.getMainPathFromRegister();
                string activationPath = path;
                if (Utility.is64BitProcess())
                {
                    // A 64-bit host gets the x64 subfolder as its activation path, while
                    // TurboActivate.dat below is always taken from the main folder.
                    activationPath += @"\x64";
                }
                try
                {
                    instance = new ValmerelActivate(path+@"\TurboActivate.dat",activationPath);
                }
                catch (Exception ex)
                {
                    if (!initFailureLogged)
                    {
                        initFailureLogged = true;
                        ActivationLog.Write("init failed: " + ActivationLog.Describe(ex) + " (Manifest=\"" + path + "\")");
                    }
                    throw;
                }
            }
            return instance;
        }

        internal bool IsActivated()
        {
            bool ret = false;
            ActivationLog.Where = "IsActivated";
            try
            {
                // Genuine, GenuineFeaturesChanged and InternetError all count as activated at
                // first. InternetError is then decided by the local check alone, so an offline
                // machine passes only if the library still reports a stored activation.
                var result = ta.IsGenuine();

                //API SUCCESS
                ret = result == IsGenuineResult.Genuine || result == IsGenuineResult.GenuineFeaturesChanged || result == IsGenuineResult.InternetError;

                if (result == IsGenuineResult.InternetError)
                {
                    //Server error. License not validated. Check license status without internet check
                    ret = checkIfUserActivatedWithoutServer();
                    ActivationLog.Write("IsActivated: IsGenuine internet error -> offline check activated=" + ret.ToString());
                }
            }
            catch (PelribexActivateDllException ex)
            {
                // Only the library's own exception type is caught here; any other exception from
                // IsGenuine reaches the caller.
                Utility.writeLog(ex.Message, true);
                ActivationLog.Write("IsActivated: result=False (" + ActivationLog.Describe(ex) + ")");
                return false;
            }

            if (ret)
            {
                // Even a genuine licence is refused once expired_date fails its check;
                // checkIfDateExpired also returns true when the check itself throws.
                if (checkIfDateExpired())
                {
                    ActivationLog.Write("IsActivated: date check failed, result=False");
                    return false;
                }
            }

            ActivationLog.Write("IsActivated: result=" + ret.ToString());
            return ret;
        }


        internal void startActivateProcess()
        {
            try
            {
                // ShowDialog blocks until the form closes; any failure while creating or showing
                // it is reported with the activation-file-not-found text.
                ActivationForm activationForm = new ActivationForm();
                activationForm.ShowDialog();
            }
            catch (Exception ex)
            {
                ActivationLog.Write("activation form failed: " + ActivationLog.Describe(ex));
                MessageBox.Show(Resources.ActivationFileNotFound + ": " + ex.Message, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        static void p_Exited(object sender, EventArgs e)
        {
            ((Process)sender).Exited -= p_Exited;
        }

        internal void ActivationRequestToFile(String fileName)
        {
            try
            {
                // Failures are only shown to the user, so the caller cannot tell whether the
                // request file was written.
                ta.ActivationRequestToFile(fileName, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        internal bool ActivateFromFile(String fileName)
        {
            try
            {
                ta.ActivateFromFile(fileName);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
        }

        internal bool checkAndSavePKey(String pKey,bool showErrorMsg = true)
        {
            try
            {
                ActivationLog.Where = "checkAndSavePKey";
                ActivationLog.Write("checkAndSavePKey: key " + ActivationLog.MaskKey(pKey));
                // A rejected key is turned into InvalidProductKeyException, so it takes the same
                // logging and message path as a failed Activate.
                if (ta.CheckAndSavePKey(pKey, TA_Flags.TA_SYSTEM))
                {
                    ta.Activate(null);
                    return true;
                }
                else
                {
                    throw new InvalidProductKeyException();
                }
            }
            catch (Exception ex)
            {
                ActivationLog.Write("checkAndSavePKey: failed, " + ActivationLog.Describe(ex));
                string errMsg = ex.Message;
                // With showErrorMsg false the error goes to the log file instead of a dialog.
                // Either way it is rethrown, so this method never returns false.
                if (showErrorMsg)
                {
                    MessageBox.Show(errMsg, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                {
                    Utility.writeLog(errMsg, true);
                }
                throw ex;
            }
        }

        /// <summary>
        /// get product key
        /// </summary>
        /// <returns></returns>
        internal String getProductKey()
        {
            return ta.GetPKey();
        }

        internal String getExpireDate()
        {           
            // Returns the raw feature string while the library judges it unexpired, otherwise an
            // empty string; exceptions from either call reach the caller.
            String expiredDate = ta.GetFeatureValue("expired_date");
            if (ta.IsDateValid(expiredDate, TA_DateCheckFlags.TA_HAS_NOT_EXPIRED))
            {
                return expiredDate;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Deactivate expired license
        /// </summary>
        internal void deactivateExpired()
        {
            ActivationLog.Where = "deactivateExpired";
            try
            {
                // A failed deactivation is only logged; the expired flag is set either way.
                ta.Deactivate(false);
            }
            catch (Exception ex)
            {
                ActivationLog.Write("deactivate expired license: failed, " + ActivationLog.Describe(ex));
            }
            Utility.setLicenseExpired(true);

        }

        internal bool checkRevoked()
        {
            try
            {
                // The value is discarded: only whether reading expired_date throws decides the
                // result.
                ta.GetFeatureValue("expired_date");
            }
            catch (Exception)
            {
                return true;
            }
            return false;
        }

        internal bool checkIfUserActivatedWithoutServer()
        {

            try
            {
                // Local check only; an exception counts as not activated.
                if(ta.IsActivated())
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Utility.writeLog(ex.Message, true);
                return false;
            }
            return false;
        }

        /// <summary>
        /// 3 хоног дуусахад анхааруулна
        /// </summary>
        internal void informDateExpiration(bool showDialog = false)
        {
            try
            {
                // -1 stands for an empty expired_date and falls into the final branch, which
                // clears the reminder flag.
                int diffDays=-1;
                String expiredDate = ta.GetFeatureValue("expired_date");

                if (!expiredDate.Equals(""))
                {
                    // Convert.ToDateTime parses with the current culture; a date it cannot read
                    // ends in the catch below, with no dialog.
                    DateTime ed = Convert.ToDateTime(expiredDate);
                    DateTime t = DateTime.Now;
                    TimeSpan tSpan = ed.Subtract(t);
                    // The cast truncates toward zero: 2.9 days left gives 2, and an expiry half a
                    // day ago gives 0, which still lands in the under-3 branch.
                    diffDays = (int) tSpan.TotalDays;
                }

                if (showDialog)
                {
                    ActivationExpiredForm activation = new ActivationExpiredForm(diffDays);
                    activation.ShowDialog();
                    Utility.setExpirationDateReminder(true);
                    return;
                }
                else if (diffDays <= 14 && diffDays >= 3)
                {
                    // Between 3 and 14 days the dialog appears once, and the stored flag then
                    // suppresses it. For example, 10 days left shows it only on the first call.
                    if (!Utility.getDateExpirationReminder() || showDialog)
                    {
                        ActivationExpiredForm activation = new ActivationExpiredForm(diffDays);
                        activation.ShowDialog();
                        Utility.setExpirationDateReminder(true);
                    }
                    return;
                }
                else if (diffDays < 3 && diffDays > -1)
                {
                    // Under 3 days the dialog appears on every call, and the flag is left as it
                    // is.
                    ActivationExpiredForm activation = new ActivationExpiredForm(diffDays);
                    activation.ShowDialog();
                    return;
                }else{
                    // More than 14 days left, an empty date, or an expiry a day or more ago clears
                    // the flag, so the next 3-to-14-day window reminds again.
                    Utility.setExpirationDateReminder(false);
                }
            }
            catch (Exception ex)
            {
                Utility.writeLog(ex.Message, true);
            }      
        }

        internal bool checkIfDateExpired()
        {
            String expiredDate = "";
            // Both codes are reset to -1 so that the log shows -1 for any call that did not run
            // this time, such as IsDateValid after GetFeatureValue throws.
            ta.LastGetFeatureValueRet = ta.LastIsDateValidRet = -1;

            try
            {
                expiredDate = ta.GetFeatureValue("expired_date");
                bool retVal = ta.IsDateValid(expiredDate, TA_DateCheckFlags.TA_HAS_NOT_EXPIRED);
                ActivationLog.Write("date check: " + dateCheckCodes(expiredDate));
                // A valid date clears the stored expired flag, but an expired one does not set it;
                // deactivateExpired does that.
                if (retVal)
                {
                    Utility.setLicenseExpired(false);
                }
                return !retVal;
            }
            catch(Exception ex)
            {
                Utility.writeLog(ex.Message, true);
                // A date check that cannot be completed counts as an expired license.
                ActivationLog.Write("date check: " + dateCheckCodes(expiredDate) + " -> treated as expired because of " + ActivationLog.Describe(ex));
                return true;
            }
        }

        /// <summary>
        /// Date check return codes we got for this expired_date, in readable form.
        /// </summary>
        private String dateCheckCodes(String expiredDate)
        {
            return "expired_date=\"" + expiredDate + "\", " +
                   "TA_GetFeatureValue -> " + ta.LastGetFeatureValueRet + " " + ActivationLog.TaName(ta.LastGetFeatureValueRet) + ", " +
                   "TA_IsDateValid -> " + ta.LastIsDateValidRet + " " + ActivationLog.TaName(ta.LastIsDateValidRet);
        }
    }
}
