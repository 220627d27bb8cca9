using System;
using System.Drawing;
using System.Windows.Forms;
using com.dalvarel.spellchecker.Properties;

namespace com.dalvarel.spellchecker
{
    /// <summary>Activation with a product key, or offline through a request and a response file.</summary>
    public class ActivationForm : Form
    {
        internal TextBox txtKey;
        internal Button btnActivate;

        public ActivationForm()
        {
            txtKey = new TextBox { Location = new Point(12, 36), Size = new Size(360, 22) };
            btnActivate = new Button { Text = "Идэвхжүүлэх", Location = new Point(12, 68), Size = new Size(360, 28) };
            var btnRequestFile = new Button { Text = "Хүсэлтийн файл үүсгэх", Location = new Point(12, 134), Size = new Size(175, 40) };
            var btnResponseFile = new Button { Text = "Хариу файлаар идэвхжүүлэх", Location = new Point(197, 134), Size = new Size(175, 40) };
            var btnClose = new Button { Text = "Хаах", Location = new Point(12, 182), Size = new Size(360, 28), DialogResult = DialogResult.Cancel };
            btnActivate.Click += btnActivate_Click;
            btnRequestFile.Click += btnRequestFile_Click;
            btnResponseFile.Click += btnResponseFile_Click;
            Controls.AddRange(new Control[] {
                new Label { Text = "Бүтээгдэхүүний түлхүүрээ оруулна уу:", Location = new Point(12, 12), AutoSize = true }, txtKey, btnActivate,
                new Label { Text = Resources.ManualActivationMsg, Location = new Point(12, 102), Size = new Size(360, 30) },
                btnRequestFile, btnResponseFile, btnClose });
            AcceptButton = btnActivate;
            CancelButton = btnClose;
            Text = Resources.ValmerelTitle;
            ClientSize = new Size(384, 222);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
        }

        private void btnActivate_Click(object sender, EventArgs e)
        {
            try
            {
                ValmerelActivate.getInstance().checkAndSavePKey(txtKey.Text.Trim());
            }
            catch (Exception)
            {
                // checkAndSavePKey has shown why the key was refused.
                return;
            }
            if (ValmerelActivate.getInstance().IsActivated())
                Close();
        }

        private void btnRequestFile_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog { FileName = "ActivationRequest.xml" })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    ValmerelActivate.getInstance().ActivationRequestToFile(dialog.FileName);
            }
        }

        private void btnResponseFile_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK && ValmerelActivate.getInstance().ActivateFromFile(dialog.FileName))
                    Close();
            }
        }
    }
}
