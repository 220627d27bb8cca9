using System;
using System.Linq;
using System.Windows.Forms;
using com.dalvarel.kimo;
using Microsoft.Win32;
using NetOffice.StandIn;
using Xunit;

namespace Tests
{
    public class KimoLoadTests
    {
        static KimoLoadTests()
        {
            // Office finds the add-in by its ProgId among the loaded assemblies.
            typeof(Addin).Assembly.GetTypes();
        }

        /// <summary>Office starts with Kimo; the user tries a key at the activation form and closes it.</summary>
        internal static OfficeHost Start(string application, string file)
        {
            var host = new OfficeHost(application, file);
            host.Load("com.dalvarel.kimo.Addin");
            return host;
        }

        [Theory]
        [InlineData("word")]
        [InlineData("powerpoint")]
        public void LoadRefusesTheLicenceAndDisablesTheGuardedButtons(string application)
        {
            OfficeHost host;
            using (var dialogs = new Dialogs(Dialogs.TryKeyThenClose))
            {
                host = Start(application, Samples.Word());
                Assert.Contains(dialogs.Messages, m => m.Contains("түлхүүр буруу"));
            }
            var ribbon = host.Addins[0].Ribbon;
            Assert.False(ribbon["btnKimo"].Enabled);
            Assert.False(ribbon["btnFixBaiti"].Enabled);
            Assert.True(ribbon["btnExtend"].Enabled && ribbon["btnExtend"].Visible);
            Assert.Equal("Таны лицензийн хугацаа хугацаа дууссан байна.", ribbon["lblExpireDate"].Label);
            Assert.Equal("Лиценз: XXXX-XXXX-XXXX-XXXX-XXXX", ribbon["lblProductKey"].Label);
            Assert.Single(host.Panes.Panes.Where(p => !p.Deleted && p.ContentControl is TaskPane));
            if (host.Word != null)
                Assert.Contains(host.Word.CommandBars["Text"].Controls, c => c.Caption == "Монгол бичгийн тайлбар");
        }

        [Fact]
        public void ContextMenuItemOpensTheTaskPaneWithTheRightClickedWord()
        {
            using (var dialogs = new Dialogs(Dialogs.TryKeyThenClose))
            {
                var host = Start("word", Samples.Word());
                host.RaiseWindowActivate();
                host.Word.RaiseWindowBeforeRightClick("Монгол хэл бол манай ба".Length);
                host.Word.CommandBars["Text"].FindControl(null, null, "kimo_explain", true, true).Execute();
                var pane = host.Panes.Panes.Single(p => !p.Deleted);
                Assert.True(pane.Visible);
                Assert.Equal("бахархал", ((Control)pane.ContentControl).Controls["searchBox"].Text);
            }
        }

        [Fact]
        public void RegisterAndUnregisterWriteAndRemoveTheOfficeKeys()
        {
            const string key = @"Software\Microsoft\Office\PowerPoint\AddIns\com.dalvarel.kimo.Addin";
            OfficeHost.Register("com.dalvarel.kimo.Addin", true);
            using (var added = Registry.LocalMachine.OpenSubKey(key))
                Assert.Equal(3, added.GetValue("LoadBehavior"));
            OfficeHost.Register("com.dalvarel.kimo.Addin", false);
            Assert.Null(Registry.LocalMachine.OpenSubKey(key));
        }
    }
}
