/*
 * Shows one camera in the schedule list. Name, tags and status come from data binding, while the
 * thumbnail comes through the ThumbnailMngr singleton. The constructor registers two callbacks
 * with the manager and Unloaded removes them. Each item therefore hears every thumbnail
 * notification and keeps only those whose group and camera ids match the two hidden bound text
 * blocks. When either hidden id changes, the item uses a thumbnail the manager already has or asks
 * for one. The height of the first item to load is kept in a static value shared by all items.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;


namespace Viewer
{
    /// <summary>
    /// This class is used to display schedule camera control.
    /// </summary>
    public sealed partial class CameraItemSched : UserControl
    {
        /// <summary>
        /// Height of the camera item.
        /// </summary>
        private static double m_CamItemHeight = 0;
        
        /// <summary>
        /// This stays 0 until an item loads with a nonzero height, and then keeps the first such
        /// height for every instance.
        /// </summary>
        public static double CameraItemHeight
        {
            get
            {
                return m_CamItemHeight;
            }
        }

      
        public CameraItemSched()
        {
            InitializeComponent();
          
            ThumbnailMngr thumbnailMngr = ThumbnailMngr.GetInstance();
            // The callbacks are registered per instance; OnUnloaded removes the same method groups
            // so the manager no longer calls this item.
            thumbnailMngr.RegisterCallBacks(LoadThumbnail);
            thumbnailMngr.RegisterViewThumbnailCallBacks(this.controlTextBlockSsgId.Text, this.controlTextBlockCamID.Text, ViewThumbnail);
        }
        /// <summary>
        /// Handles loading tool tip.
        /// </summary>
        /// <param name="sender">Instance which fires this event.</param>
        /// <param name="e">Mouse event argument.</param>
        private void OnCameraItemMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A new tooltip is built on each mouse enter so it reflects the current bound name and
            // tags.
            ToolTip toolTip = new ToolTip();
            toolTip.Content = this.controlTextBlockCamName.Text;

            if (!string.IsNullOrEmpty(this.controlTextBlockTags.Text))
            {
                // MsgMinus must exist in the application resources, because FindResource throws
                // when the key is missing.
                String msg = (String)System.Windows.Application.Current.FindResource("MsgMinus") + "\n";
                // Each space becomes a line break so the tags show one per line; for example,
                // "door lobby" becomes "door\nlobby" under the name.
                msg += this.controlTextBlockTags.Text.Replace(' ', '\n');
                toolTip.Content += msg;
            }
            this.ToolTip = toolTip;
        }

        /// <summary>
        /// Handles the Loaded event of the CameraItemSched control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // If the first item loads with an ActualHeight of 0, the value stays 0 and the next
            // item that loads tries again.
            if (m_CamItemHeight == 0)
            {
                m_CamItemHeight = this.ActualHeight;
            }
            // Registered again on each load, as OnUnloaded removes them.
            ThumbnailMngr thumbnailMngr = ThumbnailMngr.GetInstance();
            thumbnailMngr.UnregisterCallBacks(LoadThumbnail);
            thumbnailMngr.RegisterCallBacks(LoadThumbnail);
            thumbnailMngr.RegisterViewThumbnailCallBacks(this.controlTextBlockSsgId.Text, this.controlTextBlockCamID.Text, ViewThumbnail);
        }

        /// <summary>
        /// Handles the Unloaded event of the CameraItemSched control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ThumbnailMngr thumbnailMngr = ThumbnailMngr.GetInstance();
            thumbnailMngr.UnregisterCallBacks(LoadThumbnail);
            thumbnailMngr.UnregisterViewThumbnailCallBacks(this.controlTextBlockCamID.Text, this.controlTextBlockSsgId.Text, ViewThumbnail);
        }
      
        /// <summary>
        /// Gets the thumbnail of the camera and loads it.
        /// </summary>
        /// <param name="groupId">Id of the Camera's group.</param>
        /// <param name="camId">Id of the Camera.</param>
        private void LoadThumbnail(string groupId, string camId)
        {
            // Every registered item receives every notification, so this check lets only the
            // matching item reload.
            if (IsSameCamera(groupId, camId))
            {
                LoadThumbnailCore(groupId, camId);
            }
        }

        /// <summary>
        /// Loads the thumbnail core.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <param name="camId">The cam id.</param>
        private void LoadThumbnailCore(string groupId, string camId)
        {
            ImageSource bitmapImage = null;

            // The manager fills bitmapImage by reference; if it is left null, the current image is
            // kept rather than cleared.
            ThumbnailMngr.GetInstance().GetStoredThumbnailImage(groupId, camId, ref bitmapImage);
            if (bitmapImage == null) ThumbnailMngr.GetInstance().GetThumbnail(groupId, camId, null, false);

            if (bitmapImage != null)
            {
                this.controlImageThumbnail.Source = bitmapImage;
            }
        }

        /// <summary>
        /// Views the thumbnail of the camera.
        /// </summary>
        /// <param name="groupId">Id of the Camera's group.</param>
        /// <param name="camId">Id of the Camera.</param>
        /// <param name="source">Thumbnail image source.</param>
        private void ViewThumbnail(string groupId, string camId, ImageSource source)
        {
            // A null source is ignored so it never blanks a thumbnail already shown.
            if (IsSameCamera(groupId, camId) && source != null)
            {
                this.controlImageThumbnail.Source = source;
            }
        }

        /// <summary>
        /// Determines whether the specified group id and camera is same as control camera or not.
        /// </summary>
        /// <param name="groupId">Id of the Camera's group.</param>
        /// <param name="camId">Id of the Camera.</param>
        /// <returns>
        /// <c>True</c> if the specified group id  and camera is same as control camera; otherwise, <c>false</c>.
        /// </returns>
        private bool IsSameCamera(string groupId, string camId)
        {
            bool isSameCamera = false;

            // A null or empty id never matches, so an item whose ids are not bound yet ignores all
            // notifications; String.Equals compares ordinally and case-sensitively.
            if (!String.IsNullOrEmpty(groupId) && !String.IsNullOrEmpty(camId) && 
                (String.Equals(groupId, this.controlTextBlockSsgId.Text)) && (String.Equals(camId, this.controlTextBlockCamID.Text)))
            {
                isSameCamera = true;
            }

            return isSameCamera;
        }

        /// <summary>
        /// CamId and SsgId Target Updated.
        /// </summary>
        /// <param name="sender">Instance on which this event is fired.</param>
        /// <param name="e">Event Arguments.</param>         
        private void OnControlTextBlockCamIDSsgIdUpdated(object sender, DataTransferEventArgs e)
        {
            // Both id bindings raise this handler one at a time, so the first call can pair a new
            // id with the other block's old or empty value.
            string groupId = this.controlTextBlockSsgId.Text;
            string camId = this.controlTextBlockCamID.Text;
            ImageSource result = null;

            // A thumbnail the manager already holds is used directly; otherwise LoadThumbnailCore
            // asks the manager for one.
            if (ThumbnailMngr.GetInstance().IsThumbnailLoaded(groupId, camId, ref result) && result != null)
            {
                this.controlImageThumbnail.Source = result;
            }
            else
            {
                LoadThumbnailCore(groupId, camId);                
            }
        }
    }
}
