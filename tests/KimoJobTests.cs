using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Windows.Forms;
using com.dalvarel.kimo;
using Properties = com.dalvarel.kimo.Properties.Resources;
using Microsoft.Win32;
using NetOffice.StandIn;
using Xunit;

namespace Tests
{
    public class KimoJobTests
    {
        static readonly RibbonControl control = new RibbonControl("btnKimo");

        public KimoJobTests()
        {
            KimoService.Use();
        }

        static (OfficeHost, Addin) Connect(string application, string text)
        {
            using (new Dialogs(Dialogs.TryKeyThenClose))
            {
                var host = KimoLoadTests.Start(application, Samples.File(text));
                host.RaiseWindowActivate();
                return (host, (Addin)host.Addins[0].Addin);
            }
        }

        static Func<Form, bool> Options(bool variableWords, bool numbers)
        {
            return form =>
            {
                var options = form as KimoConvertForm;
                if (options == null)
                    return false;
                options.checkBox1.Checked = variableWords;
                options.checkBox2.Checked = numbers;
                options.btnConvert.PerformClick();
                return true;
            };
        }

        [Fact]
        public void WordConvertsEveryParagraphInMongolianScriptWithMongolianDigits()
        {
            var (host, addin) = Connect("word", "Бид 2025 онд шинэ ном уншсан.\nМонгол хэл бол манай бахархал.");
            using (var dialogs = new Dialogs(Options(false, true)))
            {
                addin.btnKimo_Click(control);
                Assert.Contains(Properties.FileConverted, dialogs.Messages);
            }
            var paragraphs = host.Word.ActiveDocument.Paragraphs.Select(p => p.Range).ToList();
            Assert.Equal(2, paragraphs.Count);
            Assert.All(paragraphs, p => Assert.True(p.Text.Any(c => c >= '\u1820' && c <= '\u18AF') && !ConverterAPI.ContainsCyrillic(p.Text.Replace("\r", ""))));
            Assert.Contains("᠒᠐᠒᠕", paragraphs[0].Text);
            Assert.Equal("MongolianScript", host.Word.ActiveDocument.Range(0, paragraphs[0].End - 1).Font.Name);
            host.Close();
            Assert.StartsWith("ᠪᠢᠳ ᠒᠐᠒᠕ ᠣᠨᠳ", File.ReadAllText(host.FileName));
        }

        [Fact]
        public void WordConvertsOnlyTheSelectionAndWritesCaseEndingsApartWithVariableWords()
        {
            var (host, addin) = Connect("word", "Монгол хэл\nБи номын дэлгүүр");
            int start = host.Word.ActiveDocument.Content.Text.IndexOf("номын");
            host.Word.Selection.SetRange(start, start + "номын".Length);
            using (new Dialogs(Options(true, false)))
                addin.btnKimo_Click(control);
            string text = host.Word.ActiveDocument.Content.Text;
            Assert.StartsWith("Монгол хэл\rБи ᠨᠣᠮ\u202Fᠢᠨ дэлгүүр", text);
        }

        [Fact]
        public void PowerPointConvertsTextBoxesAndTableCellsOfEverySlide()
        {
            var (host, addin) = Connect("powerpoint", "Сайн байна уу\n---\nМонгол бичиг\n| ном | үг |\n");
            using (new Dialogs(Options(false, false)))
                addin.btnKimo_Click(control);
            var ranges = host.PowerPoint.ActivePresentation.Slides.SelectMany(s => s.Shapes)
                .SelectMany(s => s.Table == null ? new[] { s.TextFrame.TextRange } : s.Table.Rows.SelectMany(r => r.Cells).Select(c => c.Shape.TextFrame.TextRange)).ToList();
            Assert.Equal(4, ranges.Count);
            Assert.All(ranges, r => Assert.Equal("MongolianScript", r.Font.Name));
            Assert.Equal("ᠨᠣᠮ", ranges[2].Text);
            host.Close();
            Assert.Contains("| ᠨᠣᠮ | ᠦᠭ |", File.ReadAllText(host.FileName));
        }

        [Fact]
        public void PowerPointConvertsTheSameTextOnEachSlideAndATableInAPlaceholder()
        {
            var (host, addin) = Connect("powerpoint", "Монгол\n---\nМонгол\n");
            host.PowerPoint.ActivePresentation.Slides[1].Shapes.AddTable(true).AddRow("ном");
            using (new Dialogs(Options(false, false)))
                addin.btnKimo_Click(control);
            Assert.False(ConverterAPI.ContainsCyrillic(host.DocumentText));
            Assert.Contains("| ᠨᠣᠮ |", host.DocumentText);
        }

