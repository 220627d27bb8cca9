/*
 * Implements a task pane that looks up a Mongolian word and lists what the lookup returns. A
 * lookup starts in three ways: another part of the add-in raises KimoEvents.ExplanationRequested,
 * the user clicks the button, or the user presses Enter in the search box. All three go through
 * Explain. Explain cleans the text, calls ConverterAPI.Explain on a worker thread and waits for
 * it. It then rebuilds the results panel as a status label, an error label, a not-found label, or
 * one block per definition built by AddExplanationPanel.
 */
using NetOffice.OfficeApi.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace com.dalvarel.kimo
{
    public partial class TaskPane : UserControl, ITaskPane
    {
        /// <summary>
        /// Set while a lookup runs so that Explain drops any call that arrives before it finishes.
        /// Each return path in Explain clears it again.
        /// </summary>
        private bool isSearching = false;
        /// <summary>
        /// Records that the static event subscription was made, so OnDisconnection only removes a
        /// handler that was actually added.
        /// </summary>
        private bool addedEvent;

        public TaskPane()
        {
            InitializeComponent();
        }

        private bool isPowerPoint;
        private bool isWord;
        private NetOffice.PowerPointApi.Application powerPointApplication;
        private NetOffice.WordApi.Application wordApplication;
        

        
        public void OnConnection(NetOffice.ICOMObject application, NetOffice.OfficeApi._CustomTaskPane parentPane, object[] customArguments)
        {
            try {

                // At most one of these flags becomes true, depending on the runtime type of the
                // host application object.
                isWord = application is NetOffice.WordApi.Application;
                isPowerPoint = application is NetOffice.PowerPointApi.Application;

                if (isWord) {
                    this.wordApplication = (NetOffice.WordApi.Application)application;
                }
                else if (isPowerPoint) {
                    this.powerPointApplication = (NetOffice.PowerPointApi.Application)application;
                }

                // KimoEvents is static, so this subscription keeps the pane reachable until
                // OnDisconnection removes it.
                KimoEvents.ExplanationRequested += Explain;
                addedEvent = true;

            } catch (Exception ex) {
                Utility.writeLog(ex.Message, true);
            }
        }
        
        public void OnDisconnection()
        {
            if (this.addedEvent) {
                KimoEvents.ExplanationRequested -= Explain;
            }
        }

        
        public void OnDockPositionChanged(NetOffice.OfficeApi.Enums.MsoCTPDockPosition position)
        {
        }

        
        public void OnVisibleStateChanged(bool visible)
        {
        }

        /// <summary>
        /// Returns without calling the base method, so this control's Resize event is not raised.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            return;
        }

        private void Explain(string word)
        {
            if (isSearching)
                return;

            isSearching = true;

            // Keeps only the first run of Mongolian-script (U+1800–U+18AF), whitespace, Cyrillic
            // (including Өө, Үү, Ёё) and hyphen characters that starts with one of them other than
            // whitespace. For example, "abc def сайн!" matches "сайн". Input with only Latin letters
            // matches nothing and gets the prompt below.
            word = Regex.Match(word, "[\\u1800-\\u18AFА-Яа-яӨөҮүЁё\\-][\\u1800-\\u18AF\\sА-Яа-яӨөҮүЁё\\-]*").Value;
            word = word.Trim();

            if (word == "") {
                MessageBox.Show("Та үгээ оруулна уу.");
                isSearching = false;
                return;
            }

            searchBox.Text = word;
            ClearResults();
            flowLayoutPanel1.Controls.Add(new Label
            {
                Font = new Font("Microsoft Sans Serif", 10, FontStyle.Regular),
                ForeColor = Color.Blue,
                Text = "Хайж байна...",
                AutoSize = true,
                MinimumSize = new Size(230, 0)
            });

            // Runs the lookup on a thread-pool thread and blocks here until it returns. The
            // returned tuple carries the definitions list and an error value.
            var (definitions, error) = Task.Run(() => ConverterAPI.Explain(word)).GetAwaiter().GetResult();


            // Any non-null error takes priority: whatever definitions came back are not shown.
            if (error != null) {
                ClearResults();
                flowLayoutPanel1.Controls.Add(new Label
                {
                    Font = new Font("Microsoft Sans Serif", 10, FontStyle.Regular),
                    ForeColor = Color.Red,
                    Text = "Хайлт хийхэд асуудал гарлаа. Та түр хүлээгээд дахин оролдоно уу.",
                    AutoSize = true,
                    MinimumSize = new Size(230, 0)
                });
                this.isSearching = false;
                return;
            }

            ClearResults();
            for (int i = 0; i < definitions.Count; i++) {
                var curDef = definitions[i];
                AddExplanationPanel(i, curDef);
            }

            // Also covers a non-empty list in which every entry had only empty fields, because
            // AddExplanationPanel then adds no controls.
            if (flowLayoutPanel1.Controls.Count == 0) {
                flowLayoutPanel1.Controls.Add(new Label
                {
                    Font = new Font("Microsoft Sans Serif", 10, FontStyle.Regular),
                    ForeColor = Color.Green,
                    Text = "Тайлбар олдсонгүй.",
                    AutoSize = true,
                    MinimumSize = new Size(230, 0)
                });
            }

            this.isSearching = false;
        }

        /// <summary>Empties the results panel and disposes what it held.</summary>
        private void ClearResults()
        {
            for (int i = flowLayoutPanel1.Controls.Count - 1; i >= 0; i--) {
                flowLayoutPanel1.Controls[i].Dispose();
            }
            flowLayoutPanel1.Controls.Clear();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Explain(searchBox.Text);
        }

        /// <summary>
        /// Item1 is the headword, Item2 is the text shown under "Утга:", Item3 is the start of the
        /// breakdown, and Item4 holds the parts joined onto it. All parts of a block go into the
        /// shared flow panel one after another, each with a 230-pixel minimum width.
        /// </summary>
        private void AddExplanationPanel(int index, (string, string, string, List<string>) result)
        {

            // The number is one-based, so index 0 shows as "1. " plus the headword. A borderless
            // read-only TextBox is used so the text can still be selected.
            var word = new TextBox
            {
                Text = (index + 1).ToString() + ". " + result.Item1,
                BorderStyle = BorderStyle.None,
                ReadOnly = true,
                BackColor = Color.White,
                Width = 230
            };

            // Cyrillic headwords are drawn in a bold sans-serif font, and all others in the
            // MongolianScript font.
            if (ConverterAPI.ContainsCyrillic(result.Item1)) {
                word.Font = new Font("Microsoft Sans Serif", 11, FontStyle.Bold);
            }
            else {
                word.Font = new Font("MongolianScript", 11, FontStyle.Regular);
            }

            if (result.Item1 != "") {
                flowLayoutPanel1.Controls.Add(word);
            }

            if (result.Item2 != "") {
                flowLayoutPanel1.Controls.Add( new Label
                {
                    Font = new Font("Microsoft Sans Serif", 10, FontStyle.Bold),
                    Text = "Утга:",
                    AutoSize = true,
                    MinimumSize = new Size(230, 0),
                    Margin = new Padding(20, 0, 0, 0)
                });
                flowLayoutPanel1.Controls.Add(new Label
                {
                    Font = new Font("Microsoft Sans Serif", 10, FontStyle.Regular),
                    ForeColor = Color.Blue,
                    Text = result.Item2,
                    AutoSize = true,
                    MinimumSize = new Size(230, 0),
                    Margin = new Padding(20, 0, 0, 0)
                });
            }


            string breakdown = result.Item3;
            // Item3 "ном" with Item4 ["-ын"] gives "ном + -ын". An empty Item3 with one part "x"
            // still gives " + x", which is non-empty and is shown.
            foreach (var suffix in result.Item4) {
                breakdown += " + " + suffix;
            }

            if (breakdown != "") {
                    flowLayoutPanel1.Controls.Add(new Label
                    {
                        Font = new Font("Microsoft Sans Serif", 10, FontStyle.Bold),
                        Text = "Задаргаа:",
                        AutoSize = true,
                        MinimumSize = new Size(230, 0),
                        Margin = new Padding(20, 0, 0, 0)
                    });

                    flowLayoutPanel1.Controls.Add(new Label
                    {
                        Font = new Font("Microsoft Sans Serif", 10, FontStyle.Regular),
                        Text = breakdown,
                        AutoSize = true,
                        MinimumSize = new Size(230, 0),
                        Margin = new Padding(20, 0, 0, 0)
                    });
                }
        }

        private void searchBox_KeyPress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar == (char)Keys.Enter) {
                Explain(searchBox.Text);
                // Marks the Enter key as handled, so the text box does not process it further
                // after the search.
                e.Handled = true;
            }
        }
    }
}
