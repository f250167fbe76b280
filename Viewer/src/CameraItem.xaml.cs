/*
 * Shows one camera entry and keeps its thumbnail image on the camera's data object, which is
 * looked up through the shared configuration manager by group ID and camera ID read from the
 * item's text blocks. When those IDs are bound, the item takes a stored image from the thumbnail
 * manager if one exists; otherwise it calls GetThumbnail. Callbacks to the thumbnail manager are
 * added on load and removed on unload. LoadThumbnail handles table updates and acts only for the
 * camera this item shows. ViewThumbnail stores a received image.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using VCM;

namespace Viewer
{
    /// <summary>
    /// カメラアイテム
    /// </summary>
    public sealed partial class CameraItem : UserControl
    {
        /// <summary>
        /// サムネイル管理クラスオブジェクト
        /// </summary>
        private ThumbnailMngr m_thumbnailMngr = null;

        /// <summary>
        /// カメラ設定管理
        /// </summary>
        private VCM_ConfigMngr m_configMngr = null;

        /// <summary>
        /// 日本語フォントファミリー。
        /// </summary>
        private FontFamily m_jpFontFamily = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CameraItem()
        {
            InitializeComponent();
            m_thumbnailMngr = ThumbnailMngr.GetInstance();
            // Registered here and again in OnLoaded, so OnLoaded removes it first to keep a single
            // registration.
            m_thumbnailMngr.RegisterCallBacks(new ThumbnailMngr.UpdateReceived(LoadThumbnail));
            m_configMngr = VCM_ConfigMngr.GetInstance();
            m_jpFontFamily = new FontFamily("meiryo, Yu Gothic UI");
        }

        /// <summary>
        /// マウスオーバー時にツールチップとしてカメラ名、モデル名、タグを表示する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCameraItemMouseEnter(object sender, MouseEventArgs e)
        {
            // A new tooltip is built on every mouse entry, so it always reflects the current name,
            // model and tags.
            ToolTip thumbnailToolTip = new ToolTip();
            thumbnailToolTip.Content = controlTextBlockCamName.Text;
            thumbnailToolTip.Content = thumbnailToolTip.Content + "\n" + TextBlockCamModelInCameraItem.Text;
            thumbnailToolTip.FontFamily = m_jpFontFamily;
            if (!String.IsNullOrEmpty(controlTextBlockTags.Text))
            {
                System.Text.StringBuilder tagname = new StringBuilder();
                // Tags are space separated; consecutive spaces give empty entries, which the check
                // below drops, e.g. "a  b" becomes "\n    a\n    b".
                string[] tags = controlTextBlockTags.Text.Split(' ');
                foreach (string tag in tags)
                {
                    if (!String.IsNullOrEmpty(tag))
                    {
                        tagname.Append("\n    " + tag);
                    }
                }
                // Each tag ends up on its own indented line under the camera name and model lines.
                thumbnailToolTip.Content = thumbnailToolTip.Content + tagname.ToString();
            }
            this.ToolTip = thumbnailToolTip;
        }

        /// <summary>
        /// Loadedイベント（Controlを追加して表示した時、および画面を切り替えて表示した時に発生する）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The image callback is registered under the IDs the text blocks hold at load time.
            m_thumbnailMngr.RegisterViewThumbnailCallBacks(controlTextBlockSsgId.Text, controlTextBlockCamID.Text, new ThumbnailMngr.ViewThumbnailDelegate(ViewThumbnail));
            // Removing before adding keeps at most one copy of this delegate if the item is loaded
            // more than once, since delegates to the same method on the same object compare equal.
            m_thumbnailMngr.UnregisterCallBacks(new ThumbnailMngr.UpdateReceived(LoadThumbnail));
            m_thumbnailMngr.RegisterCallBacks(new ThumbnailMngr.UpdateReceived(LoadThumbnail));
        }

        /// <summary>
        /// Unloadedイベント（Controlを削除した時、および画面を切り替えて非表示にした時に発生する）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // サムネイル取得delegateを削除
            m_thumbnailMngr.UnregisterCallBacks(new ThumbnailMngr.UpdateReceived(LoadThumbnail));

            // サムネイル表示delegateを削除
            m_thumbnailMngr.UnregisterViewThumbnailCallBacks(controlTextBlockCamID.Text, controlTextBlockSsgId.Text, new ThumbnailMngr.ViewThumbnailDelegate(ViewThumbnail));
        }

        /// <summary>
        /// サムネイル情報テーブル更新コールバック
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="camId"></param>
        private void LoadThumbnail(string groupId, string camId)
        {
            VCM_CameraData camData;
            // The camera data is looked up first, and the callback proceeds only if it exists and
            // the IDs name this item's camera.
            camData = m_configMngr.GetCameraData(groupId, camId);

            if (camData != null && IsSameCamera(groupId, camId))
            {
                RequestThumbnailInformation(camData);
            }
        }

        /// <summary>
        /// サムネイル受信コールバック
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="camId"></param>
        /// <param name="source"></param>
        private void ViewThumbnail(string groupId, string camId, ImageSource source)
        {
            VCM_CameraData camData;

            camData = m_configMngr.GetCameraData(groupId, camId);
            // The image is stored on whatever camera these IDs resolve to; a missing entry is
            // ignored.
            if (camData != null)
            {
                camData.CameraThumbnail = source;
            }
        }

        /// <summary>
        /// カメラが同じかどうかを確認する
        /// </summary>
        /// <param name="camId"></param>
        /// <returns></returns>
        private bool IsSameCamera(string groupId, string camId)
        {
            bool result = false;
            // Null or empty IDs never match, even when this item's own text blocks are also empty.
            if (!string.IsNullOrEmpty(groupId) && !string.IsNullOrEmpty(camId))
            {
                // Both IDs must match exactly, using ordinal comparison.
                if (string.Equals(groupId, controlTextBlockSsgId.Text) &&
                    string.Equals(camId, controlTextBlockCamID.Text))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// カメラID、シーングループIDオブジェクトの更新時に呼ばれるコールバック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnControlTextBlockCamIDSsgIdUpdated(object sender, DataTransferEventArgs e)
        {
            TextBlock cameraIdTextBlock = sender as TextBlock;
            VCM_CameraData camData = cameraIdTextBlock.DataContext as VCM_CameraData;
            string dataContextName = string.Empty;
            int index = 0;

            // Nothing happens until the data context is camera data and both ID text blocks are
            // filled, so a partial binding is skipped.
            if (camData != null && !String.IsNullOrEmpty(controlTextBlockSsgId.Text) && !String.IsNullOrEmpty(controlTextBlockCamID.Text))
            {
                //カメラ番号の更新
                //Uidの最後の「_」より前の部分にカメラIDとシーングループIDを付加する
                string uid = controlUserControlCameraItem.GetValue(UIElement.UidProperty).ToString();
                // Only the part before the last underscore is kept, e.g. Uid "list_3" with camera
                // "C1" and group "G1" gives "list_C1:G1"; a Uid without an underscore is kept
                // whole.
                if (uid.Contains("_"))
                {
                    index = uid.LastIndexOf("_");
                    dataContextName = uid.Substring(0, index);
                }
                else
                {
                    dataContextName = uid;
                }
                // The Uid itself is never rewritten, so each update rebuilds the ID from the same
                // base and does not pile up suffixes.
                string newUid = dataContextName + "_" + controlTextBlockCamID.Text + ":" + controlTextBlockSsgId.Text;
                //各インスタンスに一意なID付
                AutomationProperties.SetAutomationId(this, newUid);

                ImageSource selectedCameraImageSource = null;
                // The stored image is checked before any request, so a cached thumbnail is shown
                // immediately.
                ThumbnailMngr.GetInstance().GetStoredThumbnailImage(camData.GroupId, camData.CamId, ref selectedCameraImageSource);
                if (selectedCameraImageSource != null)
                {
                    camData.CameraThumbnail = selectedCameraImageSource;
                    return;
                }
                else
                {
                    // With no stored image, the request path below checks the store again and then
                    // asks the manager to fetch one.
                    RequestThumbnailInformation(camData);
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// サムネイルの情報を取得する
        /// </summary>
        /// <param name="camData"></param>
        private void RequestThumbnailInformation(VCM_CameraData camData)
        {
            string groupId = camData.GroupId;
            string camId = camData.CamId;
            ImageSource cameraImageSource = null;

            // Without both IDs no lookup or request is made and the thumbnail stays as it is.
            if (!String.IsNullOrEmpty(groupId) && !String.IsNullOrEmpty(camId))
            {
                m_thumbnailMngr.GetStoredThumbnailImage(groupId, camId, ref cameraImageSource);
                if (cameraImageSource != null)
                {
                    camData.CameraThumbnail = cameraImageSource;
                    return;
                }
                // No image is assigned here; the data changes only when ViewThumbnail is later
                // called with an image.
                m_thumbnailMngr.GetThumbnail(groupId, camId, null, false);
            }
        }
    }
}
