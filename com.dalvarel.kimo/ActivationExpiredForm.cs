using System;
using System.Drawing;
using System.Windows.Forms;

namespace com.dalvarel.kimo
{
    /// <summary>Tells how many days the licence has left, or that it has expired, and offers to ask for an extension.</summary>
    public class ActivationExpiredForm : Form
    {
        internal Label lblMessage;
        internal Button btnExtend;

        public ActivationExpiredForm(int daysLeft)
        {
            lblMessage = new Label
            {
                Text = daysLeft >= 0 ? "Таны лицензийн хугацаа дуусахад " + daysLeft + " хоног үлдлээ." : "Таны лицензийн хугацаа дууссан байна.",
                Location = new Point(12, 12), Size = new Size(360, 40)
            };
            btnExtend = new Button { Text = "Сунгалт хүсэх", Location = new Point(12, 60), Size = new Size(175, 28) };
            var btnClose = new Button { Text = "Хаах", Location = new Point(197, 60), Size = new Size(175, 28), DialogResult = DialogResult.Cancel };
            btnExtend.Click += btnExtend_Click;
            Controls.AddRange(new Control[] { lblMessage, btnExtend, btnClose });
            CancelButton = btnClose;
            Text = Properties.Resources.ValmerelTitle;
            ClientSize = new Size(384, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
        }

        private void btnExtend_Click(object sender, EventArgs e)
        {
            using (var extendForm = new ExtentionRequestForm(true, ""))
            {
                extendForm.ShowDialog();
            }
            Close();
        }
    }
}
