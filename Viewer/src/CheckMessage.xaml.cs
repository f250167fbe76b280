/*
 * A WPF window that lets the user choose a message by number and shows it in a standard MessageBox
 * with the text, button set and icon stored for that number. The constructor loads the XAML, fills
 * an ordered table of MessageInfo entries built from resource strings (some passed through
 * string.Format with fixed arguments), and then limits the number spin box to the range 1 to the
 * table's count. Clicking OK or pressing Return in the number box both run OnOkClick. That method
 * parses the typed text, turns the 1-based number into a table index, and shows either that entry
 * or a warning that names the valid range. The m_isEntered flag is shared by the key handler and
 * the click handler so the click handler can tell the two paths apart when it moves focus.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Viewer.Interfaces;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for CheckMessage.xaml
    /// </summary>
    public sealed partial class CheckMessage : Window, IModalProperty
    {
        /// <summary>
        /// Message control
        /// </summary>
        private struct MessageInfo
        {
            #region Fields

            /// <summary>
            /// Message string
            /// </summary>
            private string m_msgString;

            /// <summary>
            /// Message button
            /// </summary>
            private MessageBoxButton m_msgBoxButton;

            /// <summary>
            /// Message box image
            /// </summary>
            private MessageBoxImage m_msgBoxImage;

            #endregion Fields

            #region Constructor

            /// <summary>
            /// Class constructor
            /// </summary>
            /// 
            /// <param name="msgStr">Message string</param>
            /// <param name="msgBoxButton">Message box button</param>
            /// <param name="msgBoxImg">Message box image</param>
            public MessageInfo(string msgStr, MessageBoxButton msgBoxButton, MessageBoxImage msgBoxImg)
            {
                // All three fields are set here and nothing else writes them, so an entry never
                // changes after it is built. A default(MessageInfo) would instead hold a null
                // string together with MessageBoxButton.OK and MessageBoxImage.None, because both
                // of those enum members have the value zero.
                this.m_msgString = msgStr;
                this.m_msgBoxButton = msgBoxButton;
                this.m_msgBoxImage = msgBoxImg;
            }

            #endregion Constructor

            #region Properties

            /// <summary>
            /// Get message string
            /// </summary>
            public string MsgStr
            {
                // Returns the text exactly as it was built in InitializeMessageTable, after any
                // concatenation or formatting; OnOkClick shows it unchanged as the message body.
                get { return this.m_msgString; }
            }

            /// <summary>
            /// Get message button
            /// </summary>
            public MessageBoxButton MsgBoxButton
            {
                // Passed straight to MessageBox.Show, so this value alone decides which buttons
                // the dialog offers (for example OK only, YesNo or YesNoCancel).
                get { return this.m_msgBoxButton; }
            }

            /// <summary>
            /// Get message box image
            /// </summary>
            public MessageBoxImage MsgBoxImg
            {
                // Passed straight to MessageBox.Show as the icon; MessageBoxImage.None shows the
                // dialog with no icon.
                get { return this.m_msgBoxImage; }
            }

            #endregion Properties
        }

        #region Field

        /// <summary>
        /// Table of displayable messages.
        /// </summary>
        private Collection<MessageInfo> m_msgTable;

        /// <summary>
        /// Check whether it chages the value in EditSpinBox.
        /// </summary>
        private bool m_isEntered;

        #endregion Field

        #region IModalProperty Members

        /// <summary>
        /// Check the window is modal or not of indicate to maintain other window's status in stand case.
        /// </summary>
        /// 
        ///  <returns>Return the value of result.</returns>
        bool IModalProperty.IsModal()
        {
            // This is an explicit interface implementation, so it can only be reached through an
            // IModalProperty reference. It returns true unconditionally, so this window always
            // reports itself as modal.
            return true;
        }

        #endregion IModalProperty Members
        #region Constructor

        /// <summary>
        /// Constructor to initialize the component.
        /// </summary>
        public CheckMessage()
        {
            // This must come first. It creates the named controls used below and in the handlers
            // (the spin box and the OK button) and loads the window's XAML resources, which the
            // FindResource calls in InitializeMessageTable may depend on.
            InitializeComponent();

            // The collection has to exist before InitializeMessageTable starts calling Add, or the
            // first Add throws a NullReferenceException.
            this.m_msgTable = new Collection<MessageInfo>();

            // This must run before SetMinMaxValues below, which reads Count. FindResource throws
            // when a key cannot be found in the window or application resources, so one missing
            // key makes this constructor throw and the window is not created.
            InitializeMessageTable();

            // Set the range of message numbers
            this.controlViewerEditSpinBoxMessageNo.SetDefaultValue(1);
            // The upper bound tracks the table size. A table of N entries accepts the numbers 1
            // through N, and adding another Add call to InitializeMessageTable raises the bound
            // with no change here.
            this.controlViewerEditSpinBoxMessageNo.SetMinMaxValues(1, this.m_msgTable.Count);
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Initialize message table.
        /// </summary>
        private void InitializeMessageTable()
        {
            // The order of the Add calls is the numbering: the first Add is message 1, this
            // second-listed one is message 2, and so on. Inserting or removing an entry anywhere
            // shifts the number of every entry after it. Resources are read only once here, so
            // later changes to resource dictionaries do not reach the table.
            this.m_msgTable.Add(new MessageInfo(this.FindResource("stringErrorMsgFramework3NotInstalled").ToString(),
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            // This is message number 2, which is table index 1 once OnOkClick subtracts one.
            this.m_msgTable.Add(new MessageInfo(this.FindResource("stringErrorMsgFramework45NotInstalled").ToString(),
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Error));            

            // The literal text "0%" is appended directly to the resource text with no separator,
            // so any space before it has to come from the resource string itself.
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCPU").ToString() + "0%", MessageBoxButton.OK,
                                                MessageBoxImage.None));
            // Adding the integer 0 to a string concatenates its text form, so the stored message
            // is the resource text followed by the character 0.
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgEventLog").ToString() + 0, MessageBoxButton.OK,
                                                MessageBoxImage.None));
            // The "as string" cast gives null when the resource is not a string, and string.Format
            // then throws ArgumentNullException. The literal "0.0" fills format item {0}. A format
            // item with a higher index than the arguments supplied would throw FormatException.
            // The same rules hold for every string.Format entry below.
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgFrameRate") as string, "0.0"), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            // Same pattern as the earlier "+ 0" entry: the digit 0 is appended to the resource
            // text.
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgVideoWindow").ToString() + 0, MessageBoxButton.OK,
                                                MessageBoxImage.None));
            // Two resource strings are joined back to back. Any spacing or punctuation between the
            // two parts has to be inside the resources.
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgPluginInstallFailed").ToString() +
                this.FindResource("stringErrorMsgErrorMessage").ToString(), MessageBoxButton.OK, MessageBoxImage.Error));
            // This entry pairs a single OK button with the Warning icon. From this point the
            // entries alternate between Error and Warning icons according to the enum passed as
            // the third argument.
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInstallingPlugin").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgPluginDependenciesMissing").ToString(), MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgPluginManifestNotFound").ToString(), MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgPluginAlreadyloaded").ToString(), MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgPluginInvalidPlugin").ToString(), MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgPluginNotSupported").ToString(), MessageBoxButton.OK, MessageBoxImage.Error));

            // This is the first entry with YesNoCancel, so its dialog shows three buttons.
            // OnOkClick ignores which one is pressed.
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgBackupInProgressWarning").ToString(),
                                                MessageBoxButton.YesNoCancel, MessageBoxImage.Warning));


            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgAdvSSGSettingsUpdatedByAnotherUser").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCameraAlreadyRegisteredError").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            // The format argument is the text of another resource rather than a literal, so the
            // message shows that resource's wording in place of {0}.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgCameraConnectionFailureError") as string, 
                FindResource("stringErrorMsgHostNameAndIp").ToString()).ToString(), MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCameraNameNotFoundError").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCameraNotSupported").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCameraServerMotionDetectionWarning").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Information));
            // The literal text "StorageServerGroupName" is substituted into the format exactly as
            // written, so the dialog shows that word itself.
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgCannotFindStorageServer").ToString(),
                "StorageServerGroupName"), MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCameraServerTypeMismatch").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCannotDeleteScheduleTypeWarning").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgStorageServerAlreadyAdded").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgStorageServerInAnotherGroup").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCannotAddStorageServer").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            // The format result is passed directly, with no extra ToString. The literal
            // "LayoutName" fills {0}.
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgCantDeleteLayoutError") as string, "LayoutName"),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCantFindLayout").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgCantRemoveGroupError") as string, "GroupName"),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCannotConnectToCamera").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            // This entry is built from a YesNo button set and the Warning icon, so its dialog asks
            // a two-way question; the answer is not used anywhere.
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgConfirmCameraRemovalWarning") as string, "CameraName"),
                                                MessageBoxButton.YesNo, MessageBoxImage.Warning));
            // The folder-name argument comes from a resource, so the shown name follows the active
            // resource language rather than a fixed literal.
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgConfirmFolderDelete") as string,
                FindResource("stringErrorMsgFolderName").ToString()), MessageBoxButton.YesNo, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgConfirmLayoutSeqDeleteWarning") as string,
                FindResource("stringErrorMsgLayoutSequenceName").ToString()), MessageBoxButton.YesNo, MessageBoxImage.Question));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgConfirmLayoutDeleteWarning") as string, "LayoutName"),
                                                MessageBoxButton.YesNo, MessageBoxImage.Question));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgConfirmNetworkDriveRemovalWarning").ToString(),
                                                MessageBoxButton.YesNo, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgConfirmRemoveStorageServerWarning").ToString(),
                                                MessageBoxButton.YesNo, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgConnectToAdditionalStorageServerGroups") as string, "StorageServerGroupName"),
                MessageBoxButton.YesNo, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgConnectToAdditionalSSGForVW") as string,
                                                "StorageServerGroupName"),
                                                MessageBoxButton.YesNo, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgConnectToBackupVideoWarning").ToString(),
                                                MessageBoxButton.YesNo, MessageBoxImage.Warning));

            // MessageBoxImage.None here means this YesNo dialog appears without any icon.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgDisconnectingFromStorageServerGroups") as string,
                "StorageServerGroupName"), MessageBoxButton.YesNo, MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDisconnectingFromBackup").ToString(),
                                                MessageBoxButton.YesNo, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDeletedLayoutOrFolderFromOtherViewer").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgDuplicateFolderNameError") as string, FindResource("stringErrorMsgFolderName").ToString()), 
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgDuplicateGroupNameError") as string, "GroupName"),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDuplicateLayoutNameError").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDuplicateLayoutNameExistingWarning").ToString(),
                                                MessageBoxButton.YesNo, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDuplicateLayoutNameWarning").ToString(),
                                                MessageBoxButton.YesNo, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDynamicLayoutCameraRemovalWarning").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            // The literal "Date" is inserted as the format argument, so the word Date appears in
            // the shown text.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgEditingScheduleItemsThatAreLinkedToaWeeklyScheduleWarning") as string, "Date"),
                MessageBoxButton.YesNo, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgExistingSpecialDaySchedulesWarning").ToString(),
                                                MessageBoxButton.YesNo, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgFolderDeletedByAnotherUser").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgFolderLayoutCreatedByAnotherUser").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgIncompatibleCameraTypeError").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgIncompatibleRecordingSettingsWarning").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgIncompatibleStorageServerVersionErrorRMManager").ToString(), "StorageServerGroupName"),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgIncompatibleStorageServerVersionErrorViewer") as string, "StorageServerGroupName"),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgIncorrectOldPassWord").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgIncorrectUserNameOrPassWord") as string, 
                FindResource("stringErrorMsgHostNameAndIp").ToString()), MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgUnableToGetConfiguration").ToString(), "StorageServerGroupName"),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgInvalidCharacters") as string, 
                FindResource("stringErrorMsgUserName").ToString()), MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidDurationError").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidEmailAddress").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidLabel").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidPortNumber").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidPortNumberError").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidPortNumberStorageServerError").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgLayoutDeletedByAnotherUser").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgLayoutDeletedByAnotherUser2").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgLayoutMovedRenamedByAnotherUser").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgLayoutSequenceDeletedByAnotherUser").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgLayoutSequenceModifiedByAnotherUser").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNoCamerasWarning").ToString(), MessageBoxButton.YesNo,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNonmatchingPasswords").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgRecordingSchedulesUpdate").ToString(), "StorageServerGroupName"),
                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSchedulingConflictError").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            // This one is formatted with OKCancel and a literal camera model string as {0}.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgSchedulingConflictMultipleCamerasError").ToString(), "Selnevel VB-C300NA"),
                MessageBoxButton.OKCancel, MessageBoxImage.Warning));
            // This uses the same format resource as the previous entry with a different literal
            // argument, so the two message numbers differ only in the substituted text.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgSchedulingConflictMultipleCamerasError").ToString(), "Selnevel VB-C300PA"),
                MessageBoxButton.OKCancel, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSensorRecordingWarning").ToString(),
                                                MessageBoxButton.OKCancel, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgServerIsBusy").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSettingsConflictError").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSetupRecordingSchedules").ToString(), MessageBoxButton.YesNo,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgStaleLayoutWarning").ToString(), MessageBoxButton.OKCancel,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgStorageServerConnectionFailure").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgStorageServerGroupDisconnected") as string, "StorageServerGroupName"),
                MessageBoxButton.OKCancel, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgTimesOutOfSynchWarning").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgTooManyDaysAssignedToASpecialDayScheduleWarning") as string, "SpecialDayRef"),
                MessageBoxButton.YesNo, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgTooManyVideoWindowsWarning").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgUnsupportedFileFormat").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSetVideoWindowToFullScreenModeCofirmation").ToString(),
                                                MessageBoxButton.YesNo, MessageBoxImage.Question));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSetViewerToFullScreenModeCofirmation").ToString(),
                                                MessageBoxButton.YesNo, MessageBoxImage.Question));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgErrCannotRemoveUserCurrentlyConnected").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgErrCannotModifyUserCurrentlyConnected").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgConfirmEditLayoutSequence").ToString(),
                                                MessageBoxButton.YesNo, MessageBoxImage.Warning));

            // The FindResource result is passed as an object without ToString. string.Format
            // converts it when filling {0}, so a non-string resource shows the text produced by
            // its own ToString.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgConfirmRemoveBackground").ToString(), 
                FindResource("controlComboBoxMjpeg")),
                MessageBoxButton.YesNo, MessageBoxImage.None));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgConfirmRemoveUser").ToString(), MessageBoxButton.YesNo,
                                                MessageBoxImage.Warning));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgConfirmToDelete").ToString(), MessageBoxButton.YesNoCancel,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDiskLimitTooLarge").ToString(), MessageBoxButton.OKCancel,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgDuplicateEditGroupNameError") as string, this.FindResource("stringErrorMsgGroupName").ToString()),
                MessageBoxButton.OK, MessageBoxImage.Error));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDuplicateScheduleTypeNameError").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDuplicateDayError").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDuplicateUserNameError").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgDuplicateEditUserNameError") as string,
                this.FindResource("stringErrorMsgUserName").ToString()), MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgEmptyValue") as string, "value"),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgErrCannotDeleteFolder") as string, "LayoutName"),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            // Three arguments fill {0}, {1} and {2} in order: a folder name taken from a resource,
            // the literal "LayoutName", and a resource object converted by string.Format.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgErrCannotDeleteFolder2") as string, 
                FindResource("stringErrorMsgFolderName").ToString(), "LayoutName", 
                FindResource("stringErrorMsgSequenceLayoutName")),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgErrCannotMoveFolder") as string, FindResource("stringErrorMsgFolderName")), 
                MessageBoxButton.OK, MessageBoxImage.Error));
            // This has the same argument shape as the earlier three-argument folder entry. The
            // first and third arguments are resource objects, not strings, and string.Format
            // converts them.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgErrCannotMoveFolder2") as string,
                FindResource("stringErrorMsgFolderName"), "LayoutName", 
                FindResource("stringErrorMsgSequenceLayoutName")),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgErrCannotMoveFolder3") as string, 
                FindResource("stringErrorMsgFolderName")), 
                MessageBoxButton.OK, MessageBoxImage.Error));
            // Two arguments: a folder-name resource object for {0} and the literal "LayoutName"
            // for {1}.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgErrCannotDeleteFolderWithCurrentLayout") as string,
                FindResource("stringErrorMsgFolderName"), "LayoutName"),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgErrCannotDeleteLayout") as string, "LayoutName"),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgErrCannotDeleteLayout2") as string, "LayoutName"),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgErrCannotDeleteLayoutSequence") as string, 
                FindResource("stringErrorMsgLayoutSequenceName").ToString()), 
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgErrCannotMoveLayout") as string, "LayoutName"),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgErrCannotMoveLayout2") as string, "LayoutName"),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgErrCannotMoveLayoutSequence") as string, 
                FindResource("stringErrorMsgLayoutSequenceName").ToString()),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgErrCannotRemoveAdminOrOperator").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgErrDuplicateFilename").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgErrDuplicateFolder").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgErrDurationOfTimeout").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgErrEmailNotFound").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgErrInvalidNumber").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgErrLoadingLayout").ToString(), "LayoutName"),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgErrLoadingLayoutSequence").ToString(), 
                FindResource("stringErrorMsgLayoutSequenceName").ToString()), 
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgErrModifyUser").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgErrorInLogin").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgErrorInSSVersion").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            // This entry combines a YesNo button set with the Error icon.
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgErrSharedLayoutSequence").ToString(), MessageBoxButton.YesNo,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgErrSsgAlreadyConnected") as string, "StorageServerGroupName"),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgExistingLayoutFolderName") as string, FindResource("stringErrorMsgFolder").ToString()), 
                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgExistingLayoutName") as string, "LayoutName"),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgFeatureIsNotImplemented").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgFeatureNotSupported").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgIncorrectUsernamePassword").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidCopyCutOnMultipleCam").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidHostIP").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidMaxFileDuration").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidNetworkPath").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidPort").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgMultipleSchedAddAllFail").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNoSelectedRecordingMode").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNoSelectedScheduleDay").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgRecordingSchedulesTypeUpdate").ToString(), "StorageServerGroupName"),
                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSaveChangesToLayout").ToString(), MessageBoxButton.YesNoCancel,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgScheduleOverlap").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Warning));
            // The integer 25 is formatted with the current culture and substituted for {0}.
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgSomeVideosCannotDisplay").ToString(),
                25), MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSpecialDayTimeError").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgStaleLayout").ToString(), MessageBoxButton.OKCancel, 
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgStartsRecording").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgUnknownError").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgZoomViewingArea").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgUnexpectedError").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgUnknownStorageServerRef").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgUserStartsWithLetter").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCannotAddVWToDynamicLayout").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCannotCopyItemToFolderError").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCannotMoveItemToFolderError").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgPluginCopyFailed").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgPluginInstallationFailed").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("stringErrorMsgPluginNoPermissionToAddPlugin").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgPluginInstallOngoing").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgPluginManifestDoNotMatch").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgPluginUnknownError").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgPluginInternalError").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidVideoStorageMaxDur").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            // This breaks the usual pattern. The literal "LayoutName" comes first and the resource
            // text is appended after it. The direct (string) cast throws InvalidCastException when
            // the resource is not a string, where the "as string" form would yield null.
            this.m_msgTable.Add(new MessageInfo("LayoutName" + (string)this.FindResource("MsgHistoryOpen"), 
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgHistoryDeleted").ToString(), "LayoutName"),
                                                MessageBoxButton.OK, MessageBoxImage.Error));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("ExtractVideoErrorExceedOneHour").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("ExtractVideoErrorOutOfRange").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("ExtractVideoErrorNoVideoRecord").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("ExtractVideoErrorOngoingExtraction").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCamServerAlreadyDeleted").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgGroupAlreadyDeleted").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgUserAlreadyDeleted").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("EvaluationAddCamera").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            // The integer 12 fills {0}. The button set is YesNo with a Warning icon.
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("VKLiteAddVideoWindow").ToString(), 12),
                                                MessageBoxButton.YesNo, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("VKLiteMPEG4Rec").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("VKLiteH264Rec").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("VKLiteFiveFpsRec").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgMissingNetworkPath").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgMaxKeywords").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgTagAlreadyExists").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgConnectionRefusedWhenAddingSS") as string, 
                FindResource("stringErrorMsgHostNameAndIp").ToString()),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgCannotEstablishedWhenAddingSS") as string,
                FindResource("stringErrorMsgHostNameAndIp")),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNoSelectedSensorRecordingMode").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNoSelectedMotionSensorRecordingMode").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNetworkDriveAlreadyExist").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNetworkDriveCannotAccess").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNetworkDriveInsufficientDiskSpace").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNetworkDriveInvalidUserNamePassword").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNetworkDriveUnknownError").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgStreamingForRecording").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Information));


            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgRunAsAdminAccount").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("stringErrorMsgPluginNoPermissionToRemovePlugin").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidPortNumberSMTPServerError").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidPortNumberPOPServerError").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidVideoStorageMinDur").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("stringErrorMsgPluginMismatchedAssemblyInformation").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("stringErrorMsgPluginUpdateManifestNotFound").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("stringErrorMsgPluginUpdateSameVersion").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCannotUseDigitalZoom").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNoPresetsAddedError").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            // The literals "HH" and "MM" fill {0} and {1} and appear in the dialog exactly as
            // written.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgPresetTourLimitExceedWarning") as string, "HH", "MM"), MessageBoxButton.OKCancel,
                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgMotionDetectSSOn").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("stringErrorMsgPreEventWarning").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidSpecialScheduleDurationError").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));


            this.m_msgTable.Add(new MessageInfo(this.FindResource("stringMsgSearchAllDates").ToString(), MessageBoxButton.OKCancel,
                                                MessageBoxImage.Warning));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgErrExceededMaxVidWindowsInLyt").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));

            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgInsufficientPermission") as string, "StorageServerGroupName"),
                MessageBoxButton.OK, MessageBoxImage.Error));
            // Two arguments: a resource object converted by string.Format for {0}, and the literal
            // "StorageServerGroupName" for {1}.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgConcurrentUser") as string, this.FindResource("stringMsgRMM"), 
                "StorageServerGroupName"),
                MessageBoxButton.OK, MessageBoxImage.Error));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgMaxCamerasReachedInAdd").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            // The integer 512 fills {0} and a host-name resource string fills {1}.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgDisconnectWhenMaxCameraForClientReached") as string, 512, 
                FindResource("stringErrorMsgHostNameAndIp").ToString()), MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgMultipleLoginFailure").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSameLicenseProvided").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgLicenseUpgradeSuccessful").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Information));
            // This combines a YesNo button set with the Error icon.
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgLicenseUpgradeNotSuccessful").ToString(),
                                                MessageBoxButton.YesNo, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgLicenseRevertNotSuccessful").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));

            // Many entries from here on use OK with MessageBoxImage.None, so their dialogs show
            // plain text with a single button and no icon.
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgConnectRMViewer").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDisconnectRMViewer").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgRMConnectionFailed").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDisconnectRMManager").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgAddCamera").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgRemoveCamera").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgAddCameraFail").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgEnableCamera").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDisableCamera").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgAddSS").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgRemoveSS").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgAddSSFailed").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgAddUser").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgRemoveUser").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifyPassword").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifyUserName").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifyUserGroup").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgAddGroup").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgRemoveGroup").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgEditGroupName").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgAddNormalSchedule").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgAddSpecialSchedule").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDeleteNormalSchedule").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDeleteSpecialSchedule").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgAddSpecialDate").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgAddSpecialType").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgRemoveSpecialDate").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgRemoveSpecialDayType").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSaveActivityLogs").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifiedSsgSettings").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifiedRecVidSettings").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifiedSingleRecVidSettings").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgEnableDrive").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDisableDrive").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSetDriveLimit").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgRemoveDriveLimit").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCreateSharedLayout").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDeleteSharedLayout").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifySharedLayout").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgReallocateCamera").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifyCameraName").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifyCameraTags").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgRemoveCameraTags").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            // One of the few entries in this run that goes through string.Format. A host-name
            // resource string fills {0}.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgModifyCameraThumbnail").ToString(), 
                FindResource("stringErrorMsgHostNameAndIp").ToString()),
                MessageBoxButton.OK, MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifyRecMode").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifySsgName").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifyThreshold").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgEnableReducedRecFrame").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDisableReducedRecFrame").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifyFileSize").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgEnableFileSize").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgDisableFileSize").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifyEventPriorities").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifyEmailNotification").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgAddEmailNotification").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgRemoveEmailNotification").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifyMailServerSettings").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgModifyMailServerPassword").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.None));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgPortNumberErrorForVRAPIService").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInternalErrorForVRAPIService").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("stringErrorMsgPluginInUse").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNoActiveBackupToCancelError").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCannotAddIncompatibleLicense").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCannotRemoveMasterServer").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNoRoleChanges").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgWillFormNewSSG").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgMasterAlreadyExists").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSecondaryAlreadyExists").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCannotUnregisterMaster").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCannotUnregisterSecondary").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCannotUnregisterData").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgMasterNotSet").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgPermissionsChanged").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgStorageServerGroupDisconnectedWarning") as string, "StorageServerGroupName"),
                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("ExceedClientMsg").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            // The argument is two newline characters, so the format item becomes a blank line that
            // splits the message into separate paragraphs.
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MultipleClientMsg") as string, "\n\n"), 
                MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgImageSizeSetChanged").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgErrConfigureEventSettings").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            // The (string) cast throws InvalidCastException when the resource is not a string. The
            // integer 32 fills {0}.
            this.m_msgTable.Add(new MessageInfo(string.Format((string)this.FindResource("stringErrorMsgSomeVideosCannotBeAdded"),
                32), MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgShortenedMaxRetention").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidXmlTemplate").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgOverwriteSchedulesDuringImport").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgImportSchedulesFinish").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Information));
            // The literals "Role" and "Host" fill {0} and {1} in that order.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgUnableToModifyServerRole").ToString(), "Role", "Host"),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("RegisterCamerasInformation") as string, "StorageServerGroupName"),
                MessageBoxButton.OK, MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("ExtractFromBackupErrorMaxDuration").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("ExtractFromBackupErrorMinDuration").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            // Three literal arguments, "HH", "MM" and "SS", fill {0} to {2}. The leading comma on
            // the next line only continues the constructor's argument list.
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("ExtractVideoErrorEndedOngoingExtraction").ToString(),
                "HH", "MM", "SS")
                , MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSaveRestrictedPath").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Warning));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("ExtractVideoAbortExtractionOnDisconnect").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Warning));
            // The integer 10 is substituted for {0}.
            this.m_msgTable.Add(new MessageInfo(string.Format(this.FindResource("MsgMaxTagsExceeded").ToString(), 10),
                                                MessageBoxButton.OK, MessageBoxImage.Error));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNoSelectedIntelligentFunctionRecordingMode").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNoSelectedVolumeDetectionRecordingMode").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNoSelectedLinkedEventRecordingModeInMessages").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNoSelectedScreamDetectionRecordingModeInMessages").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgMotionPriorityIsHigherOrEqual").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Information));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("stringH264TwoDisabled").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("stringInformationMsgH264TwoDisabled").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("stringErrorMsgFilePathNullEmpty").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNewLicenseAllowLessCameras").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgChangeIPSuccess").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgUnabletoPingMachine").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgIncompleteDetails").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSameIP").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgIncorrectUSID").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgGenericIPChangeError").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgResetServersRefTimeTitle").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgResetServersRefTimeProceed").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgResetServersRefTimeFinish").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Information));

            // The same "MsgProductName" resource that OnOkClick uses as every dialog's title is
            // inserted here into the body as {0}.
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("stringMsgUnhandledExceptionMessage") as string, 
                FindResource("MsgProductName")),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgInvalidLocation").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgConfirmRestore").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Information));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgBackupSuccess").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgBackupFail").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgRestoreSuccess").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Information));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgRestoreFail").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgCannotSaveToDirectory").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgImportFailedSomeCameras").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNightModeAutoInfoMsg").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.Information));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgImportProgress").ToString(), MessageBoxButton.OK, 
                                                MessageBoxImage.None));

            // A newline joins the two resource texts, so they are shown on separate lines of one
            // message.
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgSystemRequirementsNotMet").ToString() + "\n"
                + this.FindResource("MsgCameraAdded").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgMultipleLoginFailureInfo").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNvrRMMIsAlreadyStartedAndCloseRMM").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNvrRMViewerIsAlreadyStartedAndCloseRMViewer").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNvrFailedInInitSettingsAndRestartViewer").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNvrFailedInAutoStartRMViewerAndRestartRMViewer").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNvrRMMIsNotInstalled").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNvrRMViewerIsNotInstalled").ToString(), MessageBoxButton.OK,
                                                MessageBoxImage.Error));

            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNvrFailedInAutoRecordingSettings").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgNvrNoPermInAutoRecordingSettings").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgRecommendUpdateSSVersionViewerCannotConnect").ToString(), "StorageServerGroupName"),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgRecommendUpdateSSVersionRMManagerCannotConnect").ToString(), "StorageServerGroupName"),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgRecommendUpdateSSVersionViewerCanConnect").ToString(), "StorageServerGroupName"),
                MessageBoxButton.OK, MessageBoxImage.Error));
            this.m_msgTable.Add(new MessageInfo(
                string.Format(this.FindResource("MsgRecommendUpdateSSVersionRMManagerCanConnect").ToString(), "StorageServerGroupName"),
                MessageBoxButton.OK, MessageBoxImage.Error));
            // This is the last Add, so its message number equals m_msgTable.Count, the maximum
            // that the constructor gives the spin box.
            this.m_msgTable.Add(new MessageInfo(this.FindResource("MsgConnectSSWithtoutUpdatingOrNotConnect").ToString(),
                                                MessageBoxButton.OK, MessageBoxImage.Error));
        }

        /// <summary>
        /// Called when the Ok button is clicked
        /// </summary>
        /// 
        /// <param name="sender">Object that is the source of the event</param>
        /// <param name="e">State information and event data associated with a routed event</param> 
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Holds the parsed message number first and is then turned into the zero-based table
            // index.
            int id = 0;
            // Reads the raw text of the spin box's inner text box rather than a value property, so
            // whatever characters are in the box are what get parsed.
            String value = this.controlViewerEditSpinBoxMessageNo.controlTextBoxValue.Text;

            // m_isEntered is false when this runs from a mouse click and true when the Return key
            // handler called it. Focus is moved only on the click path, so after Return the
            // keyboard focus stays where it was.
            if (!this.m_isEntered)
            {
                // WPF's Focus only succeeds on a focusable element, so the button has to be made
                // focusable before the next line can give it focus.
                this.controlButtonOk.Focusable = true;
                // Moves keyboard focus to the OK button. The flag and Focusable are both reset at
                // the end of this method whichever branch runs.
                this.controlButtonOk.Focus();
            }

            // TryParse returns false for empty text, non-numeric text or a value outside the Int32
            // range. In those cases no dialog and no warning appear, and only the reset steps
            // below run.
            if (Int32.TryParse(value, out id))
            {
                // The bounds come from the spin box, set to 1 and the table count in the
                // constructor. For example, "0" or a number one past the count goes to the warning
                // branch, and "1" selects the first entry.
                if (id >= this.controlViewerEditSpinBoxMessageNo.MinValue && id <= this.controlViewerEditSpinBoxMessageNo.MaxValue)
                {
                    // Converts the 1-based message number to a 0-based index. For example, an
                    // entry of 3 gives index 2, the third Add: the "MsgCPU" text followed by "0%".
                    // Because of the range check above, the index is always within the table.
                    id--;

                    // MessageInfo is a struct, so info is a copy. The button and image read from
                    // the table on the next line come from the same unchanged entry, so they match
                    // the copy.
                    MessageInfo info = this.m_msgTable[id];
                    // The title is always the "MsgProductName" resource. The MessageBoxResult that
                    // Show returns is discarded, so the button the user presses has no further
                    // effect.
                    MessageBox.Show(info.MsgStr, this.FindResource("MsgProductName").ToString(), this.m_msgTable[id].MsgBoxButton, 
                        this.m_msgTable[id].MsgBoxImg);
                }
                else
                {
                    // The spin box's minimum and maximum fill {0} and {1} of the
                    // "MsgInvalidMessageNum" text, so the warning names the currently valid range.
                    // If that resource is not a string, the "as string" cast gives null and
                    // string.Format throws.
                    MessageBox.Show(string.Format(this.FindResource("MsgInvalidMessageNum") as string, 
                        this.controlViewerEditSpinBoxMessageNo.MinValue, this.controlViewerEditSpinBoxMessageNo.MaxValue), 
                        this.FindResource("MsgProductName").ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            // Clears the flag so that the next run counts as a mouse click unless the Return
            // handler sets it again just before calling.
            this.m_isEntered = false;

            // Makes the button non-focusable again after every run, so it can only be given focus
            // during the click path above.
            this.controlButtonOk.Focusable = false;
        }

        /// <summary>
        /// Event will raise when key down in the message number text box.
        /// </summary>
        /// 
        /// <param name="sender">Object that is the source of the event</param>
        /// <param name="e">State information and event data associated with a routed event</param> 
        private void OnViewerEditSpinBoxMessageNoKeyDown(object sender, KeyEventArgs e)
        {
            // In WPF, Key.Return and Key.Enter are the same enum value, so the main Enter key
            // triggers this. Other keys are left to the spin box's normal handling.
            if (e.Key == Key.Return)
            {
                // Must be set before the call below so that OnOkClick knows it came from the
                // keyboard and does not move focus onto the OK button.
                this.m_isEntered = true;

                // Passes null event arguments, which OnOkClick never reads. The key event is not
                // marked handled, so it continues to route after this call returns.
                OnOkClick(sender, null);
            }
        }

        #endregion Methods
    }
}
