/*
 * Provides a Word task pane for looking up a word's translation or description, and adds matching
 * entries to Word's right-click text menu. OnConnection receives the host application and, in
 * customArguments, the owning Addin; it then hooks the right-click event and installs the menu
 * buttons. The right-click handler remembers and trims the selection. A menu click maps the button
 * to a mode and either hands the text to the Addin or calls go here, which fills the grid through
 * the Translation or Morphology singleton. The edition loaded on Load decides whether translation
 * is offered.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.OfficeApi.Tools;

using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using com.dalvarel.spellchecker.Properties;

namespace com.dalvarel.spellchecker
{
    public class translateControl : UserControl, ITaskPane
    {
        /// <summary>
        /// Static, so it is shared by all instances: once any pane has installed the buttons, later
        /// panes skip adding them until removeItemsFromContextMenu clears the flag.
        /// </summary>
        private static bool menuInitialized = false;

        /// <summary>
        /// Passed for optional COM arguments to leave them at their defaults.
        /// </summary>
        readonly object missing = Type.Missing;
        
        private NetOffice.WordApi.Application _application;
        private CommandBarButton_ClickEventHandler eventHandler;
        private bool isWord = false;
        /// <summary>
        /// Selection captured on the last right-click; the menu handler reads its text, so it stays
        /// null until Word has raised one right-click.
        /// </summary>
        private Selection wordSelection = null;

        private const int BTN_TRANSLATION = 1;
        private const int BTN_MORPHOLOGY = 2;
        /// <summary>
        /// Edition 1 hides the translate button and blocks goBtn_Click; the real value comes from
        /// Utility.getEdition in translateControl_Load.
        /// </summary>
        private int edition = 1; // trial user mod

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox transTxtBox;
        private System.Windows.Forms.Button goBtn;
        private System.Windows.Forms.Button btnDescription;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;


        public translateControl()
        {
            InitializeComponent();
        }

        private Addin ParentAddin { get; set; }

        /// <summary>
        /// Setup runs only when the host is Word. Any exception leaves isWord false, so
        /// OnDisconnection will not unhook or remove menu items. The delegate is created before
        /// addMenuItem because the new buttons subscribe to it.
        /// </summary>
        public void OnConnection(NetOffice.ICOMObject application, NetOffice.OfficeApi._CustomTaskPane definition, params object[] customArguments)
        {
            if (customArguments.Length > 0)
            {
                ParentAddin = customArguments[0] as Addin;
            }

            if (application is NetOffice.WordApi.Application)
            {
                try
                {
                    _application = (NetOffice.WordApi.Application)application;
                    _application.WindowBeforeRightClickEvent +=
                        new Application_WindowBeforeRightClickEventHandler(appWindowBeforeRightClick);
                    eventHandler = new CommandBarButton_ClickEventHandler(suggestionButtonClick);
                    addMenuItem();
                    isWord = true;
                }
                catch (Exception ex)
                {
                    isWord = false;
                    Utility.writeLog(ex.Message);
                }
            }
        }

        public void OnDisconnection()
        {
            if (isWord)
            {
                _application.WindowBeforeRightClickEvent -= appWindowBeforeRightClick;
                removeItemsFromContextMenu();
            }
        }

        /// <summary>
        /// Asks the ribbon to re-query transToggleBtn so its state follows the pane's visibility.
        /// </summary>
        public void OnVisibleStateChanged(bool visible)
        {
            if (ParentAddin != null)
            {
                if (ParentAddin.RibbonUI != null)
                {
                    ParentAddin.RibbonUI.InvalidateControl("transToggleBtn");
                }
            }
        }

        public void OnDockPositionChanged(NetOffice.OfficeApi.Enums.MsoCTPDockPosition position)
        {
        }

        private void translateControl_Load(object sender, EventArgs e)
        {
            edition = Utility.getEdition();
            // This hides only goBtn; the context-menu translate item depends on edition as it was
            // when addMenuItem ran.
            if (edition == 1)
            {
                goBtn.Visible = false;
            }
        }

        private void goBtn_Click(object sender, EventArgs e)
        {
            // Repeats the edition check, so edition 1 gets no translation even if this handler is
            // reached.
            if (edition != 1)
            {
                string word = transTxtBox.Text.Trim();
                Translation.getInstance().translate(word, dataGridView1);
                transTxtBox.SelectAll();
                transTxtBox.Focus();
            }
        }

        private void cBtn_Click(object sender, EventArgs e)
        {
            transTxtBox.Clear();
            transTxtBox.Focus();
        }

        private void btnDescription_Click(object sender, EventArgs e)
        {            
            // The trimmed text is looked up even when empty; selecting it afterwards lets the next
            // typing replace the word.
            string word = transTxtBox.Text.Trim();
            Morphology.getInstance().getDescription(word, dataGridView1);
            transTxtBox.SelectAll();
            transTxtBox.Focus();
        }
        private void transTxtBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Enter always runs the description lookup, not translation, and only when the box has
            // text.
            if (e.KeyCode == Keys.Return)
            {
                if (!string.IsNullOrEmpty(transTxtBox.Text))
                {
                    btnDescription_Click(null, EventArgs.Empty);
                }
            }

            // Ctrl+A selects the whole text of the box that raised the event.
            if (e.KeyCode == Keys.A && e.Control == true)
            {
                if (sender != null)
                {
                    ((System.Windows.Forms.TextBox)sender).SelectAll();
                }
            }
        }

        /// <summary>
        /// Runs only while menuInitialized is false. Stale buttons are removed first so a repeat
        /// install does not duplicate them. Both buttons are inserted at position 1 as temporary
        /// controls, share eventHandler, and are found again later by Tag. edition is read at call
        /// time; until Load has run it still holds its initial 1, which leaves out the translate
        /// button. menuInitialized is set only when the Text bar was found.
        /// </summary>
        private void addMenuItem()
        {
            if (!menuInitialized)
            {
                removeItemsFromContextMenu();

                CommandBar bar = null;
                try
                {
                    bar = _application.CommandBars["Text"];

                    if (bar != null)
                    {
                        if (edition != 1)
                        {
                            CommandBarButton btnTranslate = (CommandBarButton)
                                bar.Controls.Add(MsoControlType.msoControlButton, missing, missing, 1, true);
                            btnTranslate.ClickEvent += eventHandler;
                            btnTranslate.Tag = "translate";
                            btnTranslate.Caption = "Орчуулга";
                        }

                        CommandBarButton btnShow =(CommandBarButton) bar.Controls.Add(MsoControlType.msoControlButton, missing, missing, 1, true);
                        btnShow.ClickEvent += eventHandler;
                        btnShow.Tag = "morph";
                        btnShow.Caption = "Тайлбар";

                        menuInitialized = true;
                    }
                }
                catch (Exception ex)
                {
                    Utility.writeLog(ex.Message);
                }                

                System.GC.Collect();
            }
        }

        /// <summary>
        /// Expands the right-clicked selection to the whole word, then pulls its end back by the
        /// number of characters Trim removed. For "word " the length is 5 and the trimmed text is
        /// 4, so the end moves by -1. The lowercase trimmed string is used only for its length.
        /// </summary>
        private void appWindowBeforeRightClick(Selection selection, ref bool cancel)
        {
            wordSelection = selection;
            selection.Expand(WdUnits.wdWord);
            string txt = selection.Text.Trim().ToLower();
            selection.MoveEnd(WdUnits.wdCharacter, txt.Length - selection.Text.Length);
        }

        /// <summary>
        /// Deletes both buttons by Tag, resets the Text bar to its built-in layout, and clears
        /// menuInitialized so addMenuItem can install the buttons again. Errors, including a
        /// missing bar, are only logged.
        /// </summary>
        private void removeItemsFromContextMenu()
        {
            try
            {
                if (_application != null)
                {
                    CommandBar bar = _application.CommandBars["Text"];

                    CommandBarButton btnTranslate = (CommandBarButton)
                        bar.FindControl(MsoControlType.msoControlButton, missing, "translate", true, true);
                    if (btnTranslate != null)
                    {
                        btnTranslate.Delete(true);
                    }

                    CommandBarButton btnShow = (CommandBarButton)
                        bar.FindControl(MsoControlType.msoControlButton, missing, "morph", true, true);
                    if (btnShow != null)
                    {
                        btnShow.Delete(true);
                    }
                    bar.Reset();
                    menuInitialized = false;
                }
            }
            catch (Exception ex) { Utility.writeLog(ex.Message); }
        }

        /// <summary>
        /// Picks the mode by comparing accName with the two captions set in addMenuItem; any other
        /// button yields 0 and nothing happens. When the Addin and its ribbon exist the request
        /// goes through the Addin, otherwise through go in this pane.
        /// </summary>
        private void suggestionButtonClick(CommandBarButton cmdBarButton, ref bool cancel)
        {
            int eventId = 0;

            if (cmdBarButton.accName.Equals("Орчуулга"))
            {
                eventId = BTN_TRANSLATION;//1
            }
            else if (cmdBarButton.accName.Equals("Тайлбар"))
            {
                eventId = BTN_MORPHOLOGY;//2
            }

            if (eventId != 0)
            {
                try
                {
                    if (ParentAddin != null && ParentAddin.RibbonUI != null)
                    {
                        ParentAddin.btnTrans_Click(true, wordSelection.Text, eventId);
                    }
                    else go(wordSelection.Text, eventId);
                }
                catch (Exception ex)
                {
                    Utility.writeLog(ex.Message);
                }
            }
        }

        /// <summary>
        /// Shows txt in the box and fills the grid; a btnMode other than 1 or 2 only sets the text.
        /// </summary>
        public void go(string txt, int btnMode)
        {
            transTxtBox.Text = txt;
            transTxtBox.Focus();

            if(btnMode == BTN_TRANSLATION) //translate
            {
                Translation.getInstance().translate(txt, dataGridView1);
            }
            else if (btnMode == BTN_MORPHOLOGY) // morphology
            {
                Morphology.getInstance().getDescription(txt, dataGridView1);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the text box, description button and translate button in one row. Below them is
        /// a read-only, single-column result grid as wide as the pane. The KeyDown, Click and Load
        /// events are wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.transTxtBox = new System.Windows.Forms.TextBox();
            this.goBtn = new System.Windows.Forms.Button();
            this.btnDescription = new System.Windows.Forms.Button();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // transTxtBox
            // 
            this.transTxtBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.transTxtBox.Location = new System.Drawing.Point(3, 4);
            this.transTxtBox.Margin = new System.Windows.Forms.Padding(2);
            this.transTxtBox.Name = "transTxtBox";
            this.transTxtBox.Size = new System.Drawing.Size(79, 21);
            this.transTxtBox.TabIndex = 0;
            this.transTxtBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.transTxtBox_KeyDown);
            // 
            // goBtn
            // 
            this.goBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.goBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.goBtn.Location = new System.Drawing.Point(144, 4);
            this.goBtn.Margin = new System.Windows.Forms.Padding(0);
            this.goBtn.Name = "goBtn";
            this.goBtn.Size = new System.Drawing.Size(56, 20);
            this.goBtn.TabIndex = 1;
            this.goBtn.Text = "Орчуулга";
            this.goBtn.UseVisualStyleBackColor = true;
            this.goBtn.Click += new System.EventHandler(this.goBtn_Click);
            // 
            // btnDescription
            // 
            this.btnDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.btnDescription.Location = new System.Drawing.Point(84, 4);
            this.btnDescription.Margin = new System.Windows.Forms.Padding(0);
            this.btnDescription.Name = "btnDescription";
            this.btnDescription.Size = new System.Drawing.Size(56, 20);
            this.btnDescription.TabIndex = 2;
            this.btnDescription.Text = "Тайлбар";
            this.btnDescription.UseVisualStyleBackColor = true;
            this.btnDescription.Click += new System.EventHandler(this.btnDescription_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridView1.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1});
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.GridColor = System.Drawing.SystemColors.Control;
            this.dataGridView1.Location = new System.Drawing.Point(0, 30);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new System.Drawing.Size(210, 600);
            this.dataGridView1.TabIndex = 3;
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Column1.HeaderText = "Үр дүнгүүд";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column1.Width = 210;
            // 
            // translateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.btnDescription);
            this.Controls.Add(this.goBtn);
            this.Controls.Add(this.transTxtBox);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "translateControl";
            this.Size = new System.Drawing.Size(210, 620);
            this.Load += new System.EventHandler(this.translateControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
