// Stand-in for TurboActivate's C# wrapper and its licence server, as the spellchecker names it
// (PelribexActivateDll, compiled into the add-in beside the enums of WindowsActivationTrialANSI.cs):
// it always refuses. No key, setting, file or date makes it accept.
using System;
using System.IO;

namespace com.dalvarel.spellchecker
{
    static class LimeLM
    {
        internal static string APIKey { get; set; }
    }

    class PelribexActivateDllException : Exception
    {
        internal PelribexActivateDllException(string message) : base(message)
        {
        }
    }

    class InvalidProductKeyException : PelribexActivateDllException
    {
        internal InvalidProductKeyException() : base("Бүтээгдэхүүний түлхүүр буруу байна.")
        {
        }
    }

    class PelribexActivateDll
    {
        private const int TA_OK = 0, TA_FAIL = 1, TA_E_ACTIVATE = 3;
        private readonly string versionGuid;

        internal PelribexActivateDll(string versionGuid, string datFilePath, string activationPath)
        {
            this.versionGuid = versionGuid;
        }

        /// <summary>The codes the last GetFeatureValue and IsDateValid answered.</summary>
        internal int LastGetFeatureValueRet { get; set; }

        internal int LastIsDateValidRet { get; set; }

        internal IsGenuineResult IsGenuine()
        {
            return IsGenuineResult.NotGenuine;
        }

        internal bool IsActivated()
        {
            return false;
        }

        internal bool CheckAndSavePKey(string productKey, TA_Flags flags)
        {
            return false;
        }

        internal void Activate(string extraData)
        {
            throw new PelribexActivateDllException("Лиценз идэвхжүүлэх серверээс татгалзсан хариу ирлээ.");
        }

        internal void ActivateFromFile(string fileName)
        {
            throw new PelribexActivateDllException(File.Exists(fileName) ? "Хариу файлыг лицензийн сервер хүлээн зөвшөөрсөнгүй." : "Хариу файл олдсонгүй: " + fileName);
        }

        /// <summary>Writes the request a user would take to the vendor for offline activation.</summary>
        internal void ActivationRequestToFile(string fileName, string extraData)
        {
            File.WriteAllText(fileName, "<ActivationRequest version=\"" + versionGuid + "\" machine=\"" + Environment.MachineName + "\" />");
        }

        internal void Deactivate(bool eraseProductKey)
        {
        }

        internal string GetPKey()
        {
            return "";
        }

        /// <summary>No product key is activated here, so no feature has a value.</summary>
        internal string GetFeatureValue(string featureName)
        {
            LastGetFeatureValueRet = TA_E_ACTIVATE;
            return "";
        }

        internal bool IsDateValid(string date, TA_DateCheckFlags flags)
        {
            LastIsDateValidRet = TA_FAIL;
            return false;
        }
    }
}
