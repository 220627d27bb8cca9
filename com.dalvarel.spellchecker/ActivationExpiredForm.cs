using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using com.dalvarel.spellchecker.Properties;

namespace com.dalvarel.spellchecker
{
    /// <summary>Tells how many days the licence has left, or that it has expired; offers the online
    /// extension page or an extension request.</summary>
    public class ActivationExpiredForm : Form
    {
        internal Button btnRequest;
        internal Button btnOnline;

        public ActivationExpiredForm(int daysLeft)
        {
            var lblMessage = new Label
            {
                Text = daysLeft >= 0 ? "Таны лицензийн хугацаа дуусахад " + daysLeft + " хоног үлдлээ." : Resources.ActivationDateExpired,
                Location = new Point(12, 12), Size = new Size(360, 40)
            };
            btnOnline = new Button { Text = "Онлайнаар сунгах", Location = new Point(12, 60), Size = new Size(175, 28) };
            btnRequest = new Button { Text = "Сунгалт хүсэх", Location = new Point(197, 60), Size = new Size(175, 28) };
            var btnClose = new Button { Text = "Хаах", Location = new Point(12, 96), Size = new Size(360, 28), DialogResult = DialogResult.Cancel };
            btnOnline.Click += (s, e) => Process.Start(Utility.buyLicenseOnline());
            btnRequest.Click += btnRequest_Click;
            Controls.AddRange(new Control[] { lblMessage, btnOnline, btnRequest, btnClose });
            CancelButton = btnClose;
            Text = Resources.ValmerelTitle;
            ClientSize = new Size(384, 136);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
        }

        private void btnRequest_Click(object sender, EventArgs e)
        {
            using (var extendForm = new ExtentionRequestForm(true, ""))
            {
                extendForm.ShowDialog();
            }
            Close();
        }
    }
}
