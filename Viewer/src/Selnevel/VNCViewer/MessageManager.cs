using System.Windows.Forms;
using Selnevel.VNCViewer.Properties;

namespace Selnevel.VNCViewer
{
    /// <summary>
    /// Messages of the discovery dialog, valued by their Utility.MESSAGE_CODE_*.
    /// </summary>
    public enum MessageDialogKind
    {
        e_DeviceOpenFailed = Utility.MESSAGE_CODE_WARN_DISCOVERY_FAILED,
        e_DeviceOpenNotFound = Utility.MESSAGE_CODE_WARN_DEVICE_NOT_FOUND,
    }

    /// <summary>
    /// Shows the Resources.MESSAGE_* text that matches a message code (Utility.MESSAGE_CODE_*,
    /// VNCClient.ErrorCode): codes below 20 as errors, the others as warnings.
    /// </summary>
    public static class MessageManager
    {
        public static DialogResult ShowMessageDialog(MessageDialogKind kind)
        {
            return ShowMessageDialog((int)kind);
        }

        public static DialogResult ShowMessageDialog(int code)
        {
            var text = GetMessage(code);
            if (text == null)
            {
                return DialogResult.None;
            }
            var icon = code < Utility.MESSAGE_CODE_WARN_AUTH_FAILED ? MessageBoxIcon.Error : MessageBoxIcon.Warning;
            return MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// The text for a code; null for no error. Codes without a text of their own (e.g.
        /// ERROR_CODE_INVALID_STATUS) give the application error.
        /// </summary>
        public static string GetMessage(int code)
        {
            switch (code)
            {
                case Utility.MESSAGE_CODE_NO_ERROR: return null;
                case Utility.MESSAGE_CODE_ERROR_CONNECT_LOST: return Resources.MESSAGE_ERROR_CONNECT_LOST;
                case Utility.MESSAGE_CODE_ERROR_INIT_ERROR: return Resources.MESSAGE_ERROR_INIT_ERROR;
                case Utility.MESSAGE_CODE_WARN_AUTH_FAILED: return Resources.MESSAGE_WARN_AUTH_FAILED;
                case Utility.MESSAGE_CODE_WARN_DEVICE_NOT_FOUND: return Resources.MESSAGE_WARN_DEVICE_NOT_FOUND;
                case Utility.MESSAGE_CODE_WARN_ADDRESS_INCORRECT: return Resources.MESSAGE_WARN_ADDRESS_INCORRECT;
                case Utility.MESSAGE_CODE_WARN_CONNECT_FAILED: return Resources.MESSAGE_WARN_CONNECT_FAILED;
                case Utility.MESSAGE_CODE_WARN_IPV4_NOT_FOUND: return Resources.MESSAGE_WARN_IPV4_NOT_FOUND;
                case Utility.MESSAGE_CODE_WARN_DISCOVERY_FAILED: return Resources.MESSAGE_WARN_DISCOVERY_FAILED;
                default: return Resources.MESSAGE_ERROR_APPLICATION_ERROR;
            }
        }
    }
}
