using System;
using System.Globalization;
using System.IO;
using com.dalvarel.spellchecker;
using Microsoft.Win32;
using Xunit;
using Resources = com.dalvarel.spellchecker.Properties.Resources;

namespace Tests
{
    public class SpellRuleTests
    {
        static SpellRuleTests()
        {
            Spell.Install();
        }

        [Fact]
        public void CharsetConverterMapsLegacyCodesAndKeepsTheRest()
        {
            Assert.Equal("АяУёЁҮүӨө", CharsetConverter.win2utf8("ÀÿÓ¸¨¯¿ªº"));
            Assert.Equal("үҮөӨ Mon 1", CharsetConverter.win2utf8("їЇєЄ Mon 1"));
            Assert.True(CharsetConverter.checkWin2("abcÀ"));
            Assert.False(CharsetConverter.checkWin2("abc Монгол"));
        }

        [Fact]
        public void UserSettingsDefaultToOnAndKeepWhatIsSet()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(Resources.RegisterPath))
                key.DeleteValue("UserSettings", false);
            Assert.True(Utility.getUserSettings());
            Utility.setUserSettings(false);
            Assert.False(Utility.getUserSettings());
            Utility.setUserSettings(true);
        }

        [Fact]
        public void TheExpiryReminderLastsThreeDays()
        {
            Utility.setExpirationDateReminder(true);
            Assert.True(Utility.getDateExpirationReminder());
            using (var key = Registry.CurrentUser.CreateSubKey(Resources.RegisterPath))
                key.SetValue("ReminderDate", DateTime.Now.AddDays(-4).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            Assert.False(Utility.getDateExpirationReminder());
            using (var key = Registry.CurrentUser.OpenSubKey(Resources.RegisterPath))
                Assert.Equal("0", key.GetValue("DateExpireReminder"));
        }

        [Fact]
        public void TheLicenceServerRefusesAndTheDateCheckCountsAsExpired()
        {
            var activate = ValmerelActivate.getInstance();
            Assert.False(activate.IsActivated());
            Assert.Throws<InvalidProductKeyException>(() => activate.checkAndSavePKey("ABCDE-FGHIJ-KLMNO", false));
            Assert.True(activate.checkIfDateExpired());
            Assert.Equal("", activate.getExpireDate());
            Utility.setExpirationDateReminder(true);
            activate.informDateExpiration(false);
            Assert.False(Utility.getDateExpirationReminder());
        }

        [Fact]
        public void TheActivationTrailNamesTheCodesAndMasksTheKey()
        {
            string log = Path.Combine(Spell.Temp, "Dalvarel.ValmeRel.ActivationTrace.log");
            File.WriteAllText(log, new string('x', 300 * 1024));
            ValmerelActivate.getInstance().checkIfDateExpired();
            ActivationLog.Write("checkAndSavePKey: key " + ActivationLog.MaskKey("ABCDEFGHIJ-KLMNO"));
            Assert.True(File.Exists(Path.Combine(Spell.Temp, "Dalvarel.ValmeRel.ActivationTrace.old.log")));
            string trail = File.ReadAllText(log);
            Assert.Contains("TA_GetFeatureValue -> 3 TA_E_ACTIVATE, TA_IsDateValid -> 1 TA_FAIL", trail);
            Assert.Contains("key ABCDEFGHI-****", trail);
            Assert.Matches(@"OFFICE pid=\d+ tid=[1-9]\d* \|", trail);
            Assert.Equal("<none>", ActivationLog.MaskKey("ABC"));
        }
    }
}
