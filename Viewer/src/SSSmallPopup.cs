// The small note the schedule dialog shows at its frame-rate box when streaming recording is switched
// on with a high frame rate (AddScheduleItem.OnStreamingForRecordingClick): one shared popup.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Viewer
{
    public sealed class SSSmallPopup
    {
        private static SSSmallPopup m_self;
        private readonly Popup m_popup = new Popup();
        private readonly TextBlock m_text = new TextBlock();
        private Window m_owner;

        private SSSmallPopup()
        {
            m_text.Margin = new Thickness(6, 3, 6, 3);
            m_text.TextWrapping = TextWrapping.Wrap;
            m_text.MaxWidth = 260;
            m_popup.Child = new Border
            {
                Child = m_text,
                Background = SystemColors.InfoBrush,
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1)
            };
            m_popup.AllowsTransparency = true;
        }

        public static SSSmallPopup GetInstance()
        {
            return m_self ?? (m_self = new SSSmallPopup());
        }

        /// <summary>
        /// Shows the note on the frame rate streaming recording keeps next to target (only while streaming is on).
        /// Unless staysOpen, a click elsewhere closes it; it always closes with its owner.
        /// </summary>
        public void ShowStreamingRecordingTooltip(EditableComboBox target, PlacementMode placement, AddScheduleItem owner,
            bool isStreaming, bool staysOpen)
        {
            if (m_owner != owner)
            {
                if (m_owner != null)
                {
                    m_owner.Closed -= OnOwnerClosed;
                }
                m_owner = owner;
                m_owner.Closed += OnOwnerClosed;
            }

            m_popup.IsOpen = false;
            if (!isStreaming)
            {
                return;
            }

            m_text.Text = (string)Application.Current.FindResource("stringStreamingRecordingFrameRate");
            m_popup.PlacementTarget = target;
            m_popup.Placement = placement;
            m_popup.StaysOpen = staysOpen;
            m_popup.IsOpen = true;
        }

        private void OnOwnerClosed(object sender, EventArgs e)
        {
            m_popup.IsOpen = false;
            m_owner.Closed -= OnOwnerClosed;
            m_owner = null;
        }
    }
}
