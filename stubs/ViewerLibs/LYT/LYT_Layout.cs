// Replaces the missing layout library (namespace LYT), layout part: static and dynamic layouts, layout sequences,
// video-window records, grid and background, and their XML form (LYT_Xml) in the layout files VIO keeps.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ViewerComm.CMN;

namespace LYT
{
    /// <summary>Item types of the layout folder tree (Viewer.LayoutDirectoryTreeItemType): 0 and 1 layouts, (2 sequence), 3 folder.</summary>
    public enum LAYOUT_TYPE { CONCURRENT = 0, CONCURRENT_WITH_AUDIO = 1, FOLDER = 3 }

    /// <summary>Item types of a dynamic layout tab, as the layout UI manager reports them (GetCurItemType).</summary>
    public static class LYT_ItemType
    {
        public const int LayoutItemType_DynLa = (int)ActiveLayoutType.VR_LAYOUT_TYPE_DYNAMIC;
        public const int LayoutItemType_DynSVLa = (int)ActiveLayoutType.DynamicLayoutNotSaved;
    }

    public class LYT_Grid
    {
        public GridType Type { get; set; } = GridType.GridType_None;
        public AspectRatioType AspectRatio { get; set; } = AspectRatioType.FourThree;
        public System.Drawing.Size Size { get; set; }

        /// <summary>Sets the cell size of a grid type (4:3 small 160x120, medium 320x240, large 640x480; 16:9 the same widths).</summary>
        public void SetGridSize(GridType type)
        {
            switch (type)
            {
                case GridType.GridType_None: Size = System.Drawing.Size.Empty; break;
                case GridType.GridType_Alignment: Size = new System.Drawing.Size(20, 15); break;
                case GridType.GRID_SMALL: case GridType.SMALL_PAGED: Size = new System.Drawing.Size(160, 120); break;
                case GridType.GRID_MEDIUM: case GridType.MEDIUM_PAGED: Size = new System.Drawing.Size(320, 240); break;
                case GridType.GRID_LARGE: case GridType.LARGE_PAGED: Size = new System.Drawing.Size(640, 480); break;
                case GridType.GRID_16X9_SMALL: Size = new System.Drawing.Size(160, 90); break;
                case GridType.GRID_16X9_MEDIUM: Size = new System.Drawing.Size(320, 180); break;
                case GridType.GRID_16X9_LARGE: Size = new System.Drawing.Size(640, 360); break;
                case GridType.SIXTEEN: Size = new System.Drawing.Size(16, 12); break;
            }
        }

        public LYT_Grid Clone() { return (LYT_Grid)MemberwiseClone(); }
    }

    /// <summary>A layout's background image: the file it came from, and once saved, its copy in the layout folder.</summary>
    public class LYT_Background
    {
        public string Name { get; set; } = string.Empty;
        public string PhysicalPath { get; set; } = string.Empty;
        public string PhysicalName { get; set; } = string.Empty;
        public bool IsSaved { get; set; }
        public LYT_Background Clone() { return (LYT_Background)MemberwiseClone(); }
    }

    /// <summary>One video window of a layout: camera, place, size, stream settings and callout state (serializable: Cut and Copy put windows on the clipboard).</summary>
    [Serializable]
    public class LYT_VideoWindow
    {
        public LYT_VideoWindow() { }
        public LYT_VideoWindow(int id, string cameraId, Position position) { Id = id; CameraID = cameraId; Position = position; }

