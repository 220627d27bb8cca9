using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using com.dalvarel.spellchecker;
using Microsoft.Win32;
using NetOffice.StandIn;
using Xunit;
using Resources = com.dalvarel.spellchecker.Properties.Resources;
using Settings = com.dalvarel.spellchecker.Properties.Settings;

namespace Tests
{
    public class SpellServiceTests
    {
        static readonly string dictionaryUrl = "http://127.0.0.1:" + KimoService.FreePort() + "/";
        static readonly string trialLog = Path.GetTempFileName();
        static SpellServiceTests()
        {
            new SpellServices.DictionaryServer(dictionaryUrl).Start();
            int trialPort = KimoService.FreePort();
            new SpellServices.TrialServer(trialPort, trialLog).Start();
            Settings.Default["ValmeRelExcelPlugin_PelribexToliService_PelribexDictService"] = dictionaryUrl;
            Settings.Default["TrialHostName"] = "127.0.0.1";
            Settings.Default["TrialPort"] = trialPort;
        }

        static (OfficeHost, translateControl) Pane()
        {
            var (host, _) = Spell.Connect("word", "Би номын сан руу явлаа");
            // Mono posts to one WindowsFormsSynchronizationContext per process, on the thread of its first control;
            // xunit may run this test on another, so a plain context hands the translation's end to the pool,
            // and Translation invokes it on the pane's thread.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            return (host, (translateControl)host.Panes.Panes.Single(p => !p.Deleted).ContentControl);
        }

        static string[] Rows(Control pane)
        {
            var grid = (DataGridView)pane.Controls["dataGridView1"];
            for (int i = 0; i < 600 && grid.Rows.Cast<DataGridViewRow>().Any(r => (string)r.Cells[0].Value == "Хайж байна..."); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray();
        }

        static void Call(object target, string method, params object[] arguments)
        {
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);
        }

        static readonly string[] nomyn =
        {
            "", "§1. ном + ын", "Утга:", "хэвлэсэн буюу бичсэн бичиг", "Холбогдох дүрмүүд:", "ЗАРИМ ТИЙН ЯЛГАЛЫН НӨХЦӨЛИЙГ БИЧИХ НЬ",
            "44.3. Харьяалахын тийн ялгалын -ы, -ий нөхцөлийг",
            "Задаргаа:", "Нэр үг + харьяалах"
        };

        [Fact]
        public void TheDescriptionButtonShowsTheAnalysis()
        {
            var (_, pane) = Pane();
            pane.Controls["transTxtBox"].Text = "номын";
            ((Button)pane.Controls["btnDescription"]).PerformClick();
            var rows = Rows(pane);
            Assert.Equal(nomyn, rows.Select(r => r.StartsWith("44.3.") ? r.Substring(0, nomyn[6].Length) : r).ToArray());
        }

        [Fact]
        public void EnterDescribesAProperNounAndAnUnknownWordIsNotFound()
        {
            var (_, pane) = Pane();
            pane.Controls["transTxtBox"].Text = "Монгол";
            Call(pane, "transTxtBox_KeyDown", pane.Controls["transTxtBox"], new KeyEventArgs(Keys.Return));
            Assert.Equal("§1. Монгол", Rows(pane)[1]);
            Assert.Contains("Оноосон нэр", Rows(pane));
            pane.Controls["transTxtBox"].Text = "ширээ";
            Call(pane, "transTxtBox_KeyDown", pane.Controls["transTxtBox"], new KeyEventArgs(Keys.Return));
            Assert.Equal(new[] { "Үр дүн олдсонгүй" }, Rows(pane));
        }

        [Fact]
        public void TheContextMenuItemShowsTheRightClickedWordsAnalysis()
        {
            var (host, pane) = Pane();
            host.Word.RaiseWindowBeforeRightClick("Би ном".Length);
            host.Word.CommandBars["Text"].FindControl(null, null, "morph", true, true).Execute();
            Assert.True(host.Panes.Panes.Single(p => !p.Deleted).Visible);
            Assert.Equal("номын", pane.Controls["transTxtBox"].Text);
            Assert.Equal("§1. ном + ын", Rows(pane)[1]);
        }

        [Fact]
        public void TranslationShowsExactAndSimilarResultsBehindTheEditionCheck()
        {
            var (_, pane) = Pane();
            pane.go("хэл", 1);
            Assert.Equal(new[] { "", "Exact results", "хэл  [Нэр үг] [хэл.]  ", "    language (ˈlæŋɡwɪdʒ)", "хэл  [Нэр үг] [анат.]  ", "    tongue (tʌŋ)", "Same results", "хэлбэр  [Нэр үг]   ", "    form (fɔːm)" }, Rows(pane));

            using (var key = Registry.LocalMachine.CreateSubKey(Spell.RegisterPath))
                key.SetValue("Edition", "2");
            try
            {
                Call(pane, "translateControl_Load", pane, EventArgs.Empty);
                pane.Controls["transTxtBox"].Text = "номч";
                Call(pane, "goBtn_Click", pane, EventArgs.Empty);
                Assert.Equal("номч  [Тэмдэг нэр]  [яриа.] ", Rows(pane)[2]);
            }
            finally
            {
                Spell.Install();
            }
        }

        [Fact]
        public void AWordNotInTheListOrAStoppedServiceIsNotFound()
        {
            var (_, pane) = Pane();
            pane.go("ширээ", 1);
            Assert.Equal(new[] { "Үр дүн олдсонгүй" }, Rows(pane));
            var service = (System.Web.Services.Protocols.SoapHttpClientProtocol)typeof(Translation)
                .GetField("srv", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Translation.getInstance());
            service.Url = "http://127.0.0.1:" + KimoService.FreePort() + "/";
            try
            {
                pane.go("ном", 1);
                Assert.Equal(new[] { "Үр дүн олдсонгүй" }, Rows(pane));
            }
            finally
            {
                service.Url = dictionaryUrl;
            }
        }

        static Func<Form, bool> Request(string email)
        {
            return f =>
            {
                var form = (ExtentionRequestForm)f;
                form.txtEmail.Text = email;
                form.txtPhone.Text = "99112233";
                form.btnSend.PerformClick();
                form.Close();
                return true;
            };
        }

        [Fact]
        public void TheExtensionRequestReachesTheTrialServer()
        {
            using (var dialogs = new Dialogs(Request("bat@example.mn")))
            {
                new ExtentionRequestForm(true, "").ShowDialog();
                Assert.Equal(new[] { Resources.SendRequestInfo }, dialogs.Messages);
            }
            Assert.Contains("extend pkey= email=bat@example.mn fon=99112233", File.ReadAllText(trialLog));
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), Utility.getExtensionRequestInfo());
        }

        [Fact]
        public void AnExtensionRequestWithoutAnEmailIsRefused()
        {
            int before = File.ReadAllLines(trialLog).Length;
            using (var dialogs = new Dialogs(Request("")))
            {
                new ExtentionRequestForm(true, "").ShowDialog();
                Assert.Equal(new[] { Resources.CheckEmail }, dialogs.Messages);
            }
            Assert.Equal(before, File.ReadAllLines(trialLog).Length);
        }

        [Fact]
        public void CyrillicToLatinRoundTripsEveryLetter()
        {
            var letters = "абвгдеёжзийклмноөпрстуүфхцчшщъыьэюя -_.";
            var convert = new CyrillicToLatin();
            Assert.Equal(letters, convert.latinToCyrillic(convert.cyrillicToLatin(letters)));
            Assert.Equal("", convert.cyrillicToLatin("ABC"));
        }
    }
}
