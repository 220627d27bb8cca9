// Stand-in for TurboActivate's C# wrapper and its licence server, as Kimo names it
// (TACSharp.NET45.PelribexActivateDll): it always refuses. No key, setting, file or date makes it accept.
using System;
using System.IO;

namespace TACSharp.NET45
{
    public enum TA_Errors
    {
        TA_OK = 0,
        TA_FAIL = 1,
        TA_E_PKEY = 2,
        TA_E_ACTIVATE = 3,
        TA_E_PKEY_EXPIRED = 13,
        TA_E_INPUT = 19
    }

    [Flags]
    public enum TA_Flags : uint
    {
        TA_SYSTEM = 0x01,
        TA_USER = 0x02
    }

    [Flags]
    public enum TA_DateCheckFlags : uint
    {
        TA_HAS_NOT_EXPIRED = 0x01
    }

    public enum IsGenuineResult
    {
        Genuine,
        GenuineFeaturesChanged,
        NotGenuine,
        NotGenuineInVM,
        InternetError
    }

    public static class LimeLM
    {
        public static string APIKey { get; set; }
    }

    public class PelribexActivateDllException : Exception
    {
        public PelribexActivateDllException(string message) : base(message)
        {
        }
    }

    public class PelribexActivateDll
    {
        private readonly string versionGuid;

        public PelribexActivateDll(string versionGuid, string datFilePath, string activationPath)
        {
            this.versionGuid = versionGuid;
        }

        public IsGenuineResult IsGenuine()
        {
            return IsGenuineResult.NotGenuine;
        }

        public bool IsActivated()
        {
            return false;
        }

        public int CheckAndSavePKey(string productKey, TA_Flags flags)
        {
            return (int)TA_Errors.TA_E_PKEY;
        }

        public int Activate()
        {
            return (int)TA_Errors.TA_E_PKEY;
        }

        public int Deactivate()
        {
            return (int)TA_Errors.TA_E_ACTIVATE;
        }

        public int ActivateFromFile(string fileName)
        {
            return File.Exists(fileName) ? (int)TA_Errors.TA_E_ACTIVATE : (int)TA_Errors.TA_E_INPUT;
        }

        /// <summary>Writes the request a user would take to the vendor for offline activation.</summary>
        public int ActivationRequestToFile(string fileName)
        {
            try
            {
                File.WriteAllText(fileName, "<ActivationRequest version=\"" + versionGuid + "\" machine=\"" + Environment.MachineName + "\" />");
                return (int)TA_Errors.TA_OK;
            }
            catch (Exception)
            {
                return (int)TA_Errors.TA_E_INPUT;
            }
        }

        public string GetPKey()
        {
            return "";
        }

        /// <summary>No product key is activated here, so no feature has a value.</summary>
        public string GetFeatureValue(string featureName)
        {
            return "";
        }

        public bool IsDateValid(string date, TA_DateCheckFlags flags)
        {
            return false;
        }

        public string getActivationException(int code, string extra = "")
        {
            switch ((TA_Errors)code)
            {
                case TA_Errors.TA_OK:
                    return "";
                case TA_Errors.TA_E_PKEY:
                    return "Бүтээгдэхүүний түлхүүр буруу эсвэл идэвхжүүлэх боломжгүй байна." + extra;
                case TA_Errors.TA_E_ACTIVATE:
                    return "Лиценз идэвхжүүлэх серверээс татгалзсан хариу ирлээ." + extra;
                case TA_Errors.TA_E_PKEY_EXPIRED:
                    return "Бүтээгдэхүүний түлхүүрийн хугацаа дууссан байна." + extra;
                case TA_Errors.TA_E_INPUT:
                    return "Файлыг уншиж эсвэл бичиж чадсангүй." + extra;
                default:
                    return "Лиценз идэвхжүүлэхэд алдаа гарлаа (" + code + ")." + extra;
            }
        }
    }
}