        public int Id { get; set; }
        public string SsgID { get; set; } = string.Empty;
        public string SsgName { get; set; } = string.Empty;
        public string CameraID { get; set; } = string.Empty;
        public string HostName { get; set; } = string.Empty;
        public int Port { get; set; }
        public string MainWindowId { get; set; } = string.Empty;
        public Position Position { get; set; } = new Position();
        public VwrSize VideoSize { get; set; } = new VwrSize();
        public VVM.VWResolutionType Resolution { get; set; } = VVM.VWResolutionType.USE_DEFAULT;
        public VVM.VideoFormatType VideoFormat { get; set; } = VVM.VideoFormatType.USE_DEFAULT;
        public VWMode Mode { get; set; } = VWMode.Live;
        public DateTime TimeCode { get; set; }
        public DateTime StartTime { get; set; }
        public bool IsCalloutMode { get; set; }
        public bool IsLarge { get; set; }
        public double LargeVWWidth { get; set; }
        public double LargeVWHeight { get; set; }
        public double SmallVWWidth { get; set; }
        public double SmallVWHeight { get; set; }
        public double PointerPosX { get; set; }
        public double PointerPosY { get; set; }

        public LYT_VideoWindow Clone()
        {
            LYT_VideoWindow vw = (LYT_VideoWindow)MemberwiseClone();
            vw.Position = new Position(Position.X, Position.Y);
            vw.VideoSize = new VwrSize { Width = VideoSize.Width, Height = VideoSize.Height };
            return vw;
        }
    }

    /// <summary>A layout: named video windows on a grid, with per-camera format and resolution choices.</summary>
    public class LYT_Layout
    {
        public enum LayoutType { LAYOUT_TYPE_STATIC = 0, LYT_LAYOUTSEQ = 2 }

        public string Name { get; set; } = string.Empty;
        public LYT_LogicalPath LogicalPath { get; set; } = new LYT_LogicalPath();
        public LYT_Grid Grid { get; private set; } = new LYT_Grid();
        public LYT_Background Background { get; private set; } = new LYT_Background();
        public Collection<LYT_VideoWindow> VideoWindowList { get; private set; } = new Collection<LYT_VideoWindow>();
        /// <summary>Version of the stored file this copy was read from or last written as (0: never stored).</summary>
        public int FileVersion { get; set; }
        public Dictionary<string, VVM.VideoFormatType> VideoFormatList { get; private set; } = new Dictionary<string, VVM.VideoFormatType>();
        internal Dictionary<string, VVM.VWResolutionType> ResolutionList { get; private set; } = new Dictionary<string, VVM.VWResolutionType>();

        public void AddVW(LYT_VideoWindow vw) { if (vw != null) VideoWindowList.Add(vw); }

        /// <summary>The index of the window record with this id, or -1.</summary>
        public int FindVW(int id)
        {
            for (int i = 0; i < VideoWindowList.Count; i++) if (VideoWindowList[i].Id == id) return i;
            return -1;
        }

        /// <summary>An id no window of the layout has (one above the highest).</summary>
        public int GetUniqueId() { return VideoWindowList.Count == 0 ? 1 : VideoWindowList.Max(v => v.Id) + 1; }

        /// <summary>Format and resolution per camera, keyed by group id + camera id.</summary>
        public void AddToFormatList(string key, VVM.VideoFormatType format) { if (key != null) VideoFormatList[key] = format; }
        public void AddToResolutionList(string key, VVM.VWResolutionType resolution) { if (key != null) ResolutionList[key] = resolution; }

        public VVM.VideoFormatType GetVideoFormat(string key)
        {
            VVM.VideoFormatType f;
            return key != null && VideoFormatList.TryGetValue(key, out f) ? f : VVM.VideoFormatType.USE_DEFAULT;
        }

        public VVM.VWResolutionType GetResolution(string key)
        {
            VVM.VWResolutionType r;
            return key != null && ResolutionList.TryGetValue(key, out r) ? r : VVM.VWResolutionType.USE_DEFAULT;
        }

        /// <summary>The video manager's format for a window's stored format (the same enum).</summary>
        public VVM.VideoFormatType ConvertToVVMFormat(VVM.VideoFormatType format) { return format; }

        public LYT_Layout Clone() { return CloneCore(); }

