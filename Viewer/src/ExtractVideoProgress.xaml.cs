using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Viewer.Interfaces;
using VVM;

namespace Viewer
{
    /**
     *
     * @defgroup video_extract_progress Display action window for (Video ExtractVideo)
     * @ingroup CategoryUI
     *
     * This feature supports pop up a progress bar during the process of video extracting action is in progress.
     *
     * 1. Logical Design
     * - You can see component configure at #Viewer::ExtractVideoProgress
     *
     * 2. UI Design
     *  - follow #Viewer::ExtractVideoProgress
     *
     * @{
     */
    ///
    ///  This controller class is used to display progress window for VideoExtracting.
    ///  
    ///
    // Issue No.1056
    // (NX4 ViewerOP-019)
    // Display progress bar of Video Extracting.
    public sealed partial class ExtractVideoProgress : Window, IModalProperty
    {
        // Issue No.1056
        // (NX4 ViewerOP-019)
        // Display progress bar of Video Extracting.
        private string m_strExtracting = null;                  // localized text of window
        /// <summary>
        /// If end is not after start, this is zero or negative, and the progress bar then stays at
        /// 0.
        /// </summary>
        private double m_totalMs;                               // total msec of video data
        private string m_fileFullPath = null;
        /// <summary>
        /// This is set only by OnCancelClick when the sender is not a Button. A real Cancel click
        /// leaves it false.
        /// </summary>
        private bool m_isCloseOnSuccess;                        // flag to alert that the process is completed successfully.
        private bool m_isExtractError = false;

        public bool IsExtractError
        {
            get
            {
                return m_isExtractError;
            }
            set
            {
                m_isExtractError = value;
            }
        }

        bool IModalProperty.IsModal()
        {
            return true;
        }

        private SetIsExtractOngoingDelegate SetIsExtractOngoingHandler;

        ///
        /// Constructor of extract video progress window.
        /// 
        /// @param[in] filePath OS file path.
        /// @param[in] startTime Timestamp data of start play.
        /// @param[in] endTime Timestamp data of end play.
        public ExtractVideoProgress( string filePath, DateTime startTime, DateTime endTime, SetIsExtractOngoingDelegate handler )
        {
            InitializeComponent();

            this.m_fileFullPath = filePath;

            this.controlTextBlockExtracting.Text = this.m_fileFullPath;

            m_strExtracting = (string)Application.Current.FindResource( "ExtractVideoProgress" );

            TimeSpan span = endTime.Subtract( startTime );
            m_totalMs = span.TotalMilliseconds;
            this.controlProgressBarExtract.Value = 0.0;             // reset controller

            SetIsExtractOngoingHandler = handler;
            m_isExtractError = false;

            controlButtonCancel.Focus();
        }

        ///
        /// Event handler for progress data received.
        /// 
        /// @param[in] span Play position.
        public void OnReceiveProgressData( TimeSpan span )
        {
            if ( m_totalMs > 0.0 )
            {
                this.controlProgressBarExtract.Value = span.TotalMilliseconds / m_totalMs * 100.0;
            }

            //  see @ref datetime_format
            String progData = String.Format( "{0:D2}:{1:D2}:{2:D2}.{3:D3}", span.Hours, span.Minutes, span.Seconds, span.Milliseconds );
            this.controlTextBlockExtracting.Text = m_strExtracting + progData;
        }

