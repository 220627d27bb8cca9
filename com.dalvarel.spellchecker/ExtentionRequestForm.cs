using System;
using System.Drawing;
using System.Windows.Forms;
using com.dalvarel.spellchecker.Properties;

namespace com.dalvarel.spellchecker
{
    /// <summary>
    /// A new request (true) asks for the e-mail and phone, sends them to the trial server and records
    /// the request's date; otherwise the form shows the date on which the request was sent.
    /// </summary>
    public class ExtentionRequestForm : Form
    {
        internal TextBox txtEmail;
        internal TextBox txtPhone;
        internal Button btnSend;
        internal Label lblInfo;

        public ExtentionRequestForm(bool isNewRequest, string requestDate)
        {
            var btnClose = new Button { Text = "Хаах", Location = new Point(197, 76), Size = new Size(175, 28), DialogResult = DialogResult.Cancel };
            if (isNewRequest)
            {
                txtEmail = new TextBox { Text = Utility.getEmail(), Location = new Point(120, 12), Size = new Size(252, 22) };
                txtPhone = new TextBox { Location = new Point(120, 42), Size = new Size(252, 22) };
                btnSend = new Button { Text = "Хүсэлт илгээх", Location = new Point(12, 76), Size = new Size(175, 28) };
                btnSend.Click += btnSend_Click;
                Controls.AddRange(new Control[] {
                    new Label { Text = "И-мэйл:", Location = new Point(12, 15), AutoSize = true }, txtEmail,
                    new Label { Text = "Утас:", Location = new Point(12, 45), AutoSize = true }, txtPhone, btnSend });
            }
            else
            {
                lblInfo = new Label { Text = "Таны сунгалтын хүсэлт " + requestDate + "-нд илгээгдсэн байна. Хариуг хүлээнэ үү.", Location = new Point(12, 12), Size = new Size(360, 56) };
                Controls.Add(lblInfo);
            }
            Controls.Add(btnClose);
            CancelButton = btnClose;
            Text = "Лицензийн сунгалт";
            ClientSize = new Size(384, 116);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            string email = txtEmail.Text.Trim();
            if (email == "")
            {
                MessageBox.Show(Resources.CheckEmail, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            Utility.setEmail(email);
            if (MyTcpClient.extend(ValmerelActivate.getInstance().getProductKey(), email, txtPhone.Text.Trim()))
            {
                Utility.updateExtensionRequestInfo(DateTime.Now.ToString("yyyy-MM-dd"));
                MessageBox.Show(Resources.SendRequestInfo, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
            else
            {
                MessageBox.Show(Resources.InternetConnectionError, Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }
}
