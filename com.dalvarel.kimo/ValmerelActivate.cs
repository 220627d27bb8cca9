using System;
using TACSharp.NET45;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace com.dalvarel.kimo
{
    class ValmerelActivate
    {
        private static ValmerelActivate instance;
        private readonly PelribexActivateDll ta;

        internal ValmerelActivate(string path, string activationPath)
        {
            LimeLM.APIKey = "YOUR_LIMELM_API_KEY";
            ta = new PelribexActivateDll("YOUR_TURBOACTIVATE_VERSION_GUID", path, activationPath);
        }

        internal static ValmerelActivate getInstance()
        {
            if (instance == null)
            {
                // sisteme yuklenmis dosya konumu bulunur
                string path = Utility.getMainPathFromRegister();
                string activationPath = path;
                if (Utility.is64BitProcess())
                {
                    // ofise x64 dosyasindak dosyaya ulalsin diye bu path eklendi
                    activationPath = activationPath + "\\x64";
                }
                instance = new ValmerelActivate(path + "\\TurboActivate.dat", activationPath);
            }
            return instance;
        }

        /// <summary>
        /// Home bilgisayarina ait aktivasyonun aktif olup olmadigin kontrol eder.
        /// </summary>
        internal Boolean IsActivated()
        {
            Boolean isActivated = false;
            try
            {
                IsGenuineResult ret = ta.IsGenuine();
                isActivated = (ret == IsGenuineResult.Genuine || ret == IsGenuineResult.GenuineFeaturesChanged || ret == IsGenuineResult.InternetError);
                if (ret == IsGenuineResult.InternetError)
                {
                    isActivated = checkIfUserActivatedWithoutServer();
                }
            }
            catch (PelribexActivateDllException dllExc)
            {
                Utility.writeLog(dllExc.Message, true);
                Task.Run(() => ControlAPI.SendException(dllExc));
                return false;
            }

            if (isActivated)
            {
                try
                {
                    // revoke edildi ise
                    if (checkIfDateExpired())
                    {
                        revokeKey();
                        return false;
                    }
                    string isKeyActivatedOnServer = ta.GetFeatureValue("is_activate");
                    if (isKeyActivatedOnServer == null || isKeyActivatedOnServer == "0")
                    {
                        // aktif ettigi pkeyi serverda isaretle
                        ControlAPI.SendAndActivateKeyIfNotActivated(ValmerelActivate.getInstance().getProductKey());
                    }
                }
                catch (PelribexActivateDllException dllExc)
                {
                    Utility.writeLog(dllExc.Message, true);
                    Task.Run(() => ControlAPI.SendException(dllExc));
                    return false;
                }
            }
            return isActivated;
        }

        /// <summary>
        /// Kullanici activation process kutucugunda activasyon isteme process'ini baslatir. 
        /// </summary>
        internal void startActivateProcess()
        {
            try
            {
                ActivationForm actForm = new ActivationForm();
                actForm.ShowDialog();
            }
            catch (Exception e)
            {
                MessageBox.Show(Properties.Resources.ActivationFileNotFound + ": " + e.Message, Properties.Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private static void p_Exited(object sender, EventArgs e)
        {
            Process p = (Process)sender;
            p.Exited -= p_Exited;
        }

        internal void ActivationRequestToFile(string fileName)
        {
            int ret = ta.ActivationRequestToFile(fileName);
            if (ret != (int)0)
            {
                string message = ta.getActivationException(ret, "");
                if (ret == (int) TA_Errors.TA_E_INPUT)
                {
                    message = Properties.Resources.ErrorInRequestFile;
                }
                MessageBox.Show(message, Properties.Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        internal Boolean ActivateFromFile(string fileName)
        {
            int ret = ta.ActivateFromFile(fileName);
            if (ret != (int) 0) {
                string message = ta.getActivationException(ret, "");
                if (ret == (int)TA_Errors.TA_E_INPUT)
                {
                    message = Properties.Resources.ErrorInResponseFile;
                }
                MessageBox.Show(message, Properties.Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Girilen product keyi bu makinede activate eder. Product key kontrolunu internet bile 
        /// ulasilmadan lokal olarak kontrol eder. Tum kontroller gectikten sonra app li bu key ile
        /// aktif(uygulama icin sunucu ile iletisimde gerekli olan bilgiler sunucuya gonderilip 
        /// sunucuda veriler aktif olarak isaretlenip). 
        /// </summary>
        /// <param name="pKey"></param>
        /// <param name="showErrorMsg">True ise exception oldugunda exception alanini ayrica goster.</param>
        internal int checkAndSavePKey(string pKey, Boolean showErrorMsg=true)
        {
            int ret;
            // sadece bu makinede acilir ve calisir...
            ret = ta.CheckAndSavePKey(pKey, TA_Flags.TA_SYSTEM);
            // eger hicbir sorun yoksa once pkey i aktif edelim sonra da serverdaki verileri isaretleyelim
            if(ret == (int)TA_Errors.TA_OK)
            {
                ret = ta.Activate();
                // keyin tarihi gectiyse pkey i sil, key revoke ediliyor demektir
                if (checkIfDateExpired())
                {
                    ta.Deactivate();
                    revokeKey();
                    return (int)TA_Errors.TA_E_PKEY_EXPIRED;
                }
            }

            // eger exception olduysa
            if (ret != (int)TA_Errors.TA_OK && showErrorMsg)
            {
                string throwErrorMsg = ta.getActivationException(ret, "");
                if (throwErrorMsg != "")
                {
                    MessageBox.Show(throwErrorMsg, Properties.Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                return ret;
            }
            
            if(ta.GetFeatureValue("is_activate") == "0")
            {
                ControlAPI.SendAndActivateKeyIfNotActivated(pKey);
            }
            return ret;
        }


        internal String getActivationError(int ret)
        {
            return ta.getActivationException(ret);
        }

        /// <summary>
        /// App icin aktif edilmis product key'i doner
        /// </summary>
        /// <returns></returns>
        internal string getProductKey()
        {
            return ta.GetPKey();
        }

        internal string getExpireDate()
        {
            string expireDate = ta.GetFeatureValue("expired_date");
            if(ta.IsDateValid(expireDate, TA_DateCheckFlags.TA_HAS_NOT_EXPIRED))
            {
                return expireDate;
            }
            return "";
        }

        internal void revokeKey()
        {
            ControlAPI.Revoke(getProductKey());
        }

        internal Boolean checkRevoked()
        {
            try
            {
                // datayi kontrol et, revoke edilmis ise hata firlatacak
                ta.GetFeatureValue("expired_date");
            }
            catch (Exception)
            {
                return true;
            }
            return false;
        }

        internal Boolean checkIfUserActivatedWithoutServer()
        {
            try
            {
                // daha once product key initialize edildi mi app icin
                if (ta.IsActivated())
                    return true;
            }
            catch(Exception exc)
            {
                Utility.writeLog(exc.Message, true);
                return false;
            }

            return false;
        }

        internal void informDateExpiration(Boolean showDialog=false)
        {
            // kullanicinin tarihi gecmis mi gecmemisse kac gun kaldigini door
            try
            {
                int daysLeft = -1;
                string expireDate = ta.GetFeatureValue("expired_date");
                if (!expireDate.Equals(""))
                {
                    DateTime expDate = Convert.ToDateTime(expireDate);
                    DateTime now = DateTime.Now;
                    daysLeft = (int)expDate.Subtract(now).TotalDays;
                }
                if (showDialog)
                {
                    ActivationExpiredForm f = new ActivationExpiredForm(daysLeft);
                    f.ShowDialog();
                    Utility.setExpirationDateReminder(true);
                }
                else if (14 >= daysLeft && daysLeft >= 3)
                {
                    // eger daha once kullaniciya haber verdirse ve showDialog false ise bir sey yapma
                    if (!Utility.getDateExpirationReminder() || showDialog)
                    {
                        ActivationExpiredForm f = new ActivationExpiredForm(daysLeft);
                        f.ShowDialog();
                        Utility.setExpirationDateReminder(true);
                    }
                }
                else if (3 > daysLeft && daysLeft > -1)
                {
                    ActivationExpiredForm f = new ActivationExpiredForm(daysLeft);
                    f.ShowDialog();
                }
                else
                {
                    Utility.setExpirationDateReminder(false);
                }
            }
            catch (Exception exc)
            {
                Utility.writeLog(exc.Message, true);
            }
        }


        internal Boolean checkIfDateExpired()
        {
            // eger tarih hala en az 1 gun daha var ise(TA_HAS_NOT_EXPIRED) false return eder
            // zaten calistigi icin en az 1 gunu var olacak
            try
            {
                return !ta.IsDateValid(ta.GetFeatureValue("expired_date"), TA_DateCheckFlags.TA_HAS_NOT_EXPIRED);
            }
            catch(Exception exc)
            {
                Utility.writeLog(exc.Message, true);
                return true;
            }
        }
    }
}