        protected virtual LYT_Layout CloneCore()
        {
            LYT_Layout l = (LYT_Layout)MemberwiseClone();
            l.LogicalPath = LogicalPath == null ? null : LogicalPath.Clone();
            l.Grid = Grid.Clone();
            l.Background = Background.Clone();
            l.VideoWindowList = new Collection<LYT_VideoWindow>(VideoWindowList.Select(v => v.Clone()).ToList());
            l.VideoFormatList = new Dictionary<string, VVM.VideoFormatType>(VideoFormatList);
            l.ResolutionList = new Dictionary<string, VVM.VWResolutionType>(ResolutionList);
            return l;
        }
    }

    public class LYT_StaticLayout : LYT_Layout
    {
        internal Dictionary<string, bool> ListeningList { get; private set; } = new Dictionary<string, bool>();

        public PlaybackType PlaybackOption { get; set; } = PlaybackType.ShowLive;
        public DateTime StartTimeForVideoWindows { get; set; }

        /// <summary>Starts the resolution list afresh with the default resolution for each camera key.</summary>
        public void InitializeResolutionList(Collection<string> cameraKeys)
        {
            ResolutionList.Clear();
            if (cameraKeys != null) foreach (string k in cameraKeys) ResolutionList[k] = VVM.VWResolutionType.USE_DEFAULT;
        }

        /// <summary>Whether the camera (group id + camera id) has a listening entry; its flag comes back in value.</summary>
        public bool IsCameraInListeningList(string key, ref bool value)
        {
            bool v;
            if (key == null || !ListeningList.TryGetValue(key, out v)) return false;
            value = v;
            return true;
        }

        public void UpdateListeningCamera(string key, bool isListening) { if (key != null) ListeningList[key] = isListening; }

        public new LYT_StaticLayout Clone() { return (LYT_StaticLayout)CloneCore(); }

        protected override LYT_Layout CloneCore()
        {
            LYT_StaticLayout l = (LYT_StaticLayout)base.CloneCore();
            l.ListeningList = new Dictionary<string, bool>(ListeningList);
            return l;
        }
    }

    /// <summary>A layout whose windows are chosen by rules (all or any must match) and shown for a duration.</summary>
    public class LYT_DynamicLayout : LYT_Layout
    {
        public Collection<DynamicLytRule> RuleList { get; private set; } = new Collection<DynamicLytRule>();
        public DynamicLytCondType MatchFlag { get; set; } = DynamicLytCondType.ALL;
        public int Duration { get; set; }
        public bool TimeoutFlag { get; set; }

        public new LYT_DynamicLayout Clone() { return (LYT_DynamicLayout)CloneCore(); }

        protected override LYT_Layout CloneCore()
        {
            LYT_DynamicLayout l = (LYT_DynamicLayout)base.CloneCore();
            l.RuleList = new Collection<DynamicLytRule>(RuleList.Select(r => new DynamicLytRule { Prop = r.Prop, Oper = r.Oper, Criteria = r.Criteria, Info = r.Info }).ToList());
            return l;
        }
    }

    /// <summary>One step of a sequence: a layout (name, path, directory id) shown for Duration seconds.</summary>
    public class LYT_LayoutSeqElement
    {
        public LYT_LayoutSeqElement(string name, LYT_LogicalPath path, int duration, int opqDataId)
        {
            LayoutName = name; LogicalPath = path ?? new LYT_LogicalPath(); Duration = duration; OpqDataId = opqDataId;
        }

        public string LayoutName { get; internal set; }
        public LYT_LogicalPath LogicalPath { get; internal set; }
        public int Duration { get; set; }
        public int OpqDataId { get; internal set; }
        /// <summary>The element's 0-based place in its sequence.</summary>
        public int Order { get; internal set; }

        internal LYT_LayoutSeqElement Clone() { return new LYT_LayoutSeqElement(LayoutName, LogicalPath.Clone(), Duration, OpqDataId) { Order = Order }; }
    }

