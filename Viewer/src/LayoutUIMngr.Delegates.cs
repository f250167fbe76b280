/*
 * Declares the nested callback delegate types and the PTZControlMode enum for the partial
 * LayoutUIMngr class.
 */
namespace Viewer
{
    using ViewerComm.CMN;
    using VVM;
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using CMN = ViewerComm.CMN;

    public sealed partial class LayoutUIMngr : DependencyObject, IDisposable
    {
        // Nested Types
        private delegate void MultiPlaybackDelegate(Collection<PlayStreamResult> results);

        /// <summary>
        /// None is the first member, so it is the enum's default value.
        /// </summary>
        public enum PTZControlMode
        {
            None,
            DragtoMove,
            AreaZoom
        }

        private delegate void RefreshDynLytDelegate();

        public delegate void RefreshStatusBarHandler(CMN.StatusBarItem StatusBarItem);

        public delegate void RequestCameraEventsCB(string groupId, string cameraId);

        public delegate void SetMainTitleDelegate(string currLyt);

        private delegate void SetTabControlIndexDelegate();

        public delegate void SetZoomBtnEnableStateDelegate(bool zoomInState, bool zoomOutState);

        public delegate void UpdateLayoutsHistoryButtonsHandler();

        /// <summary>
        /// timelineInfo is passed by ref, so a handler can change or replace the caller's
        /// LayoutTimelineInfo value.
        /// </summary>
        public delegate void UpdateTimelineDisplayCB(ref LayoutTimelineInfo timelineInfo, bool shouldUpdateTimelineZoom);

        public delegate void VWDateTimeCallback(DateTime dateTime);

        /// <summary>
        /// NotifyVWSelectedState passes the current selected-window count through this callback.
        /// </summary>
        public delegate void VWSelectedCountCallback(int count);

        /// <summary>
        /// NotifyVWSelectedState raises this last, after the view's selected-window list has been
        /// updated.
        /// </summary>
        public delegate void VWSelectedStateCallback();
    }
}
