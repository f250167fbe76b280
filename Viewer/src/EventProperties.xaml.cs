/*
 * Shows one event's camera name, description, priority and start time, and offers to view or
 * extract its video. The constructor disables both buttons when the event has no video or the user
 * lacks playback permission for its camera. When playback is allowed but extract permission is
 * missing, only extraction is disabled. Extraction opens a modal dialog owned by this window, and
 * viewing hands the event to the current main window's layout manager.
 */
using System.Windows;
using System.Windows.Controls;

namespace Viewer
{
	/// <summary>
	/// Interaction logic for EventProperties.xaml
	/// </summary>

	public sealed partial class EventProperties : Window
	{
		private EventItem m_item;

		public EventProperties(EventItem item)
		{
			// This must run before any control field is touched, since those fields are null until
			// the XAML loads.
			this.InitializeComponent();

			// Insert code required on object creation below this point.
			this.m_item = item;

			// check if can extract
			if (!this.m_item.HasAvailableVideo() ||
                (! VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(this.m_item.SsgId, this.m_item.CamId, VCM.VCM_PermissionType.PlaybackVideo)))
			{
				this.controlButtonViewEvent.IsEnabled = false;
				this.controlButtonExtractVideo.IsEnabled = false;
			}
            else if (!VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(this.m_item.SsgId, this.m_item.CamId, VCM.VCM_PermissionType.ExtractVideo))
            {
                this.controlButtonExtractVideo.IsEnabled = false;
            }

            this.controlTextBlockCameraValue.Text = VCM.VCM_ConfigMngr.GetInstance().GetCameraName( item.SsgId, item.CamId );
			this.controlTextBlockEventValue.Text = this.m_item.EventDescription;
			this.controlTextBlockPriorityValue.Text = this.m_item.Priority.ToString();
			// ToLongTimeString gives only the time of day, so the event's date is not shown.
			this.controlTextBlockStartValue.Text = this.m_item.TimeStamp.ToLongTimeString();
		}

        private void OnExtractVideoClick(object sender, RoutedEventArgs e)
        {
            ExtractVideo formDialog = null;
            if (this.m_item != null)
            {
                formDialog = new ExtractVideo(this.m_item);
            }

            // formDialog is null only when m_item is null, and in that case the app-wide extract
            // flag and button state are reset.
            if (null != formDialog)
            {
                formDialog.Icon = Application.Current.MainWindow.Icon;
                // With this window as owner, the dialog stays above it, and ShowDialog blocks
                // until the dialog closes.
                formDialog.Owner = this;
                formDialog.SsgId = this.m_item.SsgId;
                formDialog.CamId = this.m_item.CamId;
                formDialog.ShowDialog();
            }
            else
            {
                ViewerUIUtilities.CanExtractVideo = true;
                ViewerUIUtilities.UpdateExtractButtonState();
            }
        }

		private void OnViewEventClick(object sender, RoutedEventArgs e)
		{
			ViewerUIUtilities.GetCurMainWindow().LytUIMngr.PlaySingleEvent(this.m_item);

		}
	}
}