    /// <summary>
    /// Layouts played one after another. GetFirst/GetNext walk the elements with CurrentElement; GetNext returns null
    /// after the last one and the first one on the call after that.
    /// </summary>
    public class LYT_LayoutSequence
    {
        public string Name { get; set; } = string.Empty;
        public LYT_LogicalPath LogicalPath { get; set; } = new LYT_LogicalPath();
        public List<LYT_LayoutSeqElement> LayoutSeqElemList { get; private set; } = new List<LYT_LayoutSeqElement>();
        public int CurrentElement { get; set; } = -1;
        /// <summary>The directory id of the stored sequence (-1 until stored).</summary>
        public int FileID { get; internal set; } = -1;

        public LYT_LayoutSeqElement GetElement(int index) { return index >= 0 && index < LayoutSeqElemList.Count ? LayoutSeqElemList[index] : null; }

        public LYT_LayoutSeqElement GetFirst() { CurrentElement = LayoutSeqElemList.Count > 0 ? 0 : -1; return GetElement(CurrentElement); }
        public LYT_LayoutSeqElement GetLast() { CurrentElement = LayoutSeqElemList.Count - 1; return GetElement(CurrentElement); }

        public LYT_LayoutSeqElement GetNext()
        {
            if (CurrentElement + 1 >= LayoutSeqElemList.Count) { CurrentElement = -1; return null; }
            return GetElement(++CurrentElement);
        }

        public void AddLayoutToSeq(string name, int duration, int index, LYT_LogicalPath path, int opqDataId)
        {
            index = Math.Max(0, Math.Min(index, LayoutSeqElemList.Count));
            LayoutSeqElemList.Insert(index, new LYT_LayoutSeqElement(name, path == null ? null : path.Clone(), duration, opqDataId));
            if (index <= CurrentElement) CurrentElement++;
            Renumber();
        }

        /// <summary>Inserts a layout, taking its id from the layout directory.</summary>
        public void InsertLayoutToSeq(string name, int duration, int index, LYT_LogicalPath path)
        {
            string root; int id = -1;
            if (VIO.VIO_ViewerIOUtilities.DirMngr != null) VIO.VIO_ViewerIOUtilities.DirMngr.GetSSGOpaqueDataID(name, path, out root, out id);
            AddLayoutToSeq(name, duration, index, path, id);
        }

        /// <summary>Removes an element; the current element stays on the same layout, or the one before a removed current one.</summary>
        public void DeleteLayoutFromSeq(int index)
        {
            if (index < 0 || index >= LayoutSeqElemList.Count) return;
            LayoutSeqElemList.RemoveAt(index);
            if (index <= CurrentElement) CurrentElement--;
            Renumber();
        }

        public void MoveUp(int index) { Swap(index, index - 1); }
        public void MoveDown(int index) { Swap(index, index + 1); }
        public void Clear() { LayoutSeqElemList.Clear(); CurrentElement = -1; }

        private void Swap(int a, int b)
        {
            if (a < 0 || b < 0 || a >= LayoutSeqElemList.Count || b >= LayoutSeqElemList.Count) return;
            var t = LayoutSeqElemList[a]; LayoutSeqElemList[a] = LayoutSeqElemList[b]; LayoutSeqElemList[b] = t;
            if (CurrentElement == a) CurrentElement = b; else if (CurrentElement == b) CurrentElement = a;
            Renumber();
        }

        private void Renumber() { for (int i = 0; i < LayoutSeqElemList.Count; i++) LayoutSeqElemList[i].Order = i; }

        public LYT_LayoutSequence Clone()
        {
            LYT_LayoutSequence s = (LYT_LayoutSequence)MemberwiseClone();
            s.LogicalPath = LogicalPath == null ? null : LogicalPath.Clone();
            s.LayoutSeqElemList = LayoutSeqElemList.Select(e => e.Clone()).ToList();
            return s;
        }
    }
}
