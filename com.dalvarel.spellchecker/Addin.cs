/*
 * Loads as a COM add-in inside Excel, Word, Outlook or PowerPoint through NetOffice, works out
 * which host it is in, checks licence activation, and then either configures the speller or leaves
 * the ribbon disabled. The constructor subscribes the connection events. Addin_OnConnection wraps
 * the host, sets the host flags and runs checkActivation, which sets spellerIsActive;
 * Addin_OnStartupComplete then reads that flag and hooks the host's window and document events.
 * CTPFactoryAvailable builds one hidden, right-docked task pane and is run again when the active
 * window changes. Ribbon callbacks read the host flags, autoCheck and the activation state, and
 * the static registration methods write the COM and Office AddIns registry keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net.Security;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

using NetOffice;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.OfficeApi.Tools;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using NetOffice.ExcelApi;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using NetOffice.PowerPointApi;
using NetOffice.Tools;
using com.dalvarel.spellchecker;

namespace com.dalvarel.spellchecker
{
    /// <summary>
    /// Represents the COM AddIn implementation for NetOffice.
    /// </summary>
    [ComVisible(true), Guid("A8BCC763-BC69-49DA-8DBF-C8DE353B745D"), ProgId("com.dalvarel.spellchecker.Addin")]
    public class Addin : COMAddin, ICustomTaskPaneConsumer, IRibbonExtensibility
    {
        /// <summary>
        /// Used as the AddIns registry subkey name in RegisterFunction and UnregisterFunction and
        /// in log messages; it matches the ProgId attribute on the class.
        /// </summary>
        private static readonly String _prodId = "com.dalvarel.spellchecker.Addin";
        private static readonly String _addinFriendlyName = "PelribexDuran addin for Microsoft Office";
        private static readonly String _addinDescription = "Pelribex spellchecker addin for Microsoft Office";


        /// <summary>
        /// Static and shared by every callback: it mirrors the stored user setting, is passed to
        /// setDocOptions and is returned to the ribbon checkbox by getAutoCheck.
        /// </summary>
        private static Boolean autoCheck;
        /// <summary>
        /// Stays 1 until checkActivation reads Utility.getEdition(); getVisible hides lblExpireDate
        /// while it equals 1.
        /// </summary>
        private static Int32 edition = 1;

        /// <summary>
        /// The last activated window for each host; the activate handlers compare against these so
        /// that activating the same window again does not rebuild the task pane.
        /// </summary>
        private static NetOffice.WordApi.Window currentWordWindow;
        private static NetOffice.ExcelApi.Window currentExcelWindow;
        private static NetOffice.PowerPointApi.DocumentWindow currentPpWindow;

        /// <summary>
        /// Holds one pane at a time; RemoveOrphanedTaskPanes deletes it and the next
        /// CTPFactoryAvailable call assigns a new one.
        /// </summary>
        private static _CustomTaskPane taskPane = null;
        private COMObject _application;
        /// <summary>
        /// Kept so the window-activate handlers can call CTPFactoryAvailable again after the host's
        /// first call.
        /// </summary>
        private object _CTPFactoryInst;
        private NetOffice.ExcelApi.Application excelApplication;
        private Boolean isExcel;
        private Boolean isOutlook;
        private Boolean isPowerPoint;
        private Boolean isWord;
        private NetOffice.OutlookApi.Application outlookApplication;
        private NetOffice.PowerPointApi.Application powerPointApplication;
        /// <summary>
        /// Host code set in Addin_OnConnection: 1 Excel, 2 Word, 3 Outlook, 4 PowerPoint; an
        /// unrecognised host leaves the default 1. It is passed to Utility.reEnableSpellerAddIn.
        /// </summary>
        private Int32 officeAppType = 1;
        /// <summary>
        /// Replaced by the host process's major product version in Addin_OnConnection; 12 remains
        /// only if that step throws first. It is passed to configureEditingLanguage and
        /// reEnableSpellerAddIn.
        /// </summary>
        private Int32 officeVersion = 12;

        /// <summary>
        /// Set only by checkActivation; it decides between initAddIn and disableAddInTab, and
        /// getEnabled returns it for every ribbon control.
        /// </summary>
        private Boolean spellerIsActive;

        private NetOffice.WordApi.Application wordApplication;

        /// <summary>
        /// The task pane content cast to translateControl; it is null if the content is some other
        /// type.
        /// </summary>
        private static translateControl _transControl;

        /// <summary>
        /// Creates a new instance of Addin
        /// </summary>
        public Addin()
        {
            // Subscribed in the constructor so the handlers are in place before the host raises
            // connection and startup.
            base.OnStartupComplete += new OnStartupCompleteEventHandler(Addin_OnStartupComplete);
            base.OnDisconnection += new OnDisconnectionEventHandler(Addin_OnDisconnection);
            base.OnConnection += new OnConnectionEventHandler(Addin_OnConnection);
        }

        /// <summary>
        /// Null until the host calls OnLoadRibonUI; disableAddInTab depends on it having been set.
        /// </summary>
        internal IRibbonUI RibbonUI { get; private set; }

        /// <summary>
        /// Runs after Addin_OnConnection, so spellerIsActive already holds the result of
        /// checkActivation.
        /// </summary>
        private void Addin_OnStartupComplete(ref Array custom)
        {
            if (this.spellerIsActive)
            {
                this.initAddIn();
            }
            else
            {
                // Invalidating makes the host query getEnabled again, and that returns false while
                // the speller is inactive.
                this.disableAddInTab();
            }

            // Events are hooked whether or not activation succeeded; Outlook gets no handlers
            // here.
            if (this.isWord)
            {
                this.wordApplication.WindowActivateEvent += wordWindowActivateEvent;
                this.wordApplication.DocumentOpenEvent += wordDocumentOpenEvent;
                this.wordApplication.NewDocumentEvent += wordNewDocumentEvent;
            }
            else if (this.isExcel)
            {
                this.excelApplication.WindowActivateEvent += excelWindowActivateEvent;
            }
            else if (this.isPowerPoint)
            {
                this.powerPointApplication.WindowActivateEvent += powerPointWindowActivateEvent;
            }
        }

        /// <summary>
        ///     Handles login to the host application and assigns the host application object.
        /// </summary>
        /// <param name="Application">The host application ProgId or object</param>
        /// <param name="ConnectMode"></param>
        /// <param name="AddInInst"></param>
        /// <param name="custom"></param>
        internal void Addin_OnConnection(Object Application, ext_ConnectMode ConnectMode, object AddInInst,
            ref Array custom)
        {
            try
            {
                // Wraps the raw host COM object in a typed NetOffice proxy, which makes the type
                // tests below possible.
                _application = NetOffice.Core.Default.CreateObjectFromComProxy(null, Application);
                // The add-in runs inside the host process, so its main module's version is the
                // Office version.
                officeVersion = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileVersionInfo.ProductMajorPart;

                if (_application is NetOffice.ExcelApi.Application)
                {
                    isExcel = true;
                    officeAppType = 1;
                    excelApplication = (NetOffice.ExcelApi.Application)_application;
                }
                else if (_application is NetOffice.WordApi.Application)
                {
                    isWord = true;
                    officeAppType = 2;
                    wordApplication = (NetOffice.WordApi.Application)_application;
                }
                else if (_application is NetOffice.OutlookApi.Application)
                {
                    isOutlook = true;
                    officeAppType = 3;
                    outlookApplication = (NetOffice.OutlookApi.Application)_application;
                }
                else if (_application is NetOffice.PowerPointApi.Application)
                {
                    isPowerPoint = true;
                    officeAppType = 4;
                    powerPointApplication = (NetOffice.PowerPointApi.Application)_application;
                }
            }
            catch (Exception exception)
            {
                // After a failure the host flags stay false and the activation check still runs
                // below.
                Utility.writeLog(exception.Message, true);
            }
            this.checkActivation();
        }

        /// <summary>
        /// Tries three stages in order: already activated, silent reactivation with a stored key,
        /// then the interactive activation process. spellerIsActive becomes true only when one of
        /// them leaves the product activated; otherwise it stays false.
        /// </summary>
        private void checkActivation()
        {
            edition = Utility.getEdition();
            ActivationLog.Write("office start: edition=" + edition);

            // Already activated — nothing to do.
            if (ValmerelActivate.getInstance().IsActivated())
            {
                if (Utility.getExtensionRequestInfo().Equals(""))
                {
                    ValmerelActivate.getInstance().informDateExpiration(false);
                }
                this.spellerIsActive = true;
                return;
            }

            // Not activated, but a key is already stored — try to activate with it silently.
            if (this.reactivateWithStoredKey())
            {
                this.spellerIsActive = true;
                return;
            }

            ActivationLog.Write("office start: not activated -> showing activation form");
            // IsActivated is checked again afterwards, so an activation that fails or is cancelled
            // leaves the speller inactive.
            ValmerelActivate.getInstance().startActivateProcess();
            if (ValmerelActivate.getInstance().IsActivated())
            {
                this.spellerIsActive = true;
            }
        }

        /// <summary>
        /// Silently re-activates using a key already stored by an earlier activation.
        /// Returns true only when the stored key activates cleanly and is not expired.
        /// Skipped when the user was activated without the server.
        /// </summary>
        private Boolean reactivateWithStoredKey()
        {
            // The same singleton is used for every call, so the state left by checkAndSavePKey is
            // what the later checks read.
            ValmerelActivate helper = ValmerelActivate.getInstance();
            try
            {
                // Three early exits come before any activation attempt: activation without the
                // server, an expired licence, and no stored key. Each returns false without
                // calling checkAndSavePKey.
                if (helper.checkIfUserActivatedWithoutServer())
                {
                    return false;
                }

                if (Utility.getLicenseExpired())
                {
                    ActivationLog.Write("office start: the stored key is expired -> not activating with it");
                    return false;
                }

                string productKey = helper.getProductKey();

                if (string.IsNullOrEmpty(productKey))
                {
                    return false;
                }

                ActivationLog.Write("office start: not activated -> trying the stored key");
                // A key that fails to activate surfaces as an exception, which the catch below
                // logs through ActivationLog.Describe before returning false.
                helper.checkAndSavePKey(productKey, false);
            }
            catch (Exception e)
            {
                ActivationLog.Write("office start: stored key did not activate, " + ActivationLog.Describe(e));
                return false;
            }

            // If the date check fails after activating, deactivate again.
            if (helper.checkIfDateExpired())
            {
                ActivationLog.Write("office start: the stored key activated but the date check failed -> deactivate");
                helper.deactivateExpired();
                return false;
            }

            // The result is read back from the helper instead of assumed, so whatever state
            // checkAndSavePKey left decides it.
            return helper.IsActivated();
        }

        private void initAddIn()
        {
            try
            {
                // A null or empty path means the main module is not installed; the add-in then
                // disables its tab and warns the user.
                string mainPath = Utility.getMainPathFromRegister();

                if (!string.IsNullOrEmpty(mainPath))
                {
                    // Runs in this order: configure the engine, set the editing language,
                    // re-enable the speller add-in, then read the stored auto-check setting and
                    // apply it to documents.
                    Utility.configureSpellerEngine(mainPath);
                    Utility.configureEditingLanguage(officeVersion);
                    Utility.reEnableSpellerAddIn(officeAppType, officeVersion);
                    autoCheck = Utility.getUserSettings();
                    this.setDocOptions(autoCheck);
                }
                else
                {
                    this.disableAddInTab();
                    MessageBox.Show(Properties.Resources.MainModuleNotInstalled, Properties.Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception exception)
            {
                Utility.writeLog(exception.Message, true);
            }
        }

        /// <summary>
        /// Only invalidates the ribbon and relies on getEnabled returning false, so OnLoadRibonUI
        /// must have run first to set RibbonUI.
        /// </summary>
        private void disableAddInTab()
        {
            // disable addin tab
            this.RibbonUI.Invalidate();
        }

        /// <summary>
        /// Creates the task pane when the factory is available
        /// </summary>
        /// <param name="CTPFactoryInst"></param>
        public override void CTPFactoryAvailable(object CTPFactoryInst)
        {
            // Stored before the null check, so a null factory is also what the activate handlers
            // pass back in later.
            _CTPFactoryInst = CTPFactoryInst;

            try
            {
                if (null != CTPFactoryInst)
                {
                    COMObject objApp = null;

                    if (isExcel)
                    {
                        objApp = excelApplication;
                    }
                    else if (isWord)
                    {
                        objApp = wordApplication;
                    }
                    else if (isPowerPoint)
                    {
                        objApp = powerPointApplication;
                    }

                    ICTPFactory ctpFactory = new ICTPFactory(objApp, CTPFactoryInst);
                    // The control is found by type name; for this namespace that is
                    // "com.dalvarel.spellchecker.translateControl".
                    taskPane = ctpFactory.CreateCTP(typeof (com.dalvarel.spellchecker.Addin).Namespace + ".translateControl",
                        "Толь бичиг", Type.Missing);
                    taskPane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                    // The pane starts hidden; btnTrans_Click and btnMorph_Click toggle it.
                    taskPane.Visible = false;

                    _transControl = taskPane.ContentControl as translateControl;

                    //Each ContentControl, wich is a UserControl will query for events, contained in the taskpane and listens to them
                    ITaskPane iTaskPane = taskPane.ContentControl as ITaskPane;

                    if (null != iTaskPane)
                    {
                        // Registering the content lets RemoveOrphanedTaskPanes find it and call
                        // OnDisconnection before the pane is deleted.
                        TaskPaneInstances.Add(iTaskPane);

                        //Each ContentControl should implement the event relevant parts in his OnConnection method to work properly
                        iTaskPane.OnConnection(objApp, null, new object[] { this });

                        if (isWord)
                        {
                            // Marks the Normal template as unchanged, so Word does not ask to save
                            // it when it closes.
                            wordApplication.NormalTemplate.Saved = true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Utility.writeLog(exception.Message, true);
            }
        }

        /// <summary>
        /// Unregisters the current pane's content and calls OnDisconnection only if Remove found
        /// it, then deletes and disposes the pane. The taskPane field is not cleared here; the
        /// CTPFactoryAvailable call that follows replaces it.
        /// </summary>
        private void RemoveOrphanedTaskPanes()
        {
            if (taskPane != null)
            {
                ITaskPane content = taskPane.ContentControl as ITaskPane;
                if (TaskPaneInstances.Remove(content))
                {
                    content.OnDisconnection();
                }
                taskPane.Delete();
                taskPane.Dispose();
            }
        }

        /// <summary>
        /// Called when Word document opens
        /// </summary>
        /// <param name="Doc"></param>
        public void wordDocumentOpenEvent(NetOffice.WordApi.Document Doc)
        {
            // Applies autoCheck again to every open document, including the new one.
            this.setDocOptions(autoCheck);
        }

        public void wordNewDocumentEvent(NetOffice.WordApi.Document Doc)
        {
            this.setDocOptions(autoCheck);
        }

        /// <summary>
        /// Does anything only when the activated window differs from the last one. The pane is
        /// rebuilt only while Word shows each window in the taskbar, so the new window gets its own
        /// pane. autoCheck is reloaded from the stored settings but is not applied to documents
        /// here.
        /// </summary>
        public void wordWindowActivateEvent(NetOffice.WordApi.Document Doc, NetOffice.WordApi.Window wn)
        {
            if (currentWordWindow != wn)
            {
                currentWordWindow = wn;

                if (wordApplication.ShowWindowsInTaskbar)
                {
                    RemoveOrphanedTaskPanes();
                    this.CTPFactoryAvailable(_CTPFactoryInst);
                }

                autoCheck = Utility.getUserSettings();
            }
        }

        public void excelWindowActivateEvent(Workbook Wb, NetOffice.ExcelApi.Window wn)
        {
            if (currentExcelWindow != wn)
            {
                currentExcelWindow = wn;

                if (excelApplication.ShowWindowsInTaskbar)
                {
                    RemoveOrphanedTaskPanes();
                    this.CTPFactoryAvailable(_CTPFactoryInst);
                }
            }
        }

        public void powerPointWindowActivateEvent(Presentation Pres, NetOffice.PowerPointApi.DocumentWindow wn)
        {
            if (currentPpWindow != wn)
            {
                currentPpWindow = wn;
                // Unlike the Word and Excel handlers, PowerPoint rebuilds the pane on every window
                // change without checking the taskbar setting.
                RemoveOrphanedTaskPanes();
                this.CTPFactoryAvailable(_CTPFactoryInst);
            }
        }

        /// <summary>
        ///     Handles logout from the host application
        /// </summary>
        /// <param name="custom"></param>
        private void Addin_OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
        }

        /// <summary>
        /// Does something only in Word. It first sets the application options and returns if no
        /// documents are open. Then, for each document, it clears SpellingChecked so Word checks
        /// the text again, shows or hides errors according to val, and refreshes the screen.
        /// </summary>
        internal void setDocOptions(Boolean val)
        {
            try
            {
                if (!isWord)
                {
                    return;
                }

                wordApplication.Options.CheckSpellingAsYouType = val;
                wordApplication.Options.SuggestSpellingCorrections = true;
                wordApplication.Options.CheckGrammarAsYouType = val;

                if (wordApplication.Documents.Count <= 0)
                {
                    return;
                }

                foreach (NetOffice.WordApi.Document document in wordApplication.Documents)
                {
                    document.SpellingChecked = false;
                    document.ShowSpellingErrors = val;
                    document.LanguageDetected = val;
                    document.Application.ScreenRefresh();

                    // Formatting tracking is changed only in documents that already track
                    // revisions.
                    if (document.TrackRevisions)
                    {
                        document.TrackFormatting = val;
                    }
                }
            }
            catch (Exception exception)
            {
                Utility.writeLog("setDocOptions: " + exception.Message, true);
            }
        }

        /// <summary>
        /// Logs only which method kind failed; the exception's message is not written.
        /// </summary>
        protected override void OnError(ErrorMethodKind methodKind, Exception exception)
        {
            Utility.writeLog("An error occurend in " + methodKind, true);
        }

        #region IRibbonExtensibility Members

        /// <summary>
        /// Gets XML structure for Office ribbon extensibility
        /// </summary>
        /// <param name="RibbonID"></param>
        /// <returns></returns>
        public string GetCustomUI(string RibbonID)
        {
            // Reads the ribbon XML from the embedded RibbonUI.xml resource. Any exception is
            // logged and an empty string is returned; ReadString also returns an empty string when
            // the resource is missing.
            try
            {
                return ReadString("RibbonUI.xml");
            }
            catch (Exception exception)
            {
                string errorLogMsgDetail = string.Format("{1}{1}Details:{1}{1}{0}", exception.Message, System.Environment.NewLine);
                Utility.writeLog("An error occured in GetCustomUI." + errorLogMsgDetail + ", " + _prodId, true);

                return "";
            }
        }

        /// <summary>
        /// Handle ribbon creation
        /// </summary>
        /// <param name="ribbonUI"></param>
        public void OnLoadRibonUI(IRibbonUI ribbonUI)
        {
            // Kept so that disableAddInTab can invalidate the ribbon later.
            this.RibbonUI = ribbonUI;
        }

        #endregion

        public void btnAbout_Click(IRibbonControl control)
        {
            // The agent executable is started from the installed main path; if no path is
            // registered, a warning is shown instead.
            string mainPath = Utility.getMainPathFromRegister();

            if (!string.IsNullOrEmpty(mainPath))
            {
                Process procMain = new Process
                {
                    StartInfo = { FileName = Path.Combine(mainPath, "ValmerelAgent.exe") },
                    EnableRaisingEvents = true
                };

                // EnableRaisingEvents must be true for Exited to fire; p_Exited only removes this
                // handler.
                procMain.Exited += p_Exited;
                procMain.Start();
            }
            else
            {
                MessageBox.Show(Properties.Resources.MainModuleNotInstalled, Properties.Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// The new state is saved before it is applied, so the next window activation in Word reads
        /// the same value back.
        /// </summary>
        public void chkAuto_Click(IRibbonControl control, Boolean pressed)
        {
            autoCheck = pressed;
            Utility.setUserSettings(autoCheck);
            this.setDocOptions(autoCheck);
        }

        public Boolean getAutoCheck(IRibbonControl control)
        {
            return autoCheck;
        }

        /// <summary>
        /// Covers Excel and Outlook only; getVisible hides this button in Word and PowerPoint, and
        /// Word uses btnCheckDoc instead.
        /// </summary>
        public void btnCheck_Click(IRibbonControl control)
        {
            if (isExcel)
            {
                new ExcelAddin().checkDoc(excelApplication);
            }
            else if (isOutlook)
            {
                new OutlookAddin().checkDoc(outlookApplication);
            }
        }

        public void btnCheckDoc_Click(IRibbonControl control)
        {
            if (isWord)
            {
                wordApplication.Options.SuggestSpellingCorrections = true;
                new WordAddin().checkDoc(wordApplication);
            }
        }

        /// <summary>
        /// Sends the click to a new helper for the current host on each press; an unrecognised host
        /// does nothing.
        /// </summary>
        public void btnToUtf8_Click(IRibbonControl control)
        {
            if (isExcel)
            {
                new ExcelAddin().convertToUtf8(excelApplication);
            }
            else if (isWord)
            {
                new WordAddin().convertToUtf8(wordApplication);
            }
            else if (isPowerPoint)
            {
                new PowerPointAddin().convertToUtf8(powerPointApplication);
            }
            else if (isOutlook)
            {
                new OutlookAddin().convertToUtf8(outlookApplication);
            }
        }

        /// <summary>
        /// Toggles the same pane as btnMorph_Click; nothing happens before CTPFactoryAvailable has
        /// created a pane.
        /// </summary>
        public void btnTrans_Click(IRibbonControl control)
        {
            if (taskPane != null)
            {
                taskPane.Visible = !taskPane.Visible;
            }
        }

        public void btnMorph_Click(IRibbonControl control)
        {
            if (taskPane != null)
            {
                taskPane.Visible = !taskPane.Visible;
            }
        }

        /// <summary>
        /// Overload that takes no ribbon control: it sets the pane's visibility to pressed and
        /// passes the word and mode to the pane control's go method.
        /// </summary>
        public void btnTrans_Click(Boolean pressed, String word, Int32 btnMode)
        {
            if (taskPane != null)
            {
                taskPane.Visible = pressed;
                _transControl.go(word, btnMode);
            }
        }

        public void btnHelp_Click(IRibbonControl control)
        {
            // The help page path is built from the registered main path plus a fixed relative
            // file.
            Process.Start(Utility.getMainPathFromRegister() + @"\help\pelribex_durantaj_azhillakh.htm");
        }

        public void btnGrammar_Click(IRibbonControl control)
        {
            Process.Start(Utility.getMainPathFromRegister() + @"\grammar\index.htm");
        }

        public void btnUserDic_Click(IRibbonControl control)
        {
            UserDictionaryForm userDicForm = new UserDictionaryForm();
            userDicForm.ShowDialog();
        }

        /// <summary>
        /// When online, the licence extension URL is opened. When offline, the stored extension
        /// request decides what happens: with none, informDateExpiration(true) is called; with one,
        /// the request form opens with that stored value.
        /// </summary>
        public void btnExtend_Click(IRibbonControl control)
        {
            // extend license -> open website
            if (Utility.isOnline())
            {
                Process.Start(Utility.getExtendLicenseUrl());
            }
                // offline -> open extension request form
            else
            {
                string extensionRequestDate = Utility.getExtensionRequestInfo();

                // license expired
                if (extensionRequestDate.Equals(""))
                {
                    ValmerelActivate.getInstance().informDateExpiration(true);
                }
                else
                {
                    ExtentionRequestForm extensionForm = new ExtentionRequestForm(false, extensionRequestDate);
                    extensionForm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Maps the ribbon control id to its image. btnCheck and btnCheckDoc share an image, as do
        /// btnAbout and btnExtend; an unknown id returns null.
        /// </summary>
        public Bitmap getImage(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "btnCheck":
                    return Properties.Resources.imgCheckDoc;
                case "btnCheckDoc":
                    return Properties.Resources.imgCheckDoc;
                case "btnHelp":
                    return Properties.Resources.imgHelp;
                case "btnGrammar":
                    return Properties.Resources.imgGram;
                case "btnUserDic":
                    return Properties.Resources.imgUdb;
                case "btnToUtf8":
                    return Properties.Resources.imgUtf8;
                case "btnMorph":
                    return Properties.Resources.imgThesaurus;
                case "btnAbout":
                    return Properties.Resources.imgAbout;
                case "btnExtend":
                    return Properties.Resources.imgAbout;
                case "btnTrans":
                    return Properties.Resources.imgTrans;
                default:
                    return null;
            }
        }

        public Boolean getEnabled(IRibbonControl control)
        {
            // Every control bound to this callback is enabled only while the speller is active.
            return this.spellerIsActive;
        }

        public String getLabelExpireDate(IRibbonControl control)
        {
            // An empty expiry string selects the expired-licence text.
            String expireDate = ValmerelActivate.getInstance().getExpireDate();

            if (expireDate != "")
            {
                return "Таны лицензийн дуусах хугацаа: " + expireDate;
            }

            return "Таны лицензийн хугацаа хугацаа дууссан байна.";
        }

        /// <summary>
        /// Shows the first 10 characters of the stored key followed by a fixed mask. For example,
        /// the key "ABCDE-FGHIJ-KLMNO" becomes "ABCDE-FGHI" plus the mask. A non-empty key must
        /// have at least 10 characters, or Substring throws ArgumentOutOfRangeException.
        /// </summary>
        public String getLabelProductKey(IRibbonControl control)
        {
            String productKey = ValmerelActivate.getInstance().getProductKey();

            if (productKey != "")
            {
                productKey = productKey.Substring(0, 10);
            }
            return "Лиценз: " + productKey + "XXXX-XXXX-XXXX-XXXX-XXXX";
        }

        /// <summary>
        /// Decides visibility from the host flags. btnCheck shows in Excel and Outlook, chkAuto and
        /// btnCheckDoc only in Word, btnTrans and grpDic everywhere except Outlook, and grpSpell
        /// everywhere except PowerPoint. lblExpireDate is hidden when edition is 1, and any other
        /// id is visible.
        /// </summary>
        public Boolean getVisible(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "btnCheck":
                    return !isWord && !isPowerPoint;

                case "chkAuto":
                    return !isOutlook && isWord;

                case "btnCheckDoc":
                    return isWord;

                case "btnTrans":
                    return !isOutlook;

                case "grpSpell":
                    return !isPowerPoint;

                case "grpDic":
                    return !isOutlook;

                case "lblExpireDate":
                    return edition != 1;

                case "btnExtend":
                    return true;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Unsubscribes itself so the finished Process no longer holds a reference to the handler.
        /// </summary>
        private static void p_Exited(object sender, EventArgs e)
        {
            ((Process) sender).Exited -= p_Exited;
        }

        /// <summary>
        /// Runs during COM registration. It writes the CodeBase and Programmable keys for the class
        /// GUID, sets the default value of the Office interface key only if none exists, and adds a
        /// LoadAtStartup entry for each of the four hosts under HKLM. Exceptions are logged and not
        /// rethrown, so registration returns normally even if part of it failed.
        /// </summary>
        [ComRegisterFunction()]
        public static void RegisterFunction(Type type)
        {
            try
            {
                string[] appkey = new[] { "Excel", "Word", "Outlook", "PowerPoint" };

                Assembly asm = Assembly.GetAssembly(typeof(Addin));
                // The CodeBase is recorded under a fixed version segment, 1.0.0.0.
                RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\{" + type.GUID.ToString().ToUpper() + @"}\InprocServer32\1.0.0.0");
                key.SetValue(@"CodeBase", asm.CodeBase);
                key.Close();
                Registry.ClassesRoot.CreateSubKey(@"CLSID\{" + type.GUID.ToString().ToUpper() + @"}\Programmable").Close();
                key = Registry.ClassesRoot.CreateSubKey(@"Interface\{000C0601-0000-0000-C000-000000000046}");
                // An existing default value on this shared interface key is left unchanged.
                string val = key.GetValue("") as string;
                if (val == null)
                {
                    key.SetValue("", "Office .NET Framework Lockback Bypass Key");
                }
                key.Close();

                foreach (string app in appkey)
                {
                    string addinkey = @"Software\Microsoft\Office\" + app + @"\AddIns\";
                    Registry.LocalMachine.CreateSubKey(addinkey + _prodId).Close();
                    // CreateSubKey makes sure the key exists; it is then opened again as writable
                    // to set the values.
                    RegistryKey loaderKey = Registry.LocalMachine.OpenSubKey(addinkey + _prodId, true);
                    loaderKey.SetValue(@"LoadBehavior", (int)LoadBehavior.LoadAtStartup);
                    loaderKey.SetValue(@"FriendlyName", _addinFriendlyName);
                    loaderKey.SetValue(@"Description", _addinDescription);
                    loaderKey.Close();
                }

                // on Windows 8 and later, also register for the last logged in user.
                string lastLoggedInUserSID = GetLastLoggedInUserSID();
                // The same per-host entries are written into the last logged-on user's hive when
                // the OS string names Windows 8, 10 or 11; the "Windows 8" test already matches
                // 8.1.
                string osInfo = Utility.getOSInfo();

                // register for current user for win8, win8.1, win10 and win11
                if (lastLoggedInUserSID != null && (osInfo.Contains("Windows 8") || osInfo.Contains("Windows 8.1") || osInfo.Contains("Windows 10") || osInfo.Contains("Windows 11")))
                {
                    foreach (string app in appkey)
                    {
                        string addinkey = @"Software\Microsoft\Office\" + app + @"\AddIns\";
                        Registry.Users.CreateSubKey(lastLoggedInUserSID + "\\" + addinkey + _prodId).Close();
                        RegistryKey loaderKey = Registry.Users.OpenSubKey(lastLoggedInUserSID + "\\" + addinkey + _prodId, true);
                        loaderKey.SetValue(@"LoadBehavior", (int)LoadBehavior.LoadAtStartup);
                        loaderKey.SetValue(@"FriendlyName", _addinFriendlyName);
                        loaderKey.SetValue(@"Description", _addinDescription);
                        loaderKey.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                string errorLogMsgDetail = string.Format("{1}{1}Details:{1}{1}{0}", exception.Message, System.Environment.NewLine);
                Utility.writeLog("An error occured." + errorLogMsgDetail + ", Register " + _prodId, true);
                Utility.writeLog(exception.Message, true);
            }            
        }

        /// <summary>
        /// Removes the Programmable key and the AddIns entries written by RegisterFunction; passing
        /// false to DeleteSubKey means a missing key is ignored. The CodeBase key and the interface
        /// key are left in place.
        /// </summary>
        [ComUnregisterFunction()]
        public static void UnregisterFunction(Type type)
        {
            try
            {
                string[] appkey = new[] { "Excel", "Word", "Outlook", "PowerPoint" };

                Registry.ClassesRoot.DeleteSubKey(@"CLSID\{" + type.GUID.ToString().ToUpper() + @"}\Programmable", false);

                foreach (string app in appkey)
                {
                    string addinkey = @"Software\Microsoft\Office\" + app + @"\AddIns\";
                    Registry.LocalMachine.DeleteSubKey(addinkey + _prodId, false);
                }

                // try to delete for last logged in user
                string lastLoggedInUserSID = GetLastLoggedInUserSID();
                string osInfo = Utility.getOSInfo();

                // delete for current user for win8, win8.1, win10 and win11
                if (lastLoggedInUserSID != null && (osInfo.Contains("Windows 8") || osInfo.Contains("Windows 8.1") || osInfo.Contains("Windows 10") || osInfo.Contains("Windows 11")))
                {
                    foreach (string app in appkey)
                    {
                        string addinkey = @"Software\Microsoft\Office\" + app + @"\AddIns\";
                        Registry.Users.DeleteSubKey(lastLoggedInUserSID + "\\" + addinkey + _prodId, false);
                    }
                }                
            }
            catch (Exception exception)
            {
                string errorLogMsgDetail = string.Format("{1}{1}Details:{1}{1}{0}", exception.Message, System.Environment.NewLine);
                Utility.writeLog("An error occured." + errorLogMsgDetail + ", Unregister " + _prodId, true);
                Utility.writeLog(exception.Message, true);
            }         
        }

        private static string ReadString(string fileName)
        {
            String sOut = "";

            // Manifest resource names are the namespace plus the file name, so "RibbonUI.xml" is
            // looked up as "com.dalvarel.spellchecker.RibbonUI.xml".
            Stream stream = typeof(Addin).Assembly.GetManifestResourceStream(typeof(Addin).Namespace + "." + fileName);
            if (stream == null)
            {
                Utility.writeLog("Error accessing resource Stream.", true);
            }
            else
            {
                StreamReader textReader = new StreamReader(stream);

                if (textReader == null)
                {
                    Utility.writeLog("Error accessing resource File.", true);
                }
                else
                {
                    sOut = textReader.ReadToEnd();

                    stream.Close();
                    textReader.Close();
                }
            }

            // Returns an empty string when the resource stream could not be found.
            return sOut;
        }

        /// <summary>
        /// Reads the SID of the last user to log on from the LogonUI key. It returns null when the
        /// key or value is missing or the read throws, and the callers then skip the per-user hive.
        /// </summary>
        private static string GetLastLoggedInUserSID()
        {
            const string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\LogonUI";
            const string valueName = "LastLoggedOnUserSID";

            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (key != null)
                    {
                        object value = key.GetValue(valueName);
                        if (value != null)
                        {
                            return value.ToString(); // This is the SID of the last logged-in user
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Utility.writeLog("An error while fetching LastLoggedInUserSID.", true);
                Utility.writeLog(exception.Message, true);
            }
            return null;
        }
    }
}
