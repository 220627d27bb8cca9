using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using com.dalvarel.spellchecker;
using Microsoft.Win32;
using NetOffice.StandIn;
using Xunit;
using Resources = com.dalvarel.spellchecker.Properties.Resources;

namespace Tests
{
    public class SpellJobTests
    {
        static readonly RibbonControl control = new RibbonControl("button");

        [Theory]
        [InlineData("word")]
        [InlineData("excel")]
        [InlineData("outlook")]
        [InlineData("powerpoint")]
        public void LoadRefusesTheLicenceAndShowsTheRibbonAndTheTaskPane(string application)
        {
            OfficeHost host;
            using (var dialogs = new Dialogs(Dialogs.TryKeyThenClose))
            {
                host = Spell.Connect(application, "Ñàéí", dialogs).Item1;
                Assert.Contains("Бүтээгдэхүүний түлхүүр буруу байна.", dialogs.Messages);
            }
            var ribbon = host.Addins[0].Ribbon;
            Assert.False(ribbon["btnToUtf8"].Enabled);
            Assert.True(ribbon["btnExtend"].Enabled && ribbon["btnExtend"].Visible);
            Assert.Equal("Лиценз: XXXX-XXXX-XXXX-XXXX-XXXX", ribbon["lblProductKey"].Label);
            Assert.Equal(application == "word", ribbon["btnCheckDoc"].Visible);
            Assert.Single(host.Panes.Panes.Where(p => !p.Deleted && p.ContentControl is translateControl));
            if (host.Word != null)
                Assert.Contains(host.Word.CommandBars["Text"].Controls, c => c.Caption == "Тайлбар");
        }

        [Fact]
        public void InitAddInConfiguresTheSpellerAndAppliesTheAutoCheckToOpenDocuments()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(Resources.RegisterPath))
                key.SetValue("UserSettings", "true");
            var (host, addin) = Spell.Connect("word", "Сайн");
            typeof(Addin).GetMethod("initAddIn", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(addin, null);
            using (var key = Registry.CurrentUser.OpenSubKey(Resources.SpellerRegisterPath))
                Assert.Equal(Path.Combine(Spell.MainPath, "MSSP7MN.DLL"), key.GetValue("DLL"));
            using (var key = Registry.CurrentUser.OpenSubKey(Resources.UserDbRegisterPath))
                Assert.Equal("mn-MN", key.GetValue("2_culturetag"));
            Assert.True(host.Word.Options.CheckSpellingAsYouType);
            Assert.True(host.Word.ActiveDocument.ShowSpellingErrors);
        }

        [Fact]
        public void AutoCheckIsStoredAndAppliedToEveryOpenDocument()
        {
            var (host, addin) = Spell.Connect("word", "Сайн");
            addin.chkAuto_Click(control, false);
            Assert.False(Utility.getUserSettings());
            Assert.False(host.Word.Options.CheckSpellingAsYouType);
            Assert.False(host.Word.ActiveDocument.ShowSpellingErrors);
            addin.chkAuto_Click(control, true);
            Assert.True(host.Word.ActiveDocument.ShowSpellingErrors);
        }

