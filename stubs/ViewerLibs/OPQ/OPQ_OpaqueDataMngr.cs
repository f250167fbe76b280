// Replaces the missing opaque-data library (namespace OPQ): the client side of the opaque data a storage server
// group keeps for its clients (camera thumbnails, shared layouts, the shared layout-folder tree), here kept by the
// in-process stand-in group (StandIn/OpqPart.cs). A group must be connected; a lost one is reported through the
// registered SSGDisconnectedCallback.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml;
using StandIn;

namespace OPQ
{
    public enum OpqDataType { OPQ_DATA_TYPE_THUMBNAIL, OPQ_DATA_TYPE_LAYOUT, OPQ_DATA_TYPE_LAYOUT_FOLDER }

    public class OpqDataAttachment
    {
        public string Name { get; set; }
        public MemoryStream StreamData { get; set; }
    }

    public class IdNamePair
    {
        public IdNamePair(int id, string name) { OpaqueId = id; OpaqueName = name; }
        public int OpaqueId { get; private set; }
        public string OpaqueName { get; private set; }
    }

    public class OPQ_OpaqueDataMngr
    {
        public delegate void SSGDisconnectedCallback(string ssgId, SSC.SSC_ConnectionErrorType errorType);

        private static readonly object s_lock = new object();
        private static OPQ_OpaqueDataMngr s_instance;
        private SSGDisconnectedCallback m_disconnected;

        public static OPQ_OpaqueDataMngr GetInstance() { lock (s_lock) { return s_instance ?? (s_instance = new OPQ_OpaqueDataMngr()); } }
        public static void ReleaseInstance() { lock (s_lock) { s_instance = null; } }

        public void RegisterSSGDisconnectedCallback(SSGDisconnectedCallback callback) { m_disconnected = callback; }
        public void UnregisterSSGDisconnectedCallback() { m_disconnected = null; }

        /// <summary>The name the group gives a type of data (the OpaqueDataType of its announcements).</summary>
        internal static string TypeName(OpqDataType type)
        {
            return type == OpqDataType.OPQ_DATA_TYPE_THUMBNAIL ? "Thumbnail" : type == OpqDataType.OPQ_DATA_TYPE_LAYOUT ? "Layout" : "LayoutFolder";
        }

        /// <summary>The connected group of the id; null (and the disconnection reported for a lost group) otherwise.</summary>
        private StandInGroup Group(string ssgId)
        {
            StandInGroup g = StandInServer.FindById(ssgId);
            if (g == null || !g.IsConnected) return null;
            if (!g.IsOnline)
            {
                m_disconnected?.Invoke(ssgId, SSC.SSC_ConnectionErrorType.SSC_UNABLE_TO_OPEN_CONNECTION);
                return null;
            }
            return g;
        }

        private static List<KeyValuePair<string, byte[]>> ToStore(Collection<OpqDataAttachment> files)
        {
            return (files ?? new Collection<OpqDataAttachment>()).Select(f => new KeyValuePair<string, byte[]>(f.Name, f.StreamData == null ? new byte[0] : f.StreamData.ToArray())).ToList();
        }

        private static void FromStore(StandInOpaqueItem item, Collection<OpqDataAttachment> files)
        {
            foreach (var a in item.Attachments) files.Add(new OpqDataAttachment { Name = a.Key, StreamData = new MemoryStream(a.Value) });
        }

        public void ListOpaqueData(string ssgId, OpqDataType type, ref IdNamePair[] pairs)
        {
            StandInGroup g = Group(ssgId);
            if (g == null) { pairs = new IdNamePair[0]; return; }
            lock (StandInServer.SyncRoot)
            {
                if (type == OpqDataType.OPQ_DATA_TYPE_THUMBNAIL) AddMissingThumbnails(g);
                pairs = g.OpaqueData.Where(i => i.Type == TypeName(type)).Select(i => new IdNamePair(i.Id, i.Name)).ToArray();
            }
        }

