/*
 * Dialog window whose remove handler only shows a confirmation text taken from application
 * resources; nothing is removed here.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Viewer
{
    /// <summary>
    /// AddBackground.xaml에 대한 상호 작용 논리
    /// </summary>
    public sealed partial class AddBackground : Window
    {
        #region Constructor
        public AddBackground()
        {
            InitializeComponent();
        }
        #endregion

        // Remove File
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            // FindResource throws if the key is missing from the application's resources.
            String strRemoveAudioChannelConfirm = (String)Application.Current.FindResource("MsgConfirmRemoveBackground");

            MessageBox.Show(strRemoveAudioChannelConfirm);
        }
    }
}