        [Fact]
        public void RegisterAndUnregisterCoverAllFourApplications()
        {
            Spell.Install();
            OfficeHost.Register("com.dalvarel.spellchecker.Addin", true);
            foreach (var application in new[] { "Excel", "Word", "Outlook", "PowerPoint" })
                using (var key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Office\" + application + @"\AddIns\com.dalvarel.spellchecker.Addin"))
                    Assert.Equal(3, key.GetValue("LoadBehavior"));
            OfficeHost.Register("com.dalvarel.spellchecker.Addin", false);
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Office\Outlook\AddIns\com.dalvarel.spellchecker.Addin"));
        }

        [Theory]
        [InlineData("word")]
        [InlineData("excel")]
        [InlineData("outlook")]
        public void SpellingCheckRunsTheHostsCheck(string application)
        {
            var (host, addin) = Spell.Connect(application, "Сайн");
            using (var dialogs = new Dialogs())
            {
                if (application == "word")
                    addin.btnCheckDoc_Click(control);
                else
                    addin.btnCheck_Click(control);
                if (application == "excel")
                    Assert.Equal(new[] { "{F7}" }, host.Excel.SentKeys);
                else
                    Assert.Equal(new[] { Resources.CompletedTheDoc }, dialogs.Messages);
            }
        }

        [Theory]
        [InlineData("word", "Ìîíãîë õýë\nHello 12", "Монгол хэл\nHello 12")]
        [InlineData("excel", "Ìîíãîë\t12\n@Ñàéí\n---\nÍîì", "Монгол\t12\n@Сайн\n---\nНом")]
        [InlineData("outlook", "Ñàéí áàéíà óó,\nBat", "Сайн байна уу,\nBat")]
        [InlineData("powerpoint", "Ñàéí\nnotes: Ìîíãîë\n| Íîì | ¿ã |\nchart: Ñàð | Îí", "Сайн\n| Ном | үг |\nchart: Сар | Он\nnotes: Монгол")]
        public void ToUtf8TurnsLegacyTextIntoCyrillic(string application, string legacy, string unicode)
        {
            var (host, addin) = Spell.Connect(application, legacy);
            using (var dialogs = new Dialogs())
            {
                addin.btnToUtf8_Click(control);
                Assert.Equal(Resources.FileConverted, dialogs.Messages.Last());
            }
            host.Close();
            Assert.Equal(unicode, File.ReadAllText(host.FileName).TrimEnd().Replace(Environment.NewLine, "\n"));
        }

        [Theory]
        [InlineData("excel", "Ìîíãîë\n---\nÍîì", "Монгол\n---\nНом")]
        [InlineData("powerpoint", "Ñàéí\n---\nÌîíãîë", "Сайн\n| Ном |\n---\nМонгол")]
        public void ToUtf8PassesOverAChartSheetAndReachesATableInAPlaceholder(string application, string legacy, string unicode)
        {
            var (host, addin) = Spell.Connect(application, legacy);
            if (application == "excel")
                host.Excel.ActiveWorkbook.Sheets.Insert(0, new NetOffice.ExcelApi.Chart());
            else
                host.PowerPoint.ActivePresentation.Slides[1].Shapes.AddTable(true).AddRow("Íîì");
            using (var dialogs = new Dialogs())
            {
                addin.btnToUtf8_Click(control);
                Assert.Equal(Resources.FileConverted, dialogs.Messages.Last());
            }
            host.Close();
            Assert.Equal(unicode, File.ReadAllText(host.FileName).TrimEnd().Replace(Environment.NewLine, "\n"));
        }

        [Fact]
        public void AboutStartsTheAgentAndAMissingMainModuleIsReported()
        {
            var (_, addin) = Spell.Connect("word", "");
            string log = Path.Combine(Spell.MainPath, "ValmerelAgent.log");
            File.Delete(log);
            addin.btnAbout_Click(control);
            for (int i = 0; i < 100 && !File.Exists(log); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(log));

            Registry.LocalMachine.DeleteSubKeyTree(Spell.RegisterPath);
            try
            {
                using (var dialogs = new Dialogs())
                {
                    addin.btnAbout_Click(control);
                    Assert.Equal(new[] { Resources.MainModuleNotInstalled }, dialogs.Messages);
                }
            }
            finally
            {
                Spell.Install();
            }
        }

        [Fact]
        public void UserDictionaryAddsRefusesAndDeletesWords()
        {
            File.Delete(UserDictionaryForm.DictionaryPath);
            var (_, addin) = Spell.Connect("word", "");
            Func<Form, bool> add = f =>
            {
                var form = (UserDictionaryForm)f;
                foreach (var word in new[] { "хэлбэржүүлэлт", "хэлбэржүүлэлт", "" })
                {
                    form.txtWord.Text = word;
                    form.btnAdd.PerformClick();
                }
                form.Close();
                return true;
            };
            using (var dialogs = new Dialogs(add))
            {
                addin.btnUserDic_Click(control);
                Assert.Equal(new[] { Resources.AddedSuccessful, Resources.InUserDB, Resources.EmptyTextBox }, dialogs.Messages);
            }
            Assert.Equal(new[] { "хэлбэржүүлэлт" }, File.ReadAllLines(UserDictionaryForm.DictionaryPath, Encoding.Unicode));
            Func<Form, bool> delete = f =>
            {
                var form = (UserDictionaryForm)f;
                form.lstWords.SelectedIndex = 0;
                form.btnDelete.PerformClick();
                form.Close();
                return true;
            };
            using (new Dialogs(delete))
                addin.btnUserDic_Click(control);
            Assert.Empty(File.ReadAllLines(UserDictionaryForm.DictionaryPath, Encoding.Unicode));
        }

        [Fact]
        public void ExtendOfflineOpensTheExpiredFormThenTheRequestForm()
        {
            Spell.Online(false);
            try
            {
                Utility.updateExtensionRequestInfo("");
                var (_, addin) = Spell.Connect("word", "");
                string shown = "";
                Func<Form, bool> answer = f =>
                {
                    shown += f.GetType().Name + ";";
                    if (f is ActivationExpiredForm)
                        ((ActivationExpiredForm)f).btnRequest.PerformClick();
                    f.Close();
                    return true;
                };
                using (new Dialogs(answer))
                    addin.btnExtend_Click(control);
                Assert.Equal("ActivationExpiredForm;ExtentionRequestForm;", shown);

                Utility.updateExtensionRequestInfo("2026-12-01");
                using (new Dialogs(f => { shown = ((ExtentionRequestForm)f).lblInfo.Text; f.Close(); return true; }))
                    addin.btnExtend_Click(control);
                Assert.Contains("2026-12-01", shown);
            }
            finally
            {
                Spell.Online(true);
            }
        }

        [Fact]
        public void TransAndMorphShowAndHideTheTaskPane()
        {
            var (host, addin) = Spell.Connect("word", "");
            var pane = host.Panes.Panes.Single(p => !p.Deleted);
            addin.btnTrans_Click(control);
            Assert.True(pane.Visible);
            addin.btnMorph_Click(control);
            Assert.False(pane.Visible);
        }
    }
}
