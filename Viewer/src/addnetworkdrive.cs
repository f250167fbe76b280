/*
 * Collects a network folder path, a user name and a password in a modal dialog. Browse opens a
 * Windows Forms folder browser rooted at the network places folder and copies the chosen path into
 * the folder box. OK accepts the dialog only when all three fields are non-empty. The two IDs
 * passed to the constructor are stored with the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Reflection;
using VCM;

namespace Viewer
{
    public sealed partial class AddNetworkDrive : Window
    {
        // shell folder id of the network places virtual folder
        private const int CsidlNetwork = 0x12;

        private string m_ssId;
        private string m_ssgId;
        #region Constructor  
        public AddNetworkDrive(string ssgId, string ssId)
        {
            InitializeComponent();
            m_ssgId = ssgId;
            m_ssId = ssId;
        }
        #endregion

        #region SubMethods
        /// <summary>
        /// Compares the letter as a one-character string with each node's full InnerText,
        /// case-sensitively, so 'E' matches "E" but not "e" or "E:"; an empty list returns false.
        /// </summary>
        private bool LetterAlreadyUsed(char letter, XmlNodeList usedLetters)
        {
            for (int i = 0; i < usedLetters.Count; i++)
            {
                if (string.Compare( letter.ToString(), usedLetters[i].InnerText) == 0)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region EventHandlers
        // handle browse button click
        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            // folder browse
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            Type folderBrowserType = folderBrowserDialog.GetType();
            // The public RootFolder property accepts only defined Environment.SpecialFolder
            // members. The network folder ID is therefore written straight into the private field
            // through reflection, which also depends on that field keeping this name.
            FieldInfo fieldRoot = folderBrowserType.GetField("rootFolder", BindingFlags.NonPublic | BindingFlags.Instance);
            folderBrowserDialog.Description = (string)Application.Current.FindResource("NetworkDriveFolderBrowserDescription");
            //Only show the network path
            fieldRoot.SetValue(folderBrowserDialog, (Environment.SpecialFolder)CsidlNetwork);
            // Only a confirmed selection changes the folder box; Cancel leaves its text as it was.
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    controlTextBoxFolder.Text =  folderBrowserDialog.SelectedPath;
                }
                catch (Exception ex)//Prompt message box
                {
                    // Only a NotSupportedException produces a message; any other exception is
                    // swallowed and the box keeps its earlier text.
                    if (ex is NotSupportedException)
                    {
                        string invalidNetworkPathMessage = (string)Application.Current.FindResource("MsgInvalidNetworkPath");
                        MessageBox.Show(invalidNetworkPathMessage, (string)Application.Current.FindResource("MsgProductName"),
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }


        //Hanlde Ok button Click Event
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (HasNoErrors())
            {
                // A true DialogResult tells the ShowDialog caller the input passed; the Cancel
                // button closes through IsCancel without validating.
                this.DialogResult = true;
                Close();
            }
        }
        #region Util

        /// <summary>
        /// Checks folder, user name and password in that order, and stops at the first empty one
        /// with a message. Only null or empty values fail, so a single space passes. Any exception
        /// returns false without a message.
        /// </summary>
        private bool HasNoErrors()
        {
            try
            {
                bool status = true;
                string msgText;                
                if (string.IsNullOrEmpty(controlTextBoxFolder.Text))
                {
                    msgText = string.Format((string)Application.Current.FindResource("MsgEmptyValue"), Application.Current.FindResource("stringErrorMsgFolderPath").ToString());
                    MessageBox.Show(msgText, (string)Application.Current.FindResource("MsgProductName"),
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    status = false;
                }
                else if (string.IsNullOrEmpty(controlTextBoxUserName.Text))
                {
                    msgText = string.Format((string)Application.Current.FindResource("MsgEmptyValue"), Application.Current.FindResource("stringErrorMsgUserName").ToString());
                    MessageBox.Show(msgText, (string)Application.Current.FindResource("MsgProductName"),
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    status = false;
                }
                else if (string.IsNullOrEmpty(controlPasswordBox.Password))
                {
                    msgText = string.Format((string)Application.Current.FindResource("MsgEmptyValue"), Application.Current.FindResource("stringErrorMsgPassword").ToString());
                    MessageBox.Show(msgText, (string)Application.Current.FindResource("MsgProductName"),
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    status = false;
                }
                return status;
            }            
            catch
            {
                return false;
            }
        }
        #endregion
        #endregion
    }
}