        ///
        /// Event handler for progress window closing action. 
        /// 
        /// @param[in] sender sender object.
        /// @param[in] e Event argument of WPF window.
        public void OnExtractVideoProgressClosing( object sender, EventArgs e )
        {
            // The second argument is true when the window closes without success, such as on
            // Cancel or closing the window.
            VVM_VideoMngr.GetInstance().ExtractVideoClose( m_fileFullPath, !m_isCloseOnSuccess );

            if ( !m_isCloseOnSuccess )
            {
                //  this interval is still in progress.
                try
                {
                    // The placeholder added in ShowProgressDialog is swapped for a final entry.
                    // The new node goes after the current node and the placeholder is removed, so
                    // the entry keeps its place in the list.
                    MovFileInfo tempInfo = new MovFileInfo( ExtractVideoManager.LastMovId, ViewerAPI.MovFileStatus.DONE );

                    // First Add the thumbnail info in the linked list. This has assumption that all the logs are in increasing video timestamps ( here video timestamp means the video in segment along with videox.. extension)
                    ExtractVideoManager.MovFileListNode = ExtractVideoManager.MovFileList.AddAfter( ExtractVideoManager.MovFileListNode, tempInfo );  // adding a new thumbnail info at the end of list. The end of the list has the latest thumbnails available. This is just an optimization.
                    ExtractVideoManager.MovFileList.Remove( ExtractVideoManager.MovFileInvo );  // Remove the current one, which was the empty ones with waiting oustanding  status
                    ExtractVideoManager.MovFileInvo = tempInfo; // re-write with actual data

                }
                catch (Exception)
                {
                    // Do nothing at this moment
                }
            }
            else
            {
                //  completed successfully.

                //  Issue No.1399
                if (!m_isExtractError)
                {
                    try
                    {
                        // This success path records CLICKED, while the cancel path above records
                        // EXTRACT_OK.
                        MovFileInfo tempInfo = new MovFileInfo(ExtractVideoManager.LastMovId, ViewerAPI.MovFileStatus.CLICKED);
                        // First Add the thumbnail info in the linked list. This has assumption that all the logs are in increasing video timestamps ( here video timestamp means the video in segment along with videox.. extension)
                        ExtractVideoManager.MovFileListNode = ExtractVideoManager.MovFileList.AddAfter(ExtractVideoManager.MovFileListNode, tempInfo);  // adding a new thumbnail info at the end of list. The end of the list has the latest thumbnails available. This is just an optimization.
                        ExtractVideoManager.MovFileList.Remove(ExtractVideoManager.MovFileInvo);  // Remove the current one, which was the empty ones with waiting oustanding  status
                        ExtractVideoManager.MovFileInvo = tempInfo; // re-write with actual data

                    }
                    catch (Exception)
                    {
                        // Do nothing at this moment
                    }
                }
                // The error flag is cleared only on the success path, so an error set before a
                // cancel stays set.
                m_isExtractError = false;
            }

            // Extract is re-enabled on every close, whatever the outcome.
            ViewerUIUtilities.CanExtractVideo = true;
            ViewerUIUtilities.UpdateExtractButtonState();

            if ( null != SetIsExtractOngoingHandler )
            {
                SetIsExtractOngoingHandler( false );
                // The handler is cleared after it reports false, so it fires at most once.
                SetIsExtractOngoingHandler = null;
            }

            // Progress callbacks are detached so that no further updates reach this closed window.
            VVM_VideoMngr.GetInstance().SetProgressCallbackData( null, null, null, null, null );

            // The owning ExtractVideo window is closed and its static reference cleared, so the
            // next extraction starts fresh.
            if (null != ExtractVideo.Self)
            {
                if( null != ExtractVideo.Self.ExtVideoProgress)
                {
                    ExtractVideo.Self.ExtVideoProgress = null;
                }
                ExtractVideo.Self.Close();
                ExtractVideo.Self = null;
            }
        }

        ///
        /// Event handler for Cancel button clicked. 
        /// 
        /// @param[in] sender sender object.
        /// @param[in] e Event argument of WPF window.
        public void OnCancelClick( object sender, RoutedEventArgs e )
        {
            // A programmatic call, made with a sender that is not a Button, signals completion. It
            // marks success and fills the bar before closing.
            if ( !( sender is Button ) )
            {   // completed
                m_isCloseOnSuccess = true;
                this.controlProgressBarExtract.Value = 100;
            }
            Close();
        }

        //-----------------------------------------

        private delegate void DisplayErrorMessageDelegate();

        public delegate void SetIsExtractOngoingDelegate( Boolean value );

        // Issue No.1056
        // (NX4 ViewerOP-026)
        // Display a message when the media file of no matching date is requested.
        public void OnNoVideoData()
        {
            // A NOK entry replaces the reserved placeholder. This runs off the UI thread, so the
            // message is marshalled through the dispatcher.
            MovFileInfo tempInfo = new MovFileInfo( ExtractVideoManager.LastMovId, ViewerAPI.MovFileStatus.NOK );
            ExtractVideoManager.MovFileListNode = ExtractVideoManager.MovFileList.AddAfter( ExtractVideoManager.MovFileListNode, tempInfo );  // adding a new thumbnail info at the end of list. The end of the list has the latest thumbnails available. This is just an optimization.
            ExtractVideoManager.MovFileList.Remove( ExtractVideoManager.MovFileInvo );  // Remove the current one, which was the empty ones with waiting oustanding  status
            ExtractVideoManager.MovFileInvo = tempInfo; // re-write with actual data

            // display on UI thread
            DisplayErrorMessageDelegate dele = new DisplayErrorMessageDelegate( DisplayErrorNoVideoRecord );
            // BeginInvoke queues the dialog without blocking the calling thread.
            Application.Current.Dispatcher.BeginInvoke( dele );
        }