        /// <summary>
        /// A group holds a thumbnail of each of its cameras, taken when the camera was added. The stand-in group's cameras
        /// come from its data file, so the thumbnail of one that has none stored is taken now: a 160x120 snapshot (BMP).
        /// </summary>
        private static void AddMissingThumbnails(StandInGroup g)
        {
            if (g.Configuration == null) return;
            foreach (XmlNode cam in g.Configuration.SelectNodes("CameraServerObject/Cameras/CameraObject"))
            {
                string id = cam.SelectSingleNode("ID")?.InnerText, name = cam.SelectSingleNode("CameraName")?.InnerText;
                if (string.IsNullOrEmpty(id) || g.OpaqueData.Any(i => i.Type == TypeName(OpqDataType.OPQ_DATA_TYPE_THUMBNAIL) && i.Name == id)) continue;
                BmpBitmapEncoder bmp = new BmpBitmapEncoder();
                bmp.Frames.Add(BitmapFrame.Create(VVM.FrameRenderer.Render(string.IsNullOrEmpty(name) ? id : name, g.UtcNow, "SNAPSHOT", new System.Drawing.Size(160, 120), false).Image));
                using (MemoryStream ms = new MemoryStream())
                {
                    bmp.Save(ms);
                    g.OpaqueData.Add(new StandInOpaqueItem { Id = g.NextOpaqueId(), Type = TypeName(OpqDataType.OPQ_DATA_TYPE_THUMBNAIL), Name = id, Version = 1,
                        Attachments = { new KeyValuePair<string, byte[]>(id, ms.ToArray()) } });
                }
            }
        }

        public bool AddOpaqueData(string ssgId, string name, OpqDataType type, Collection<OpqDataAttachment> files, ref int id, ref int version)
        {
            StandInGroup g = Group(ssgId);
            if (g == null) return false;
            StandInOpaqueItem item;
            lock (StandInServer.SyncRoot)
            {
                item = new StandInOpaqueItem { Id = g.NextOpaqueId(), Type = TypeName(type), Name = name, Version = 1, Attachments = ToStore(files) };
                g.OpaqueData.Add(item);
                g.CommitOpaqueData(item, "Added");
            }
            id = item.Id;
            version = item.Version;
            return true;
        }

        public bool ModifyOpaqueData(string ssgId, string name, OpqDataType type, Collection<OpqDataAttachment> files, int id, ref int version)
        {
            StandInGroup g = Group(ssgId);
            if (g == null) return false;
            lock (StandInServer.SyncRoot)
            {
                StandInOpaqueItem item = g.OpaqueData.FirstOrDefault(i => i.Id == id && i.Type == TypeName(type));
                if (item == null) return false;
                item.Name = name;
                item.Attachments = ToStore(files);
                item.Version++;
                g.CommitOpaqueData(item, "Modified");
                version = item.Version;
            }
            return true;
        }

        public bool GetOpaqueData(string ssgId, int id, ref string name, ref int version, ref Collection<OpqDataAttachment> files)
        {
            StandInGroup g = Group(ssgId);
            if (g == null) return false;
            lock (StandInServer.SyncRoot)
            {
                StandInOpaqueItem item = g.OpaqueData.FirstOrDefault(i => i.Id == id);
                if (item == null) return false;
                name = item.Name;
                version = item.Version;
                if (files == null) files = new Collection<OpqDataAttachment>();
                FromStore(item, files);
            }
            return true;
        }

        /// <summary>Several items at once: names and versions in the order of the ids, and each item's attachments in turn.</summary>
        public bool GetMultipleOpaqueData(string ssgId, int[] ids, ref string[] names, ref int[] versions, ref Collection<OpqDataAttachment> files)
        {
            StandInGroup g = Group(ssgId);
            if (g == null || ids == null) return false;
            lock (StandInServer.SyncRoot)
            {
                StandInOpaqueItem[] items = ids.Select(id => g.OpaqueData.FirstOrDefault(i => i.Id == id)).ToArray();
                if (items.Any(i => i == null)) return false;
                names = items.Select(i => i.Name).ToArray();
                versions = items.Select(i => i.Version).ToArray();
                if (files == null) files = new Collection<OpqDataAttachment>();
                foreach (StandInOpaqueItem i in items) FromStore(i, files);
            }
            return true;
        }

        public bool RemoveOpaqueData(string ssgId, int id)
        {
            StandInGroup g = Group(ssgId);
            if (g == null) return false;
            lock (StandInServer.SyncRoot)
            {
                StandInOpaqueItem item = g.OpaqueData.FirstOrDefault(i => i.Id == id);
                if (item == null) return false;
                g.OpaqueData.Remove(item);
                g.CommitOpaqueData(item, "Removed");
            }
            return true;
        }
    }
}