        [Fact]
        public void PowerPointConvertsOnlyTheSelectedText()
        {
            var (host, addin) = Connect("powerpoint", "Сайн\nМонгол\n");
            var shapes = host.PowerPoint.ActivePresentation.Slides[1].Shapes;
            host.PowerPoint.ActiveWindow.Selection.Select(shapes[2].TextFrame.TextRange);
            using (new Dialogs(Options(false, false)))
                addin.btnKimo_Click(control);
            Assert.Equal("Сайн", shapes[1].TextFrame.TextRange.Text);
            Assert.Equal("ᠮᠣᠨᠭᠣᠯ", shapes[2].TextFrame.TextRange.Text);
        }

        [Fact]
        public void ADocumentWithoutCyrillicGetsNoTextToConvert()
        {
            var (host, addin) = Connect("word", "Hello world");
            using (var dialogs = new Dialogs(Options(false, false)))
            {
                addin.btnKimo_Click(control);
                Assert.Equal(new[] { Properties.NoTextToConvert }, dialogs.Messages);
            }
            Assert.Equal("Hello world\r", host.Word.ActiveDocument.Content.Text);
        }

        [Theory]
        [InlineData("word")]
        [InlineData("powerpoint")]
        public void AFailedRequestGetsErrorInKimoAndLeavesTheDocument(string application)
        {
            var (host, addin) = Connect(application, "Монгол хэл");
            string before = host.DocumentText;
            KimoService.Use(KimoService.Fake(500, ""));
            using (var dialogs = new Dialogs(Options(false, false)))
            {
                addin.btnKimo_Click(control);
                Assert.Contains(Properties.ErrorInKimo, dialogs.Messages);
            }
            Assert.Equal(before, host.DocumentText);
        }

        [Fact]
        public void CancellingTheProgressDialogLeavesTheDocument()
        {
            var (host, addin) = Connect("word", "Монгол хэл\nсайн үг");
            KimoService.Use(KimoService.Fake(200, "\"ᠮ\"", 1000));
            Func<Form, bool> cancel = f => { if (!(f is ConvertProgress)) return false; ((ConvertProgress)f).btnCancel.PerformClick(); return true; };
            using (var dialogs = new Dialogs(Options(false, false), cancel))
            {
                addin.btnKimo_Click(control);
                Assert.DoesNotContain(Properties.FileConverted, dialogs.Messages);
            }
            System.Threading.Thread.Sleep(1500); // the worker ends its request before the run does
            Assert.Equal("Монгол хэл\rсайн үг\r", host.Word.ActiveDocument.Content.Text);
        }

        [Fact]
        public void TheProgressDialogIsUpdatedOnItsOwnThread()
        {
            var (_, addin) = Connect("powerpoint", "Монгол\nхэл\n");
            KimoService.Use(KimoService.Fake(200, "\"ᠮ\"", 300));
            bool crossThread = false;
            Func<Form, bool> watch = f =>
            {
                var progress = f as ConvertProgress;
                if (progress == null)
                    return false;
                progress.label1.TextChanged += (s, e) => crossThread |= progress.InvokeRequired;
                return true;
            };
            using (var dialogs = new Dialogs(Options(false, false), watch))
            {
                addin.btnKimo_Click(control);
                Assert.Contains(Properties.FileConverted, dialogs.Messages);
            }
            Assert.False(crossThread);
        }

        [Theory]
        [InlineData("word")]
        [InlineData("powerpoint")]
        public void FixBaitiRewritesBaitiSequencesToTungaamal(string application)
        {
            var (host, addin) = Connect(application, "ᠨᠠ᠋ ᠮᠣᠩᠭᠣᠯ\n");
            using (var dialogs = new Dialogs())
            {
                addin.btnFixBaiti_Click(new RibbonControl("btnFixBaiti"));
                Assert.Contains(Properties.FileConverted, dialogs.Messages);
            }
            Assert.Contains("ᠨᠠ᠌ ᠮᠣᠩᠭᠣᠯ", host.DocumentText);
        }

        static Control Pane(OfficeHost host)
        {
            return (Control)host.Panes.Panes.Single(p => !p.Deleted).ContentControl;
        }

        static string[] Shown(Control pane)
        {
            return pane.Controls["flowLayoutPanel1"].Controls.Cast<Control>().Select(c => c.Text).ToArray();
        }

        [Fact]
        public void ExplainButtonShowsEachDefinition()
        {
            var (host, _) = Connect("word", "");
            var pane = Pane(host);
            pane.Controls["searchBox"].Text = "номын";
            ((Button)pane.Controls["button1"]).PerformClick();
            Assert.Equal(new[] { "1. ᠨᠣᠮᠢᠨ", "Утга:", "хэвлэсэн буюу бичсэн бичиг", "Задаргаа:", "Нэр үг + -ын (харьяалахын тийн ялгал)" }, Shown(pane));
        }

