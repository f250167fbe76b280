using System;
using System.Drawing;
using System.Windows.Forms;
using Selnevel.VNCViewer.Properties;

namespace Selnevel.VNCViewer
{
    /// <summary>
    /// A modeless "please wait" window shown over its owner while a long step runs on the UI
    /// thread. With a Cancel button, a click raises ProcessCanceled and shows the cancel text.
    /// </summary>
    public class ProcessingDialog : Form
    {
        public delegate void ProcessCancelEventHandler();

        public event ProcessCancelEventHandler ProcessCanceled;

        private readonly Label labelDescription;
        private readonly Button buttonCancel;

        public ProcessingDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 96);
            labelDescription = new Label { Location = new Point(12, 12), Size = new Size(296, 40) };
            buttonCancel = new Button { Text = "Cancel", Location = new Point(233, 60), Size = new Size(75, 24) };
            buttonCancel.Click += ButtonCancel_Click;
            Controls.Add(labelDescription);
            Controls.Add(buttonCancel);
        }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Description
        {
            get { return labelDescription.Text; }
            set { labelDescription.Text = value; }
        }

        /// <summary>
        /// Shows the dialog centred on its owner and paints it at once, since the caller keeps the
        /// UI thread busy afterwards.
        /// </summary>
        public void Show(IWin32Window owner, bool cancelable)
        {
            buttonCancel.Visible = cancelable;
            var ownerForm = owner as Form;
            if (ownerForm != null)
            {
                Location = new Point(ownerForm.Left + (ownerForm.Width - Width) / 2, ownerForm.Top + (ownerForm.Height - Height) / 2);
                StartPosition = FormStartPosition.Manual;
            }
            Show(owner);
            Application.DoEvents();
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            buttonCancel.Enabled = false;
            Description = Resources.DESCRIPT_PROCESSING_CANCEL;
            if (ProcessCanceled != null)
            {
                ProcessCanceled();
            }
        }
    }
}
