/*
 * Hosts the add-in inside Word or PowerPoint. On connection it records which host it runs in,
 * checks licence activation and, in Word, puts an explanation button on the text context menus.
 * After startup it hooks window-activation events so that a right-docked custom task pane is
 * rebuilt whenever a different window becomes active. Ribbon callbacks send button clicks to
 * WordAddin or PowerPointAddin and take labels, images, visibility and enabled state from the host
 * flags and activation data. The isWord and isPowerPoint flags, set once in Addin_OnConnection,
 * steer most methods, and the static taskPane is shared by the context-menu handler, the factory
 * callback and the window handlers. Static registration methods write and remove the COM and
 * Office add-in registry keys for the machine and for the last logged-on user.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading.Tasks;
using com.dalvarel.kimo.Properties;
using Microsoft.Win32;
using NetOffice;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.Tools;
using NetOffice.WordApi.Enums;

namespace com.dalvarel.kimo
{
    /// <summary>
    /// The name and description here match _addinFriendlyName and _addinDescription, and the ProgId
    /// matches _prodId, which RegisterFunction writes into the Office add-in keys, so a change to
    /// one side should be repeated on the other.
    /// </summary>
    [COMAddin("Dalvarel Kimo addin for Microsoft Office", "Cyrillic to Mongolian Script converter addin for Microsoft Office", LoadBehavior.LoadAtStartup)]
    [ProgId("com.dalvarel.kimo.Addin")]
    [Guid("C332EDC4-EB13-40EE-AB21-1508D377D8F5")]
    [ComVisible(true)]
    [CustomUI("RibbonUI.xml", true)]
    public class Addin : NetOffice.OfficeApi.Tools.COMAddin, NetOffice.Tools.Native.IDTExtensibility2, NetOffice.OfficeApi.Native.IRibbonExtensibility
    {
        /// <summary>
        /// Set only in Addin_OnConnection; at most one of isPowerPoint and isWord is true, and when
        /// neither is, the click handlers fall through without acting.
        /// </summary>
        private bool isPowerPoint;

        private bool isWord;

        /// <summary>
        /// Static last-activated Word window; wordWindowActivateEvent compares the incoming window
        /// against it so that re-activating the same window does not rebuild the task pane.
        /// </summary>
        private static NetOffice.WordApi.Window currentWordWindow;

        private static NetOffice.PowerPointApi.DocumentWindow currentPpWindow;

        private NetOffice.PowerPointApi.Application powerPointApplication;

        /// <summary>
        /// True only once checkActivation finds the licence activated; getEnabled returns it for
        /// every ribbon control, and Addin_OnStartupComplete uses it to choose between initAddIn
        /// and disableAddInTab.
        /// </summary>
        private bool spellerIsActive;

        private NetOffice.WordApi.Application wordApplication;

        /// <summary>
        /// Guards AddContextMenuItemIfNotExist against adding a second button to each menu;
        /// removeItemsFromContextMenu clears it again.
        /// </summary>
        private bool contextMenuAdded;

        /// <summary>
        /// Kept from the first CTPFactoryAvailable call so the window-activation handlers can pass
        /// it back in and build a fresh pane.
        /// </summary>
        private object _CTPFactoryInst;

        /// <summary>
        /// Static and single: RemoveOrphanedTaskPanes deletes the current pane before
        /// CTPFactoryAvailable assigns a new one.
        /// </summary>
        private static _CustomTaskPane taskPane;

        private const string _prodId = "com.dalvarel.kimo.Addin";

        private const string _addinFriendlyName = "Dalvarel Kimo addin for Microsoft Office";

        private const string _addinDescription = "Cyrillic to Mongolian Script converter addin for Microsoft Office";

        // The ribbon control interface
        internal NetOffice.OfficeApi.Native.IRibbonUI RibbonUI { get; private set; }

        /// <summary>
        ///     Constructor
        /// </summary>
        public Addin()
        {
            // The host calls OnConnection before OnStartupComplete, so the host flags and
            // spellerIsActive are already set when Addin_OnStartupComplete runs.
            OnStartupComplete += Addin_OnStartupComplete;
            OnDisconnection += Addin_OnDisconnection;
            OnConnection += Addin_OnConnection;
        }

        /// <summary>
        /// The event subscriptions need wordApplication or powerPointApplication, which only
        /// Addin_OnConnection assigns, so they are made here rather than in the constructor.
        /// </summary>
        private void Addin_OnStartupComplete(ref Array custom)
        {
            // When activation failed, disableAddInTab invalidates the ribbon so that Office
            // re-queries getEnabled, which then returns false.
            if (spellerIsActive)
                initAddIn();
            else
                disableAddInTab();

            if (isWord)
            {
                wordApplication.WindowActivateEvent += wordWindowActivateEvent;
                wordApplication.DocumentOpenEvent += wordDocumentOpenEvent;
                wordApplication.NewDocumentEvent += wordNewDocumentEvent;
                // The right-click handler trims the selection before the context menu opens, so
                // the explain button later reads the trimmed word under the cursor.
                wordApplication.WindowBeforeRightClickEvent += appWindowBeforeRightClick;
            }
            else if (isPowerPoint)
                powerPointApplication.WindowActivateEvent += powerPointWindowActivateEvent;
        }

        /// <summary>
        ///     This method is called, when this addin is loaded.
        /// </summary>
        /// <param name="Application">host application</param>
        /// <param name="ConnectMode">host load behavior</param>
        /// <param name="AddInInst">addin type library instance</param>
        /// <param name="custom">none</param>
        internal void Addin_OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst,
            ref Array custom)
        {
            try
            {
                // The host is recognised by the runtime type of Application; any other host leaves
                // both flags false.
                if (Application is NetOffice.WordApi.Application)
                {
                    isWord = true;
                    wordApplication = (NetOffice.WordApi.Application)Application;
                    // Removing first deletes any kimo_explain buttons still in the menus and
                    // resets them, so exactly one fresh button per menu follows.
                    removeItemsFromContextMenu();
                    AddContextMenuItemIfNotExist();
                }
                else if (Application is NetOffice.PowerPointApi.Application)
                {
                    isPowerPoint = true;
                    powerPointApplication = (NetOffice.PowerPointApi.Application)Application;
                }
            }
            catch (Exception error)
            {
                // Errors are only logged, and the activation check below still runs.
                Utility.writeLog(error.Message, true);
            }

            checkActivation();
        }

        private void checkActivation()
        {
            if (ValmerelActivate.getInstance().IsActivated())
            {
                if (Utility.getExtensionRequestInfo().Equals(""))
                    ValmerelActivate.getInstance().informDateExpiration(false);
                spellerIsActive = true;
            }
            else
            {
                ValmerelActivate.getInstance().startActivateProcess();
                if (ValmerelActivate.getInstance().IsActivated())
                    spellerIsActive = true;
            }
        }

        /// <summary>
        /// Expands the selection to the whole word, then pulls its end back by as many characters
        /// as Trim removed. Example: expanded text "word " has length 5 and trims to "word" of
        /// length 4, so MoveEnd gets -1 and the trailing space leaves the selection.
        /// </summary>
        private void appWindowBeforeRightClick(NetOffice.WordApi.Selection selection, ref bool cancel)
        {
            selection.Expand(WdUnits.wdWord);
            var selectionText = selection.Text.Trim().ToLower();
            selection.MoveEnd(WdUnits.wdCharacter, selectionText.Length - selection.Text.Length);
        }

        private void AddContextMenuItemIfNotExist()
        {
            if (contextMenuAdded)
                return;

            try
            {
                // Both Word context menus for plain text and for text inside a table get the
                // button.
                string[] menuList = { "Text", "Table text" };

                foreach (var menuType in menuList)
                {
                    var commandBar = wordApplication.CommandBars[menuType];

                    int beginGroup = 1;
                    // Looks for controls tagged "translate" and "morph" anywhere on the bar,
                    // including hidden and nested ones.
                    var translateButton = (CommandBarButton)commandBar.FindControl(MsoControlType.msoControlButton,
                        Type.Missing, "translate", true, true);
                    var morphButton =
                        (CommandBarButton)commandBar.FindControl(MsoControlType.msoControlButton, Type.Missing,
                            "morph", true, true);

                    // When both of those buttons exist, the new button is inserted at position 3,
                    // after them; otherwise it goes first at position 1.
                    if (translateButton != null && morphButton != null)
                        beginGroup = 3;

                    // Temporary: true keeps Office from saving the button with the customisations,
                    // and the tag "kimo_explain" is what removeItemsFromContextMenu searches for.
                    var button = (CommandBarButton)commandBar.Controls.Add(MsoControlType.msoControlButton,
                        Type.Missing, Type.Missing, Before: beginGroup, Temporary: true);
                    button.Tag = "kimo_explain";
                    button.Caption = "Монгол бичгийн тайлбар";
                    button.ClickEvent += onExplainClick;
                }

                // Set only after both menus succeed; if an exception stops the loop partway, the
                // flag stays false and a later call adds the buttons again.
                contextMenuAdded = true;
            }
            catch (Exception exc)
            {
                // The exception is reported on a background task whose result is discarded, so
                // menu setup never waits on it.
                _ = Task.Run(() => { return ControlAPI.SendException(exc); });
            }
        }


        private void removeItemsFromContextMenu()
        {
            if (wordApplication == null)
                return;
            try
            {
                string[] menuList = { "Text", "Table text" };

                foreach (var menuType in menuList)
                {
                    var commandBar = wordApplication.CommandBars[menuType];


                    // FindControl returns one match at a time, so the loop keeps deleting until no
                    // control tagged kimo_explain is left.
                    CommandBarControl explainButton;
                    do
                    {
                        explainButton = commandBar.FindControl(MsoControlType.msoControlButton, Type.Missing,
                            "kimo_explain", true, true);
                        if (explainButton != null)
                            explainButton.Delete(true);
                    } while (explainButton != null);

                    // Reset restores the command bar to its built-in state after the deletions.
                    commandBar.Reset();
                }

                contextMenuAdded = false;
            }
            catch (Exception exc)
            {
                _ = Task.Run(() => { return ControlAPI.SendException(exc); });
            }
            
        }

        /// <summary>
        /// Does nothing until CTPFactoryAvailable has created a pane; otherwise it shows the pane
        /// and raises the explanation request with the host's selected text.
        /// </summary>
        private void onExplainClick(CommandBarButton ctrl, ref bool cancelDefault)
        {
            if (taskPane == null)
                return;
            taskPane.Visible = true;
            string text;

            if (isWord)
                text = wordApplication.Selection.Text;
            else if (isPowerPoint)
                text = powerPointApplication.ActiveWindow.Selection.TextRange.Text;
            else
                return;

            KimoEvents.InvokeExplanationRequested(text);
        }

        /// <summary>
        /// Office calls this with the pane factory, and the window-activation handlers call it
        /// again with the stored factory. The new pane is docked right, kept out of top and bottom
        /// docking, and hidden until onExplainClick shows it.
        /// </summary>
        public override void CTPFactoryAvailable(object CTPFactoryInst)
        {
            _CTPFactoryInst = CTPFactoryInst;
            try
            {
                if (CTPFactoryInst != null)
                {
                    // If neither host flag is set, parentObject stays null when passed to the
                    // factory.
                    COMObject parentObject = null;

                    if (isWord)
                        parentObject = wordApplication;
                    else if (isPowerPoint)
                        parentObject = powerPointApplication;

                    // The control is named by the full type name of TaskPane, built from its
                    // namespace and class name.
                    taskPane = new ICTPFactory(parentObject, CTPFactoryInst).CreateCTP(
                        typeof(TaskPane).Namespace + "." + typeof(TaskPane).Name,
                        "КиМо хөрвүүлэгч"
                    );

                    taskPane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                    taskPane.DockPositionRestrict = MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoHorizontal;
                    taskPane.Width = 280;
                    taskPane.Visible = false;
                    // AdjustTaskPaneWidth reads the static taskPane, so it must run after the
                    // assignment above; it replaces the width of 280 set just before.
                    AdjustTaskPaneWidth();

                    NetOffice.OfficeApi.Tools.ITaskPane taskPaneContent = taskPane.ContentControl as NetOffice.OfficeApi.Tools.ITaskPane;

                    if (taskPaneContent != null)
                    {
                        // Registers the content and connects it with this add-in as its custom
                        // argument; RemoveOrphanedTaskPanes undoes both steps.
                        TaskPaneInstances.Add(taskPaneContent);
                        taskPaneContent.OnConnection(parentObject, null, new object[] { this });
                        // Marks Word's Normal template as saved so that changes made while
                        // building the pane do not leave it flagged as modified.
                        if (isWord)
                            wordApplication.NormalTemplate.Saved = true;
                    }
                }
            }
            catch (Exception exc)
            {
                _ = Task.Run(() => { return ControlAPI.SendException(exc); });
            }
        }

        private void RemoveOrphanedTaskPanes()
        {
            if (taskPane != null)
            {
                var content = taskPane.ContentControl as NetOffice.OfficeApi.Tools.ITaskPane;
                // OnDisconnection is called only when the content was still registered, then the
                // pane itself is deleted and disposed.
                if (TaskPaneInstances.Remove(content))
                    content.OnDisconnection();
                taskPane.Delete();
                taskPane.Dispose();
            }
        }

        private void AdjustTaskPaneWidth()
        {
            // Example: at 144 DPI the factor is 1.5, giving a width of 420; at 96 DPI it stays
            // 280.
            int width = 280;
            // Get the Windows display scaling factor
            float scalingFactor = GetWindowsScalingFactor();
            taskPane.Width = (int)(width * scalingFactor);
        }

        private float GetWindowsScalingFactor()
        {
            // A Graphics for the desktop handle (IntPtr.Zero) gives the screen DPI; dividing by 96
            // gives 1.0 at 96 DPI and 1.25 at 120 DPI.
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
            {
                return g.DpiX / 96f; // Assuming 96 DPI is the base DPI
            }
        }

        private void initAddIn()
        {
        }

        private void disableAddInTab()
        {
            // Invalidate makes Office call every ribbon callback again, so getEnabled and
            // getVisible are re-evaluated.
            RibbonUI.Invalidate();
        }

        public void wordDocumentOpenEvent(NetOffice.WordApi.Document Doc)
        {

        }

        public void wordNewDocumentEvent(NetOffice.WordApi.Document Doc)
        {

        }

        public void wordWindowActivateEvent(NetOffice.WordApi.Document Doc, NetOffice.WordApi.Window wn)
        {
            // Acts only on a change of window, and rebuilds the pane only when Word shows each
            // window in the taskbar.
            if (currentWordWindow != wn)
            {
                currentWordWindow = wn;
                if (wordApplication.ShowWindowsInTaskbar)
                {
                    RemoveOrphanedTaskPanes();
                    CTPFactoryAvailable(_CTPFactoryInst);
                }
            }
        }

        public void powerPointWindowActivateEvent(NetOffice.PowerPointApi.Presentation Pres, NetOffice.PowerPointApi.DocumentWindow wn)
        {
            // Unlike the Word handler, PowerPoint rebuilds the pane on every change of window
            // without a taskbar check.
            if (currentPpWindow != wn)
            {
                currentPpWindow = wn;

                RemoveOrphanedTaskPanes();
                CTPFactoryAvailable(_CTPFactoryInst);
            }
        }


        /// <summary>
        ///     This method is called, when this addin is unloaded.
        /// </summary>
        /// <param name="RemoveMode">host unload behavior</param>
        /// <param name="custom">none</param>
        private void Addin_OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            // Only Word gets context-menu buttons, so only Word needs them removed on unload.
            if (isWord)
                removeItemsFromContextMenu();
        }

        /// <summary>
        ///     This method called, when an exception is raised with code from CallbackInvoke, IDTExtensibility2 or IRibbonExtensibility
        /// </summary>
        /// <param name="methodKind">location of error</param>
        /// <param name="exception">exception object</param>
        protected override void OnError(ErrorMethodKind methodKind, Exception exception)
        {
            // Only the method kind is logged; the exception object is not written.
            Utility.writeLog("An error occurend in " + methodKind.ToString(), true);
        }

        /// <summary>
        ///     Callback from customUI part for ribbon customization
        /// </summary>
        /// <param name="ribbonUI">ribbon control interface</param>
        public void OnLoadRibbonUI(NetOffice.OfficeApi.Native.IRibbonUI ribbonUI)
        {
            // Stored so that disableAddInTab can invalidate the ribbon later.
            RibbonUI = ribbonUI;
        }

        /// <summary>
        ///     Method to call on interaction custom  ribbon controls
        /// </summary>
        /// <param name="control">control interface</param>
        public void btnKimo_Click(IRibbonControl control)
        {
            // A new WordAddin or PowerPointAddin is created for each click and handed the host
            // application.
            if (isWord)
            {
                new WordAddin().ConvertToMongolianScript(wordApplication);
            }
            else if (isPowerPoint)
            {
                new PowerPointAddin().ConvertToMongolianScript(powerPointApplication);
            }
        }

        public void btnFixBaiti_Click(IRibbonControl control)
        {
            if (isWord)
            {
                new WordAddin().ConvertBaitiToTungaamal(wordApplication);
            }
            else if (isPowerPoint)
            {
                new PowerPointAddin().ConvertBaitiToTungaamal(powerPointApplication);
            }
        }

        public void btnExtend_Click(IRibbonControl control)
        {
            // If getExtensionRequestInfo returns an empty string, the expiration notice is raised
            // with true; otherwise the extension form opens modally with the returned value.
            var extensionRequestDate = Utility.getExtensionRequestInfo();
            if (extensionRequestDate.Equals(""))
            {
                ValmerelActivate.getInstance().informDateExpiration(true);
            }
            else
            {
                var extendForm = new ExtentionRequestForm(false, extensionRequestDate);
                extendForm.ShowDialog();
            }
        }

        public Bitmap getImage(IRibbonControl control)
        {
            // Several ids share one image, and btnKimo uses the same image as btnAbout; unknown
            // ids get null.
            switch (control.Id)
            {
                case "btnCheck":
                case "btnCheckDoc":
                    return Resources.imgCheckDoc;
                case "btnKimo":
                    return Resources.imgAbout;
                case "btnFixBaiti":
                    return Resources.imgUtf8;
                case "btnAbout":
                case "btnExtend":
                    return Resources.imgAbout;
                case "btnTrans":
                    return Resources.imgTrans;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Every control is enabled or disabled together, according to the activation result.
        /// </summary>
        public bool getEnabled(IRibbonControl control)
        {
            return spellerIsActive;
        }

        public string getLabelExpireDate(IRibbonControl control)
        {
            var expireDate = ValmerelActivate.getInstance().getExpireDate();
            // An empty expire date from ValmerelActivate gives the expired-licence label instead
            // of a date.
            if (expireDate != "")
                return "Таны лицензийн дуусах хугацаа: " + expireDate;

            return "Таны лицензийн хугацаа хугацаа дууссан байна.";
        }

        public string getLabelProductKey(IRibbonControl control)
        {
            // Shows the first ten characters of the key followed by fixed masked groups; an empty
            // key shows only the masked groups.
            var key = ValmerelActivate.getInstance().getProductKey();
            if (key != "")
                key = key.Substring(0, 10);
            return "Лиценз: " + key + "XXXX-XXXX-XXXX-XXXX-XXXX";
        }

        public bool getVisible(IRibbonControl control)
        {
            // btnCheck is visible only when the host is neither Word nor PowerPoint, chkAuto and
            // btnCheckDoc only in Word, grpSpell anywhere except PowerPoint, lblExpireDate and
            // unknown ids always.
            switch (control.Id)
            {
                case "btnCheck":
                    if (!isWord && !isPowerPoint)
                        return true;
                    break;
                case "chkAuto":
                case "btnCheckDoc":
                    if (isWord)
                        return true;
                    break;
                case "grpSpell":
                    if (!isPowerPoint)
                        return true;
                    break;
                case "lblExpireDate":
                    return true;
                case "btnExtend":
                    if (ValmerelActivate.getInstance().getExpireDate() != "")
                    {
                        // The expire date string is parsed with Convert.ToDateTime, which uses the
                        // current culture.
                        var expireDateStr = Convert.ToDateTime(ValmerelActivate.getInstance().getExpireDate());
                        var now = DateTime.Now;
                        // TotalDays is truncated toward zero: 14.9 days becomes 14 and shows the
                        // button, 15.2 becomes 15 and hides it, and a past date is negative and
                        // shows it.
                        if ((int)expireDateStr.Subtract(now).TotalDays <= 14)
                            return true;
                    }
                    else
                    {
                        // With no expire date at all, the extend button is always shown.
                        return true;
                    }

                    break;
                default:
                    return true;
            }

            return false;
        }

        private static void p_Exited(object sender, EventArgs e)
        {
            ((System.Diagnostics.Process)sender).Exited -= p_Exited;
        }

        /// <summary>
        /// Returns the SID of the Windows identity the process runs under, or null if reading it
        /// throws.
        /// </summary>
        private static string GetInteractiveUserSid()
        {
            try
            {
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    return identity?.User?.Value;
                }
            }
            catch (Exception exc)
            {
                _ = Task.Run(() => { return ControlAPI.SendException(exc); });
            }
            return null;
        }

        /// <summary>
        /// Reads the last logged-on user's SID from the LogonUI key under HKEY_LOCAL_MACHINE;
        /// returns null when the key or value is absent or reading throws.
        /// </summary>
        private static string GetLastLoggedInUserSID()
        {
            const string regKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\LogonUI";
            const string sidPropertyName = "LastLoggedOnUserSID";

            try
            {
                using (var registryKey = Registry.LocalMachine.OpenSubKey(regKeyPath))
                {
                    if (registryKey != null)
                    {
                        var sidValue = registryKey.GetValue(sidPropertyName);
                        if (sidValue != null)
                        {
                            return sidValue.ToString();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                _ = Task.Run(() => { return ControlAPI.SendException(exc); });
            }
            return null;
        }

        /// <summary>
        /// Runs during COM registration. It writes the assembly CodeBase and the Programmable key
        /// under the class CLSID, then the Office add-in keys. One try block covers all steps, so a
        /// failure at any step skips the remaining keys.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterFunction(Type type)
        {
            try
            {
                string[] officeAppKeys = { "Word", "PowerPoint" };

                var assembly = Assembly.GetAssembly(typeof(Addin));
                using (
                    var key = Registry.ClassesRoot.CreateSubKey("CLSID\\{" + type.GUID.ToString().ToUpper() +
                                                                "}\\InprocServer32\\1.0.0.0"))
                {
                    key.SetValue("CodeBase", assembly.CodeBase);
                }

                Registry.ClassesRoot.CreateSubKey("CLSID\\{" + type.GUID.ToString().ToUpper() + "}\\Programmable").Close();

                // The default value of this interface key is written only when none exists, so an
                // existing value is kept.
                using (var key = Registry.ClassesRoot.CreateSubKey("Interface\\{000C0601-0000-0000-C000-000000000046}"))
                {
                    var def = key.GetValue("") as string;
                    if (def == null)
                        key.SetValue("", "Office .NET Framework Lockback Bypass Key");
                }

                foreach (string item in officeAppKeys)
                {
                    string addInKey = @"Software\Microsoft\Office\" + item + @"\AddIns\";

                    // Each host gets LoadBehavior, FriendlyName and Description under its
                    // machine-wide AddIns key named by _prodId.
                    Registry.LocalMachine.CreateSubKey(addInKey + _prodId).Close();
                    var key = Registry.LocalMachine.OpenSubKey(addInKey + _prodId, true);
                    key.SetValue("LoadBehavior", (int)LoadBehavior.LoadAtStartup);
                    key.SetValue("FriendlyName", _addinFriendlyName);
                    key.SetValue("Description", _addinDescription);
                    key.Close();
                }

                foreach (string item in officeAppKeys)
                {
                    string addInKey = @"Software\Microsoft\Office\" + item + @"\AddIns\";
                    // The same values are written under HKEY_USERS for the SID returned by
                    // GetLastLoggedInUserSID, which is read again for each host.
                    var sid = GetLastLoggedInUserSID();
                    Registry.Users.CreateSubKey(sid + "\\" + addInKey + _prodId).Close();
                    var key = Registry.Users.OpenSubKey(sid + "\\" + addInKey + _prodId, true);
                    key.SetValue("LoadBehavior", (int)LoadBehavior.LoadAtStartup);
                    key.SetValue("FriendlyName", _addinFriendlyName);
                    key.SetValue("Description", _addinDescription);
                    key.Close();
                }
            }
            catch (Exception exc)
            {
                _ = Task.Run(() => { return ControlAPI.SendException(exc); });
            }
        }

        /// <summary>
        /// Deletes the Programmable key and the machine-wide and per-user add-in keys; the false
        /// argument makes a missing key no error.
        /// </summary>
        [ComUnregisterFunction]
        public static void UnregisterFunction(Type type)
        {
            try
            {
                string[] officeAppKeys = { "Word", "PowerPoint" };

                Registry.ClassesRoot.DeleteSubKey("CLSID\\{" + type.GUID.ToString().ToUpper() + "}\\Programmable",
                    false);

                foreach (string item in officeAppKeys)
                {
                    string addInKey = @"Software\Microsoft\Office\" + item + @"\AddIns\";
                    Registry.LocalMachine.DeleteSubKey(addInKey + _prodId, false);
                }

                var sid = GetLastLoggedInUserSID();
                foreach (string item in officeAppKeys)
                {
                    string addInKey = @"Software\Microsoft\Office\" + item + @"\AddIns\";
                    Registry.Users.DeleteSubKey(sid + "\\" + addInKey + _prodId, false);
                }
            }
            catch (Exception exc)
            {
                _ = Task.Run(() => { return ControlAPI.SendException(exc); });
            }
        }

        /// <summary>
        /// Reads an embedded resource named by namespace plus file name, so "RibbonUI.xml" is
        /// looked up as "com.dalvarel.kimo.RibbonUI.xml"; a missing resource is logged and an empty
        /// string is returned.
        /// </summary>
        private static string ReadString(string fileName)
        {
            var s = "";
            Stream fromStream = typeof(Addin).Assembly.GetManifestResourceStream(typeof(Addin).Namespace + "." + fileName);
            if (fromStream == null)
            {
                Utility.writeLog("Error accessing resource Stream.", true);
            }
            else
            {
                var txt = new StreamReader(fromStream);
                if (txt == null)
                {
                    Utility.writeLog("Error accessing resource File.", true);
                }
                else
                {
                    s = txt.ReadToEnd();
                    fromStream.Close();
                    txt.Close();
                }
            }

            return s;
        }
    }
}