        [Fact]
        public void EnterInTheSearchBoxExplainsItsWords()
        {
            var (host, _) = Connect("word", "");
            var pane = Pane(host);
            pane.Controls["searchBox"].Text = "сайн үг";
            pane.GetType().GetMethod("searchBox_KeyPress", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(pane, new object[] { pane.Controls["searchBox"], new KeyPressEventArgs('\r') });
            Assert.Contains("1. ᠰᠠᠢᠨ", Shown(pane));
            Assert.Contains("2. ᠦᠭ", Shown(pane));
        }

        [Fact]
        public void TheContextMenuExplainsTheRightClickedWord()
        {
            var (host, _) = Connect("word", "Манай бахархал");
            host.Word.RaiseWindowBeforeRightClick(8);
            host.Word.CommandBars["Text"].FindControl(null, null, "kimo_explain", true, true).Execute();
            Assert.Contains("бахархах сэтгэл, омогшил", Shown(Pane(host)));
        }

        [Theory]
        [InlineData(200, "null", "Тайлбар олдсонгүй.")]
        [InlineData(500, "", "Хайлт хийхэд асуудал гарлаа. Та түр хүлээгээд дахин оролдоно уу.")]
        public void AnEmptyReplyOrAnErrorShowsItsLabel(int status, string reply, string label)
        {
            var (host, _) = Connect("word", "");
            var pane = Pane(host);
            KimoService.Use(KimoService.Fake(status, reply));
            pane.Controls["searchBox"].Text = "ном";
            ((Button)pane.Controls["button1"]).PerformClick();
            Assert.Equal(new[] { label }, Shown(pane));
        }

        [Fact]
        public void InputWithoutAMongolianLetterIsRefused()
        {
            var (host, _) = Connect("word", "");
            var pane = Pane(host);
            pane.Controls["searchBox"].Text = "hello";
            using (var dialogs = new Dialogs())
            {
                ((Button)pane.Controls["button1"]).PerformClick();
                Assert.Equal(new[] { "Та үгээ оруулна уу." }, dialogs.Messages);
            }
        }

        static void ClearExtensionRequest()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Dalvarel\Kimo"))
                key.DeleteValue("ExtentionRequestInfo", false);
        }

        static Func<Form, bool> Request(string email, string phone)
        {
            return form =>
            {
                if (form is ActivationExpiredForm)
                    ((ActivationExpiredForm)form).btnExtend.PerformClick();
                else if (form is ExtentionRequestForm)
                {
                    var request = (ExtentionRequestForm)form;
                    request.txtEmail.Text = email;
                    request.txtPhone.Text = phone;
                    request.btnSend.PerformClick();
                    request.Close();
                }
                else
                    return false;
                return true;
            };
        }

        [Fact]
        public void ExtensionRequestIsSentRecordedAndShownNextTime()
        {
            ClearExtensionRequest();
            var (_, addin) = Connect("word", "");
            using (var dialogs = new Dialogs(Request("bat@example.mn", "99112233")))
            {
                addin.btnExtend_Click(new RibbonControl("btnExtend"));
                Assert.Contains("Сунгалтын хүсэлт илгээгдлээ.", dialogs.Messages);
            }
            Assert.Contains("\"email\":\"bat@example.mn\",\"phone\":\"99112233\"", File.ReadAllText(KimoService.LogFile));
            string shown = null;
            using (new Dialogs(f => { shown = f.Controls.Cast<Control>().First().Text; f.Close(); return true; }))
                addin.btnExtend_Click(new RibbonControl("btnExtend"));
            Assert.Contains(DateTime.Now.ToString("yyyy-MM-dd"), shown);
        }

        [Fact]
        public void AnExtensionRequestWithoutAnEmailIsRefusedAndNotRecorded()
        {
            ClearExtensionRequest();
            var (_, addin) = Connect("word", "");
            using (var dialogs = new Dialogs(Request("", "99112233")))
            {
                addin.btnExtend_Click(new RibbonControl("btnExtend"));
                Assert.Contains(dialogs.Messages, m => m.StartsWith("Хүсэлт илгээж чадсангүй."));
            }
            Assert.Equal("", Utility.getExtensionRequestInfo());
        }

        [Fact]
        public void ExceptionsReachTheServiceLog()
        {
            Assert.True(ControlAPI.SendException(new InvalidOperationException("kimo broke here")).Result);
            Assert.Contains("kimo broke here", File.ReadAllText(KimoService.LogFile));
        }

        [Fact]
        public void ARequestWithoutAValidSignatureIsRefused()
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("Kimo-Message", Security.Generate().Item1);
                client.DefaultRequestHeaders.Add("Kimo-Signature", "0123456789abcdef0123456789abcdef");
                var response = client.PostAsync(KimoService.Url + "/office-api/kimo", new StringContent("\"ном\"")).Result;
                Assert.Equal(401, (int)response.StatusCode);
            }
        }
    }
}
