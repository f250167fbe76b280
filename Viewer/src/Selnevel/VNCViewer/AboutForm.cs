using System.Drawing;
using System.Windows.Forms;
using Selnevel.VNCViewer.Properties;

namespace Selnevel.VNCViewer
{
    /// <summary>
    /// Help > About: the program's icon, name, version and copyright.
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            Text = "About " + Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(340, 120);
            var icon = Resources.viewer;
            Icon = icon;
            var picture = new PictureBox { Image = icon.ToBitmap(), Location = new Point(12, 12), Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.Zoom };
            var labelVersion = new Label { Name = "labelVersion", Text = Application.ProductName + "  " + Resources.PRODUCT_VERSION, Location = new Point(56, 12), AutoSize = true };
            var labelCopyright = new Label { Name = "labelCopyright", Text = Resources.PRODUCT_COPYRIGHT, Location = new Point(56, 40), AutoSize = true };
            var buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(253, 84), Size = new Size(75, 24) };
            Controls.AddRange(new Control[] { picture, labelVersion, labelCopyright, buttonOK });
            AcceptButton = buttonOK;
            CancelButton = buttonOK;
        }
    }
}
