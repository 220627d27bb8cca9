using System;
using System.Drawing;
using System.Windows.Forms;

namespace com.dalvarel.kimo
{
    /// <summary>
    /// Progress of a conversion; its cancel button closes it with Abort. The worker reports with
    /// Report() and closes it with Close(), from its own thread and possibly before the dialog has shown.
    /// </summary>
    public class ConvertProgress : Form
    {
        internal ProgressBar progressBar1;
        internal Label label1;
        internal Button btnCancel;
        private volatile bool closeRequested;

        public ConvertProgress()
        {
            progressBar1 = new ProgressBar { Location = new Point(12, 12), Size = new Size(300, 23) };
            label1 = new Label { Text = "0%", Location = new Point(12, 44), AutoSize = true };
            btnCancel = new Button { Text = "Болих", Location = new Point(212, 40), Size = new Size(100, 26), DialogResult = DialogResult.Abort };
            Controls.AddRange(new Control[] { progressBar1, label1, btnCancel });
            CancelButton = btnCancel;
            Text = "Хөрвүүлж байна...";
            ClientSize = new Size(324, 78);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
        }

        public new void Close()
        {
            closeRequested = true;
            if (IsHandleCreated)
                BeginInvoke((Action)base.Close);
        }

        /// <summary>Shows that done of total texts are converted, on the dialog's thread; before the
        /// dialog has a handle there is nothing to show.</summary>
        public void Report(int done, int total)
        {
            if (IsHandleCreated)
                BeginInvoke((Action)(() =>
                {
                    progressBar1.Value = done;
                    label1.Text = ((done * 100) / total).ToString() + "%";
                }));
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (closeRequested)
                base.Close();
        }
    }
}