        // Display a message when the server is busy.
        public void ServerIsBusy()
        {
            MovFileInfo tempInfo = new MovFileInfo( ExtractVideoManager.LastMovId, ViewerAPI.MovFileStatus.NOK );
            ExtractVideoManager.MovFileListNode = ExtractVideoManager.MovFileList.AddAfter( ExtractVideoManager.MovFileListNode, tempInfo );  // adding a new thumbnail info at the end of list. The end of the list has the latest thumbnails available. This is just an optimization.
            ExtractVideoManager.MovFileList.Remove( ExtractVideoManager.MovFileInvo );  // Remove the current one, which was the empty ones with waiting oustanding  status
            ExtractVideoManager.MovFileInvo = tempInfo; // re-write with actual data

            //  display on UI thread
            DisplayErrorMessageDelegate dele = new DisplayErrorMessageDelegate( DisplayErrorServerIsBusy );
            Application.Current.Dispatcher.BeginInvoke( dele );
        }

        /// Version 2.0.8.7 (Bug No.410 (Ver2.0.8.1)) Notify the VMD-033 log error.
        private void DisplayErrorNoVideoRecord()
        {
            //  use a message dialog
            String strMessage = Application.Current.FindResource( "ExtractVideoErrorNoVideoRecord" ).ToString();
            MessageDisplayer.ErrorMessageWithOkButton( ViewerUIUtilities.GetCurMainWindow(), strMessage );
        }


        // Display a message when the server is busy.
        private void DisplayErrorServerIsBusy()
        {
            String strMessage = Application.Current.FindResource( "MsgServerIsBusy" ).ToString();
            MessageDisplayer.ErrorMessageWithOkButton( ViewerUIUtilities.GetCurMainWindow(), strMessage );
        }
        //---------------------------------------------------------
        public void ShowProgressDialog()
        {
            // This throws if the constructor was given a null handler.
            SetIsExtractOngoingHandler( true );

            // Issue No.1282_4 (Note.No .1207)
            // One line added after it
            ExtractVideoManager.LastMovId++;

            // Each extraction gets the next id. The RESERVE entry is a placeholder that the close,
            // error or end paths later replace.
            ExtractVideoManager.MovFileInvo = new MovFileInfo( ExtractVideoManager.LastMovId, ViewerAPI.MovFileStatus.Preparing );  // Status is Extracting

            // Keep the linked list at a fixed size by dropping the oldest entry.
            try
            {
                // The list is capped at 10 entries. The oldest one is dropped before adding, which
                // assumes the count never goes past 10.
                if ( ExtractVideoManager.MovFileList.Count == 10 ) // maximum number of entries stored as of now.
                    ExtractVideoManager.MovFileList.RemoveFirst();
            }
            catch (Exception)
            {
                // Do nothing at this moment
            }

            // first add the PNG info in the linked list. This has the assumption that all the logs are in increasing video timestamps ( here video timestamp means the video in segment along with videox.. extension)
            ExtractVideoManager.MovFileListNode = ExtractVideoManager.MovFileList.AddLast( ExtractVideoManager.MovFileInvo );    // adding thumbnail name and video timestamp

            // Version 2.0.8.7 (Bug No.410 (Ver2.0.8.1)) Notify the VMD-033 log error.
            if ( ExtractVideoManager.DisplayMessage == false )
                return;

            // This is modal, so the call blocks until the window closes. When DisplayMessage is
            // false the window is never shown, but the placeholder is still recorded.
            this.ShowDialog();
        }

        // Display a message when an ongoing extraction has ended.
        public void EndExtractVideo( DateTime videoTimeStamp )
        {
            try
            {
                MovFileInfo tempInfo;

                tempInfo = new MovFileInfo( ExtractVideoManager.LastMovId, ViewerAPI.MovFileStatus.NOK );
                ExtractVideoManager.MovFileListNode = ExtractVideoManager.MovFileList.AddAfter( ExtractVideoManager.MovFileListNode, tempInfo );  // adding a new thumbnail info at the end of list. The end of the list has the latest thumbnails available. This is just an optimization.
                ExtractVideoManager.MovFileList.Remove( ExtractVideoManager.MovFileInvo );  // Remove the current one, which was the empty ones with waiting oustanding  status
                ExtractVideoManager.MovFileInvo = tempInfo; // re-write with actual data
            }
            catch (Exception)
            {
                // Do nothing at this moment
            }

            // The UTC timestamp is shown as local hour, minute and second.
            DateTime tstamp = videoTimeStamp.ToLocalTime();
            // Version 2.0.8.7 (Bug No.410 (Ver2.0.8.1)) Notify the VMD-033 log error.
            MessageBox.Show( ViewerUIUtilities.GetCurMainWindow(),
                             String.Format( (string)Application.Current.FindResource( "ExtractVideoErrorEndedOngoingExtraction" ), tstamp.ToString( "HH" ), tstamp.ToString( "mm" ), tstamp.ToString( "ss" ) ),
                             (string)Application.Current.FindResource( "MsgProductName" ),
                             MessageBoxButton.OK,
                             MessageBoxImage.Error );
        }
    }

    /// @} Define end flagment of doxygen module.
}
