/*
 * Collects a start and end time from the user and starts a video extraction. The extraction goes
 * either into a single file through the video manager or, when connected to a backup, through the
 * config manager's backup extraction. The constructors fill the date pickers and hour, minute and
 * second boxes. OnOkClick rebuilds the two times, runs the range, ongoing-extraction and duration
 * checks, then calls SaveVideoData or ExtractFromBackup. SaveVideoData asks for a file path, which
 * OnSaveFile screens, and starts the extraction asynchronously; ExtractVideoCompleted gets the
 * result on a worker thread and reports failures through the progress window. A static flag and a
 * static instance reference are shared by every instance of this window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VCM;
using System.Xml;

namespace Viewer
{
    /// <summary>
    ///    Class definition for ExtractVideo
    /// </summary>
    public sealed partial class ExtractVideo : Window, Interfaces.IModalProperty
    {
        #region Constructor

        /// <summary>
        ///    Constructor
        /// </summary>
        public ExtractVideo(EventItem item)
        {
            // Start and end are the same timestamp, so unless the user edits the fields the span
            // is zero and SaveVideoData takes its no-video branch.
            SetValuesForExtraction(item.TimeStamp, item.TimeStamp); 
            // Each constructor overwrites the static reference, so GetInstance returns the most
            // recently constructed window.
            m_self = this;
        }

        public static ExtractVideo GetInstance()
        {
            return m_self;
        }

        public static bool HasInstance()
        {
            // Stays true after the first construction unless Self is set to null; nothing else in
            // this class clears m_self.
            if(m_self == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///    Constructor
        /// </summary>
        public ExtractVideo(System.DateTime start, System.DateTime end)
        {
            SetValuesForExtraction(start, end);
            m_self = this;
        }

        /// <summary>
        ///    Constructor
        /// </summary>
        public ExtractVideo()
        {
            // Both ends start at the current moment, giving a zero span until the user edits them.
            SetValuesForExtraction(DateTime.Now, DateTime.Now);
            m_self = this;
        }

        /// <summary>
        ///    Set initial values for extraction.
        /// </summary>
        /// <param name="start">extraction start time</param>
        /// <param name="end">extraction end time</param>
        private void SetValuesForExtraction(DateTime start, DateTime end)
        {
            // Must run first, because the controls used below only exist after InitializeComponent
            // builds them.
            InitializeComponent();
            // The backup options grid is shown only when connected to a backup; OnOkClick asks the
            // same question again instead of reading the grid.
            if(SSC.SSC_Utilities.IsConnectedWithSSLite())
            {
                controlGridOnBackup.Visibility = Visibility.Visible;
            }
            else
            {
                controlGridOnBackup.Visibility = Visibility.Collapsed;
            }

            // The split choice starts disabled; OnDropDownClosed enables it only while type index
            // 1 is selected.
            controlComboBoxSplit.IsEnabled = false;
            controlFormsDateTimePickerFromDate.MinDate = MinimumDateTime;
            controlFormsDateTimePickerToDate.MinDate = MinimumDateTime;
            // The upper bound is the later of today's date and the end date, so an end time
            // falling after today stays selectable; both pickers get the same bounds.
            controlFormsDateTimePickerFromDate.MaxDate = DateTime.Now.Date > end.Date ? DateTime.Now.Date : end.Date;
            controlFormsDateTimePickerToDate.MaxDate = DateTime.Now.Date > end.Date ? DateTime.Now.Date : end.Date;

            controlViewerTimeEditSpinBoxFromTime.controlStackPanelSeconds.Visibility = Visibility.Visible;
            controlViewerTimeEditSpinBoxToTime.controlStackPanelSeconds.Visibility = Visibility.Visible;

            controlFormsDateTimePickerFromDate.Value = start.Date;
            controlFormsDateTimePickerToDate.Value = end.Date;
            // Each field is zero-padded to two digits, e.g. hour 9 becomes "09"; OnOkClick parses
            // these texts back with int.Parse.
            controlViewerTimeEditSpinBoxFromTime.controlTextBoxHour.Text = start.Hour.ToString().PadLeft(2, '0');
            controlViewerTimeEditSpinBoxFromTime.controlTextBoxMinute.Text = start.Minute.ToString().PadLeft(2, '0');
            controlViewerTimeEditSpinBoxFromTime.controlTextBoxSeconds.Text = start.Second.ToString().PadLeft(2, '0');
            controlViewerTimeEditSpinBoxToTime.controlTextBoxHour.Text = end.Hour.ToString().PadLeft(2, '0');
            controlViewerTimeEditSpinBoxToTime.controlTextBoxMinute.Text = end.Minute.ToString().PadLeft(2, '0');
            controlViewerTimeEditSpinBoxToTime.controlTextBoxSeconds.Text = end.Second.ToString().PadLeft(2, '0');
            // Audio is requested by default, but OnOkClick still drops it when the camera lacks
            // recorded-audio permission.
            controlCheckBoxIncludeAudio.IsChecked = true;
        }
      
        #endregion Constructor

        #region Event Handlers

        /// <summary>
        /// Method called when the combobox item is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnDropDownClosed(object sender, EventArgs e)
        {
            if (controlComboBoxType.SelectedIndex == 1)//index of proprietary item
            {
                controlComboBoxSplit.IsEnabled = true;
            }
            else
            {
                // Resetting to 0 before disabling means a split chosen earlier does not carry over
                // to another type, so ExtractFromBackup then receives option 0.
                controlComboBoxSplit.SelectedIndex = 0;
                controlComboBoxSplit.IsEnabled = false;
            }
        }

        /// <summary>
        ///    Called when the controlButtonCancel button (Cancel) is clicked.
        /// </summary>
        /// <param name="sender">The object that called this method.</param>
        /// <param name="e">Event argument.</param>
        void OnCancelClick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        ///    Called when the window is closing.
        /// </summary>
        /// <param name="sender">The object that called this method.</param>
        /// <param name="e">Event argument.</param>
        void OnClosing(object sender, EventArgs e)
        {
            //WindowsFormsHost  은 Dispose 해줘야 Unloaded 됨
            this.controlWindowsFormsHost001.Dispose();
            this.controlWindowsFormsHost002.Dispose();
        }

        /// <summary>
        ///    Called when the controlButtonOk button (Ok) is clicked.
        /// </summary>
        /// <param name="sender">The object that called this method.</param>
        /// <param name="e">Event argument.</param>
        void OnOkClick(object sender, EventArgs e)
        {
            //From date and time
            DateTime dtFromTime = new DateTime(1, 1, 1,
                                    int.Parse(controlViewerTimeEditSpinBoxFromTime.controlTextBoxHour.Text),
                                    int.Parse(controlViewerTimeEditSpinBoxFromTime.controlTextBoxMinute.Text),
                                    int.Parse(controlViewerTimeEditSpinBoxFromTime.controlTextBoxSeconds.Text));

            //To date and time
            DateTime dtToTime = new DateTime(1, 1, 1,
                                    int.Parse(controlViewerTimeEditSpinBoxToTime.controlTextBoxHour.Text),
                                    int.Parse(controlViewerTimeEditSpinBoxToTime.controlTextBoxMinute.Text),
                                    int.Parse(controlViewerTimeEditSpinBoxToTime.controlTextBoxSeconds.Text));

            // Only the hour, minute and second of the year-1 values are kept; ConvertToDateTime
            // replaces their date with the picker date. The text boxes must hold integers in range
            // (hour 0-23, minute and second 0-59), otherwise int.Parse or the DateTime constructor
            // throws before any check below runs.
            m_startTime = ConvertToDateTime(controlFormsDateTimePickerFromDate.Value, dtFromTime);
            m_endTime = ConvertToDateTime(controlFormsDateTimePickerToDate.Value, dtToTime);

            // The constructors leave m_ssgId and m_camId unset, so they must be assigned through
            // SsgId and CamId before OK is clicked.
            bool enableAudioPermission = VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.PlayRecordedAudio);
            // Audio is included only when the box is checked and permission is granted; the
            // permission is queried in either case.
            m_willGetAudio = controlCheckBoxIncludeAudio.IsChecked.Value ? enableAudioPermission : false;

            // Computed before the ordering check, so it can be negative here; the start > end test
            // below rejects that case before the span is used.
            TimeSpan validTimeSpan = m_endTime.Subtract(m_startTime);
            bool onBackup = SSC.SSC_Utilities.IsConnectedWithSSLite();

            // Equal start and end pass this check and reach SaveVideoData with a zero span.
            if (m_startTime > m_endTime)
            {
                MessageDisplayer.ErrorOutOfRangeMsg(this);
                return;
            }
            // The flag is static and is set through SetIsExtractionOngoing, so an extraction
            // started from an earlier instance of this window also blocks this one.
            if (m_isExtractionOngoing)
            {
                MessageDisplayer.VideoErrorOngoingExtractionMsg(this);
                return;
            }
            if (!onBackup) //  upgrade품인 경우
            {
                // The limit is inclusive: 10:00:00 to 11:00:00 is exactly one hour and is
                // accepted, while an end of 11:00:01 is rejected.
                if (validTimeSpan > ValidTimeSpan)
                {
                    MessageDisplayer.VideoErrorExceedOneHourMsg(this);
                    return;
                }
                else
                {
                    SaveVideoData();
                    return;
                }
            }
            else //  백업에 연결된 경우
            {
                // On a backup there is no one-hour limit; the 1-minute and 30-day bounds apply
                // only to type index 1 and both are inclusive, so exactly 1 minute or exactly 30
                // days passes.
                if(controlComboBoxType.SelectedIndex == 1 && validTimeSpan < BackupMinTimeSpan)
                {
                    MessageDisplayer.ExtractFromBackupErrorMinDurationMsg(this);
                    return;
                }
                if(controlComboBoxType.SelectedIndex == 1 && validTimeSpan > BackupMaxTimeSpan)
                {
                    MessageDisplayer.ExtractFromBackupErrorMaxDurationMsg(this);
                    return;
                }
                // Index 0 saves through the video manager regardless of duration; every other
                // index goes to backup extraction, though only index 1 was range-checked above.
                if (controlComboBoxType.SelectedIndex == 0)
                {
                    SaveVideoData();
                    return;
                }
                else
                {
                    ExtractFromBackup();
                    return;
                }
            }
        }

        /// <summary>
        /// Asks for a target folder and, if it is confirmed, passes the time range to the config
        /// manager; cancelling the folder dialog does nothing and leaves this window open.
        /// </summary>
        private void ExtractFromBackup()
        {
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.ShowNewFolderButton = false;
            folderDialog.Description = (string)System.Windows.Application.Current.FindResource("ExtractFromBackupFolderBackupDescription");
            
            if(folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // After ConvertToDateTime the start has Unspecified kind, which ToUniversalTime
                // treats as local, and it is sent as a UTC XML date-time string; the duration is
                // sent as an XML duration, e.g. 90 minutes becomes "PT1H30M".
                string startDateTime = XmlConvert.ToString(m_startTime.ToUniversalTime(), XmlDateTimeSerializationMode.Utc);
                string durationTimeSpan = XmlConvert.ToString(m_endTime.Subtract(m_startTime));
                // The split combo index is passed as is; OnDropDownClosed keeps it at 0 unless
                // type index 1 was chosen.
                int fileSplitOption = controlComboBoxSplit.SelectedIndex;        
                string path = folderDialog.SelectedPath.ToString();

                VCM_ConfigMngr.GetInstance().ExtractFromBackup(m_ssgId, m_camId, startDateTime, durationTimeSpan, fileSplitOption, path);
            }
        }

        /// <summary>
        /// Combines the calendar date of dtDate with the hour, minute and second of dtTime,
        /// dropping milliseconds and the kind; e.g. a picker date with 10:30:15 from the spin boxes
        /// gives that date at 10:30:15 with Unspecified kind.
        /// </summary>
        private System.DateTime ConvertToDateTime(System.DateTime dtDate, System.DateTime dtTime)
        {
            System.DateTime dtResult = new System.DateTime(dtDate.Year,
                                                           dtDate.Month,
                                                           dtDate.Day,
                                                           dtTime.Hour,
                                                           dtTime.Minute,
                                                           dtTime.Second);
            return dtResult;
        }
        
        /// <summary>
        /// Passed to ExtractVideoProgress as a callback, so the progress window can update the
        /// shared static flag that OnOkClick checks.
        /// </summary>
        public void SetIsExtractionOngoing(bool value)
        {
            m_isExtractionOngoing = value;
        }

        /// <summary>
        ///    Checks that the chosen save path may be written.
        /// </summary>
        void OnSaveFile(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Registered as the FileOk handler in SaveVideoData, so the sender is that save dialog
            // and this runs before the dialog closes.
            Microsoft.Win32.SaveFileDialog saveFileDialog = sender as Microsoft.Win32.SaveFileDialog;
            // Setting e.Cancel keeps the dialog open so the user can pick another path;
            // m_isRestrictedPath records the latest outcome, and SaveVideoData checks it again
            // after the dialog returns.
            if (ViewerUIUtilities.IsRestrictedPath(saveFileDialog.FileName) || !VSM.VSM_SecurityUtilities.CanWriteDirectory( System.IO.Path.GetDirectoryName(saveFileDialog.FileName)) )
            {
                string strDisplayMessage = string.Format( (string) System.Windows.Application.Current.FindResource("MsgSaveRestrictedPath") );
                MessageBox.Show(strDisplayMessage ,(string)System.Windows.Application.Current.FindResource("MsgProductName"),MessageBoxButton.OK,MessageBoxImage.Exclamation);
                m_isRestrictedPath = true;
                e.Cancel = true;
            }
            else
            {
                m_isRestrictedPath = false;
            }
        }
            
        /// <summary>
        ///    Saves the video data.
        /// </summary>
        void SaveVideoData()
        {
            // The save dialog can change the process current directory, so it is saved here and
            // restored on each way out of this method, including the early return after the
            // extraction starts.
            string oldDirectory = System.Environment.CurrentDirectory;

            bool noVideoToExtract = false;
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = (string)System.Windows.Application.Current.FindResource("ExtractVideoSaveFilter");
            saveFileDialog.FileOk += OnSaveFile;
            if (saveFileDialog.ShowDialog() == true)
            {
                string strPath = saveFileDialog.FileName;
                // If the path is empty or still flagged restricted, neither branch below runs and
                // the extract button state is left as it was.
                if (!string.IsNullOrEmpty(strPath) && m_isRestrictedPath == false)
                {
                    VVM.VVM_VideoMngr videoMngr = VVM.VVM_VideoMngr.GetInstance();
                    //Displays the progress of video extraction
                    m_ExtVideoProgress = new ExtractVideoProgress(strPath, m_startTime, m_endTime, SetIsExtractionOngoing);

                    // set position
                    Window ownerWin = ViewerUIUtilities.GetCurMainWindow();
                    m_ExtVideoProgress.Icon = Application.Current.MainWindow.Icon;
                    m_ExtVideoProgress.Owner = ownerWin;
                    // The progress window is placed at the owner's left edge with its bottom
                    // aligned to the owner's bottom; e.g. owner Top 100, ActualHeight 800 and
                    // progress Height 150 give Top 750.
                    m_ExtVideoProgress.Left = ownerWin.Left;
                    m_ExtVideoProgress.Top = ownerWin.Top + ownerWin.ActualHeight - m_ExtVideoProgress.Height;
                    m_ExtVideoProgress.IsExtractError = false;

                    TimeSpan validTimeSpan = m_endTime.Subtract(m_startTime);
                    // A non-zero span starts the extraction. A zero span, which the EventItem and
                    // default constructors produce until the user edits the fields, is recorded as
                    // a finished entry and reported as no video.
                    if(validTimeSpan != ZeroTimeSpan)
                    {
                        VVM.ExtractVideoManager.DisplayMessage = true;
                        // The callbacks are registered before the extraction starts, so progress,
                        // cancel and no-data events reach the progress window through its
                        // dispatcher.
                        videoMngr.SetProgressCallbackData(m_ExtVideoProgress.Dispatcher,
                                                          m_ExtVideoProgress.OnReceiveProgressData,
                                                          m_ExtVideoProgress.OnCancelClick,
                                                          m_ExtVideoProgress.ShowProgressDialog,
                                                          m_ExtVideoProgress.OnNoVideoData);

                        ExtractVideoDelegate handler = new ExtractVideoDelegate(videoMngr.PlaybackExtractRecordedVideo);
                        AsyncCallback callback = new AsyncCallback(ExtractVideoCompleted);
                        // BeginInvoke runs PlaybackExtractRecordedVideo on a thread-pool thread;
                        // the delegate itself is passed as the state object so
                        // ExtractVideoCompleted can call EndInvoke on it.
                        handler.BeginInvoke(m_ssgId, m_camId, m_startTime, m_endTime, strPath, WillGetAudio, callback, handler);

                        // This window closes at once; further feedback comes from the progress
                        // window and ExtractVideoCompleted.
                        Close();
                        System.Environment.CurrentDirectory = oldDirectory;
                        return;
                    }
                    else
                    {
                        // if validTimeSpan is zero, it is invalid

                        ++VVM.ExtractVideoManager.LastMovId;

                        VVM.ExtractVideoManager.MovFileInvo = new VVM.MovFileInfo(VVM.ExtractVideoManager.LastMovId,
                                                                                  ViewerAPI.MovFileStatus.DONE );
                        try
                        {
                            // When the list holds exactly 10 entries the oldest is removed before
                            // appending, so appends from here leave it at 10; any exception from
                            // the removal is ignored.
                            if (VVM.ExtractVideoManager.MovFileList.Count == 10)
                            {
                                VVM.ExtractVideoManager.MovFileList.RemoveFirst();
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // The new entry carries the incremented LastMovId and DONE status, and its
                        // node is kept in MovFileListNode.
                        VVM.ExtractVideoManager.MovFileListNode = VVM.ExtractVideoManager.MovFileList.AddLast(VVM.ExtractVideoManager.MovFileInvo);

                        // shows the error dialog even though video list is invalid
                        m_ExtVideoProgress.OnNoVideoData();
                        noVideoToExtract = true;
                        Close();
                    }
                }
            }
            else
            {
                // The user cancelled the save dialog, so the extract button is re-enabled below.
                noVideoToExtract = true;
            }

            // The zero-span case and a cancelled dialog both re-enable extraction here, since no
            // extraction was started that could report back.
            if(noVideoToExtract)
            {
                ViewerUIUtilities.CanExtractVideo = true;
                ViewerUIUtilities.UpdateExtractButtonState();
            }

            // Environment.CurrentDirectory returns filepath of saveFileDialog
            // then if files are created in specified path, current directory is different from 
            // files' path.
            System.Environment.CurrentDirectory = oldDirectory;
        }

        //! 스레드시킨 메서드가 main스레드 관계된것을 호출 -> InvalidOperationException 처리
        //! Dispatcher.BeginInvoke 비동기 일을 처리하는 dispatcher에게 사용자의 작업(control)을 요청함 
        public void ExtractVideoCompleted(IAsyncResult result)
        {
            // Runs on the thread-pool thread that executed the extraction, not on the UI thread.
            ExtractVideoDelegate caller = (ExtractVideoDelegate)result.AsyncState;
            if (caller != null)
            {
                // EndInvoke returns the extraction's result and rethrows any exception raised
                // while it ran.
                VCM.VCM_ProtocolError? retVal = caller.EndInvoke(result);
                // A null result is treated as a failure, the same as any code other than
                // VCM_NO_ERROR. Only a failure re-enables the extract button here.
                if (retVal == null || retVal != VCM.VCM_ProtocolError.VCM_NO_ERROR)
                {
                    // error
                    m_ExtVideoProgress.IsExtractError = true;
                    // A busy server gets its own message; every other failure, null included, is
                    // shown as no video data.
                    if (retVal == VCM.VCM_ProtocolError.Error_BusyServer)
                    {
                        m_ExtVideoProgress.ServerIsBusy();
                    }
                    else
                    {
                        m_ExtVideoProgress.OnNoVideoData();
                    }

                    // CanExtractVideo is set directly from the worker thread; only the button
                    // refresh goes through the dispatcher.
                    ViewerUIUtilities.CanExtractVideo = true;
                    ViewerUIUtilities.UpdateExtractVideoButtonState dUpdateExportButtonState = new ViewerUIUtilities.UpdateExtractVideoButtonState( ViewerUIUtilities.UpdateExtractButtonState );
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal , dUpdateExportButtonState);
                }
            }
        }
        #endregion

        /// <summary>
        /// to prevent user to close extract video window by pressing escape key
        /// </summary>
        private void OnExtractVideoKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key == System.Windows.Input.Key.Escape)
            {
                // Marking the key handled stops the event from being routed any further.
                e.Handled = true;
            }
        }

        #region Methods
        /// <summary>
        ///    Method to call a playback.
        /// </summary>
        public delegate VCM.VCM_ProtocolError? ExtractVideoDelegate(string ssgId, string camId, DateTime startDateTime, DateTime endDateTime, string fileFullPath, bool willGetAudio);
        #endregion

        #region Member Variable
        /// <summary>
        /// Set by OnOkClick from the pickers and spin boxes, then read by SaveVideoData,
        /// ExtractFromBackup and ExtractVideoProgress.
        /// </summary>
        DateTime m_startTime;
        DateTime m_endTime;
        bool m_willGetAudio;
        string m_ssgId;
        string m_camId;
        /// <summary>
        /// Static, so it is shared by all instances; written through SetIsExtractionOngoing and
        /// read by OnOkClick and IsExtractionOngoing.
        /// </summary>
        static bool m_isExtractionOngoing;
        static ExtractVideo m_self;
        /// <summary>
        /// Written by OnSaveFile each time the save dialog confirms a path; SaveVideoData does not
        /// extract while it is true.
        /// </summary>
        bool m_isRestrictedPath;
        /// <summary>
        /// Created again for each extraction that SaveVideoData sets up, and used later from
        /// ExtractVideoCompleted on the worker thread.
        /// </summary>
        ExtractVideoProgress m_ExtVideoProgress;

        TimeSpan ZeroTimeSpan = new TimeSpan(0, 0, 0, 0, 0);
        /// <summary>
        /// One-hour cap on the span, used only when not connected to a backup.
        /// </summary>
        TimeSpan ValidTimeSpan = new TimeSpan(0, 1, 0, 0, 0);
        /// <summary>
        /// Lower bound for both date pickers: the Unix epoch in local time.
        /// </summary>
        DateTime MinimumDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
        
        // backup is only available in a range between 1 min and 30 days.
        TimeSpan BackupMinTimeSpan = new TimeSpan(0, 0, 1, 0, 0);
        TimeSpan BackupMaxTimeSpan = new TimeSpan(30, 0, 0, 0, 0);
        #endregion Member variables

        #region Member property
        /// <summary>
        /// Returns the same static reference as GetInstance; its setter is the only way in this
        /// class to clear it.
        /// </summary>
        public static ExtractVideo Self
        {
            get { return m_self; }
            set { m_self = value; }
        }
        
        public bool IsRestrictedPath
        {
            get { return m_isRestrictedPath; }
            set { m_isRestrictedPath = value; }
        }

        /// <summary>
        ///    Property for extraction start time
        /// </summary>
        public DateTime StartTime
        {
            get { return m_startTime; }
            set { m_startTime = value; }
        }

        /// <summary>
        ///    Property for extraction end time
        /// </summary>
        public DateTime EndTime
        {
            get { return m_endTime; }
            set { m_endTime = value; }
        }

        public bool WillGetAudio
        {
            get { return m_willGetAudio; }
            set { m_willGetAudio = value; }
        }

        /// <summary>
        ///    Property for SSG identifier
        /// </summary>
        public string SsgId
        {
            get { return m_ssgId; }
            set { m_ssgId = value; }
        }

        /// <summary>
        ///    Property for camera identifier
        /// </summary>
        public string CamId
        {
            get { return m_camId; }
            set { m_camId = value; }
        }

        public ExtractVideoProgress ExtVideoProgress
        {
            get { return m_ExtVideoProgress; }
            set { m_ExtVideoProgress = value; }
        }
        /// <summary>
        /// Read-only view of the shared flag, which only SetIsExtractionOngoing changes.
        /// </summary>
        public static bool IsExtractionOngoing
        {
            get { return m_isExtractionOngoing; }
        }
        /// <summary>
        ///    Indicates that this window is modal.
        /// </summary>
        bool Viewer.Interfaces.IModalProperty.IsModal()
        {
            return true;
        }

        #endregion Member properrty
    }
}
