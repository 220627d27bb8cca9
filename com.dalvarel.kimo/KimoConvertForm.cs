using System.Drawing;
using System.Windows.Forms;

namespace com.dalvarel.kimo
{
    /// <summary>Options of the conversion to Mongolian script; Yes starts it.</summary>
    public class KimoConvertForm : Form
    {
        internal CheckBox checkBox1;
        internal CheckBox checkBox2;
        internal Button btnConvert;
        internal Button btnCancel;

        public KimoConvertForm()
        {
            checkBox1 = new CheckBox { Text = "Хувилбарт үгсийг ашиглах", Location = new Point(12, 12), AutoSize = true };
            checkBox2 = new CheckBox { Text = "Тоог монгол цифрээр бичих", Location = new Point(12, 40), AutoSize = true };
            btnConvert = new Button { Text = "Хөрвүүлэх", Location = new Point(12, 76), Size = new Size(110, 26), DialogResult = DialogResult.Yes };
            btnCancel = new Button { Text = "Болих", Location = new Point(132, 76), Size = new Size(110, 26), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { checkBox1, checkBox2, btnConvert, btnCancel });
            AcceptButton = btnConvert;
            CancelButton = btnCancel;
            Text = "Монгол бичигт хөрвүүлэх";
            ClientSize = new Size(260, 116);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
        }
    }
}
