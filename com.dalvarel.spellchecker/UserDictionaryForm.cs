using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using com.dalvarel.spellchecker.Properties;

namespace com.dalvarel.spellchecker
{
    /// <summary>
    /// The user's custom dictionary CUSTOM_MN.DIC, which Utility.configureSpellerEngine registers for
    /// mn-MN: Office keeps it as UTF-16 text, a word a line, in %APPDATA%\Microsoft\UProof.
    /// </summary>
    public class UserDictionaryForm : Form
    {
        internal static readonly string DictionaryPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "UProof", "CUSTOM_MN.DIC");

        internal ListBox lstWords;
        internal TextBox txtWord;
        internal Button btnAdd;
        internal Button btnDelete;

        public UserDictionaryForm()
        {
            txtWord = new TextBox { Location = new Point(12, 12), Size = new Size(250, 22) };
            btnAdd = new Button { Text = "Нэмэх", Location = new Point(272, 10), Size = new Size(100, 26) };
            lstWords = new ListBox { Location = new Point(12, 44), Size = new Size(250, 240), Sorted = true };
            btnDelete = new Button { Text = "Устгах", Location = new Point(272, 44), Size = new Size(100, 26) };
            var btnClose = new Button { Text = "Хаах", Location = new Point(272, 258), Size = new Size(100, 26), DialogResult = DialogResult.Cancel };
            btnAdd.Click += btnAdd_Click;
            btnDelete.Click += btnDelete_Click;
            Controls.AddRange(new Control[] { txtWord, btnAdd, lstWords, btnDelete, btnClose });
            AcceptButton = btnAdd;
            CancelButton = btnClose;
            Text = "Хэрэглэгчийн толь бичиг";
            ClientSize = new Size(384, 296);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            if (File.Exists(DictionaryPath))
                lstWords.Items.AddRange(File.ReadAllLines(DictionaryPath, Encoding.Unicode).Where(w => w.Trim() != "").ToArray());
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string word = txtWord.Text.Trim();
            if (word == "")
                MessageBox.Show(Resources.EmptyTextBox, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            else if (lstWords.Items.Contains(word))
                MessageBox.Show(Resources.InUserDB, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
            {
                lstWords.Items.Add(word);
                Save();
                txtWord.Clear();
                MessageBox.Show(Resources.AddedSuccessful, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (lstWords.SelectedItem == null)
                return;
            lstWords.Items.Remove(lstWords.SelectedItem);
            Save();
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DictionaryPath));
            File.WriteAllLines(DictionaryPath, lstWords.Items.Cast<string>(), Encoding.Unicode);
        }
    }
}
