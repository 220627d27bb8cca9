/*
 * Declares bit-flag enumerations, a five-value result set, two trial status codes and a callback
 * delegate that receives a sender plus StatusArgs.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using com.dalvarel.spellchecker;
using Microsoft.Win32;

namespace com.dalvarel.spellchecker
{
    #region =============================  ENUMERATIONS  ===================================

    /// <summary>
    /// Each member is a single distinct bit, so values can be OR-combined; bit 0x08 is left
    /// unassigned.
    /// </summary>
    [Flags]
    enum TA_Flags : uint
    {
        TA_SYSTEM = 0x01,
        TA_USER = 0x02,
        TA_DISALLOW_VM = 0x04,
        TA_UNVERIFIED_TRIAL = 0x10,
        TA_VERIFIED_TRIAL = 0x20
    }

    [Flags]
    enum TA_DateCheckFlags : uint
    {
        TA_HAS_NOT_EXPIRED = 0x01
    }

    enum IsGenuineResult
    {
        Genuine,
        GenuineFeaturesChanged,
        NotGenuine,
        NotGenuineInVM,
        InternetError
    }

    /// <summary>
    /// Not marked Flags, so its two values are separate codes rather than combinable bits.
    /// </summary>
    public enum TA_TrialStatus : uint
    {
        TA_CB_EXPIRED = 0x0,
        TA_CB_EXPIRED_FRAUD = 0x01,
    }

    #endregion

    public delegate void TrialCallbackHandler(object sender, StatusArgs e);
}
