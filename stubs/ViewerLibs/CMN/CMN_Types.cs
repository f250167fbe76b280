// Replaces the missing common client library (namespace ViewerComm.CMN): the grid, layout and video-window
// value types and enums the Viewer's layout code shares with the other client libraries (the video format and
// resolution enums are VVM's).
using System;

namespace ViewerComm.CMN
{
    public enum GridType
    {
        GridType_None, GridType_Alignment, GRID_SMALL, GRID_MEDIUM, GRID_LARGE,
        GRID_16X9_SMALL, GRID_16X9_MEDIUM, GRID_16X9_LARGE, Custom,
        NONE_PAGED, SMALL_PAGED, MEDIUM_PAGED, LARGE_PAGED,
        Free, Grid1Fixed, Grid1Flex, Grid2, Grid3, Grid4, PIP1, PIP2, PIPFlex,
        GRID_1x1, SIZE_1x1, SIMPLE_4, SIXTEEN, SQUARE, VR_GT_3x3, DYNAMIC
    }

    public enum AspectRatioType { AspectRatio_UnKnown, FourThree, AR16V9 }

    public enum LayoutStatus
    {
        Default, None, MODIFIED, ChangedNormal, ChangedHole, DELETED, STALE, INSEQUENCE,
        CreateCallout, NormalLayout, NotEdited
    }

    /// <summary>Type of an open layout tab (ActiveLayout.Type): 0 layout, 1 dynamic layout, 2 sequence; 6 a data player.</summary>
    public enum ActiveLayoutType
    {
        VR_LAYOUT_TYPE_DYNAMIC = 1, Sequence = 2, DynamicLayoutNotSaved = 3,
        Transparent = 4, TransparentWithAudio = 5, VR_LAYOUT_TYPE_DATA = 6
    }

    public enum LayoutItemType { Layout = 0, Dynamic = 1, Sequence = 2 }

    public enum LytRootItemType { LAYOUT = 0, DYNAMIC = 1, SEQUENCE = 2 }

    /// <summary>The Type of a moved layout (RenameFolder, MoveFolder): the values the layout tree reads as ActiveLayoutType
    /// Transparent and TransparentWithAudio.</summary>
    public enum ReceivedViewerLayoutListItemType { LAYOUT = 4, LAYOUT_SEQ = 5 }

    public enum DynamicLytCondType { ALL, SINGLE }

    public enum PlaybackType { ShowLive, Playhead, StartAtTime, StartAtOffset }

    public enum VWMode { VWMODE_NONE, Normal, Live, Playback }

    public enum StatusBarItem
    {
        DisplayedEvents, Files,
        FrameCounter, Timestamps, VIDEO_WINDOW_COUNT, VWSelCount, CURRENT_VIDEO_WINDOW,
        LAYOUT_COUNT, LAYOUT_SETTING, GENERATIVE_CONNECTION_STATE, TOTALACTIVECAMERAS, TOTALOFPLAYBACKVIDEOWINDOW
    }

    [Serializable]
    public struct Position
    {
        public Position(double x, double y) { X = x; Y = y; }
        public double X;
        public double Y;
    }

    [Serializable]
    public struct VwrSize
    {
        public double Width;
        public double Height;
    }

    /// <summary>One rule of a dynamic layout: property, operator, criteria and extra info (a value: the Viewer fills one and adds it per row).</summary>
    public struct DynamicLytRule
    {
        public string Prop { get; set; }
        public string Oper { get; set; }
        public string Criteria { get; set; }
        public string Info { get; set; }
    }

    /// <summary>A camera of a group with the number of its selected video windows.</summary>
    public class GroupCamCount
    {
        public GroupCamCount(string groupId, string cameraId)
        {
            GroupId = groupId;
            CameraId = cameraId;
        }

        public string GroupId { get; private set; }
        public string CameraId { get; private set; }
        public int Count { get; set; }
    }

    /// <summary>Finds the entry of the same group and camera in a list of GroupCamCount.</summary>
    public class VWListComparer
    {
        private readonly GroupCamCount m_item;

        public VWListComparer(GroupCamCount item) { m_item = item; }

        public Predicate<GroupCamCount> Match
        {
            get
            {
                return delegate(GroupCamCount other)
                {
                    return other != null && string.Equals(other.GroupId, m_item.GroupId) && string.Equals(other.CameraId, m_item.CameraId);
                };
            }
        }
    }

    /// <summary>The timeline state kept per open layout tab.</summary>
    public struct LayoutTimelineInfo
    {
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public int SliderZoomValue { get; set; }
        public bool IgnoreResponse { get; set; }
        public double SegmentPosition { get; set; }
        public DateTime SegmentStartDateTime { get; set; }
        public DateTime SegmentEndDateTime { get; set; }
        public double SegmentWidth { get; set; }
        /// <summary>The selected event item of the timeline (the Viewer's EventItem).</summary>
        public object SelectedEvent { get; set; }
    }

    /// <summary>An open layout tab. LogicalPath and Layout (LYT types) come with the LYT library.</summary>
    public class ActiveLayout
    {
        public string Name { get; set; }
        public string SavedName { get; set; }
        public int Type { get; set; }
        public int OpqDataId { get; set; }
        public bool IsModified { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsStale { get; set; }
        public bool IsEventLastSelected { get; set; }
        public LayoutTimelineInfo TimelineInfo { get; set; }
        public LYT.LYT_LogicalPath LogicalPath { get; set; }
        public LYT.LYT_Layout Layout { get; set; }
    }
}
