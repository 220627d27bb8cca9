using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace com.dalvarel.kimo
{
    /// <summary>
    /// A new request (true) asks for the e-mail and phone, sends them to the service and records the
    /// request's date; otherwise the form shows the date on which the request was sent.
    /// </summary>
    public class ExtentionRequestForm : Form
    {
        internal TextBox txtEmail;
        internal TextBox txtPhone;
        internal Button btnSend;

        public ExtentionRequestForm(bool isNewRequest, string requestDate)
        {
            var btnClose = new Button { Text = "Хаах", Location = new Point(197, 76), Size = new Size(175, 28), DialogResult = DialogResult.Cancel };
            if (isNewRequest)
            {
                txtEmail = new TextBox { Location = new Point(120, 12), Size = new Size(252, 22) };
                txtPhone = new TextBox { Location = new Point(120, 42), Size = new Size(252, 22) };
                btnSend = new Button { Text = "Хүсэлт илгээх", Location = new Point(12, 76), Size = new Size(175, 28) };
                btnSend.Click += btnSend_Click;
                Controls.AddRange(new Control[] {
                    new Label { Text = "И-мэйл:", Location = new Point(12, 15), AutoSize = true }, txtEmail,
                    new Label { Text = "Утас:", Location = new Point(12, 45), AutoSize = true }, txtPhone, btnSend });
            }
            else
            {
                Controls.Add(new Label { Text = "Таны сунгалтын хүсэлт " + requestDate + "-нд илгээгдсэн байна. Хариуг хүлээнэ үү.", Location = new Point(12, 12), Size = new Size(360, 56) });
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
            string pkey = ValmerelActivate.getInstance().getProductKey();
            string email = txtEmail.Text.Trim(), phone = txtPhone.Text.Trim();
            if (Task.Run(() => ControlAPI.SendExtendRequest(pkey, email, phone)).GetAwaiter().GetResult())
            {
                Utility.updateExtensionRequestInfo(DateTime.Now.ToString("yyyy-MM-dd"));
                MessageBox.Show("Сунгалтын хүсэлт илгээгдлээ.", Properties.Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
            else
            {
                MessageBox.Show("Хүсэлт илгээж чадсангүй. И-мэйл, утасны дугаараа шалгаад дахин оролдоно уу.", Properties.Resources.ValmerelTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }
}
