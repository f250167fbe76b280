/*
 * Dialog where the user chooses between one and two recording copies for one storage group. OK
 * stores the radio choice in a field unless Escape was pressed first, and then closes the window.
 * Every close, by OK, Escape or the title bar, calls the update controller back; Update then
 * writes the stored choice to the config manager if OK was pressed without Escape. The two images
 * only show which choice is active.
 */
using System.Windows;
using System.Windows.Input;
using Viewer.Interfaces;

namespace Viewer
{
    public sealed partial class StorageServerGroupRecordingMode : Window, IConfigChildWindow, IConfigUpdatingClient
    {
        private string m_ssgId;
        /// <summary>
        /// Set only by Escape, so OnOkClick keeps the previous choice.
        /// </summary>
        private bool m_isCanceled;
        private IConfigUpdateController m_configUpdateController;
        private IConfigRootParentWindow m_rootParentWindow;

        #region IConfigUpdatingClient Members

        /// <summary>
        /// False until OK is pressed without Escape.
        /// </summary>
        private bool m_mirrorRecordButtonChecked;

        /// <summary>
        /// Set when OK is pressed without Escape, so Update writes only an accepted choice.
        /// </summary>
        private bool m_isAccepted;

        /// <summary>
        /// Always reports success; the stored choice is written only if OK was pressed without Escape.
        /// </summary>
        public bool Update()
        {
            if (m_isAccepted)
            {
                VCM.VCM_ConfigMngr.GetInstance().SetDiskManagementOption(m_ssgId, m_mirrorRecordButtonChecked);
            }
            return true;
        }

        public void SetConfigUpdatingClientController(IConfigUpdateController value)
        {
            m_configUpdateController = value;
        }
        #endregion IConfigUpdatingClient Members
        #region IRootParentWindow Members
        public void SetRootParentWindow(IConfigRootParentWindow value)
        {
            m_rootParentWindow = value;
        }
        #endregion IRootParentWindow Members

        public StorageServerGroupRecordingMode(string ssgId)
        {
            InitializeComponent();

            m_ssgId = ssgId;
        }
        private void OnRecordOneCopyClick(object sender, RoutedEventArgs e)
        {
            controlImageOneCopyGraphic.Visibility = Visibility.Visible;
            controlImageTwoCopiesGraphic.Visibility = Visibility.Hidden;
        }
        private void OnRecordTwoCopiesClick(object sender, RoutedEventArgs e)
        {
            controlImageOneCopyGraphic.Visibility = Visibility.Hidden;
            controlImageTwoCopiesGraphic.Visibility = Visibility.Visible;
        }
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (!m_isCanceled)
            {
                // The radio button is not three-state, so IsChecked always has a value here.
                m_mirrorRecordButtonChecked = controlRadioButtonMirrorRec.IsChecked.Value;
                m_isAccepted = true;
            }

            Close();
        }
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_configUpdateController != null)
            {
                // Passes this window so the controller can call Update on it.
                m_configUpdateController.UpdateEventCallback(this, null);
            }
        }
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The Escape key closes the window without taking over the selection
            if (e.Key == Key.Escape)
            {
                // The OK button has IsCancel, so Escape also raises its Click after this preview
                // handler has run; the flag makes OnOkClick skip the selection.
                m_isCanceled = true;
            }
        }
    }
}
