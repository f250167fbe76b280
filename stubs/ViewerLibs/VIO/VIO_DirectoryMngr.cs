// Replaces the missing viewer IO library (namespace VIO), directory part: the layout directory. It keeps the tree of
// layout folders of every root in DirectoryList (namespace http://tempuri.org/XMLSchema.xsd:
// <Folder><Name/><StorageList>folders and <File><Id/><Type/><Name/><Version/></File></StorageList></Folder>) and the
// layout files (XML, see LYT_Xml) of each folder item. The root "Personal" (folders "user/groupId" below it) lives in
// the user's application-data folder (<base>/Personal: directory.xml and <id>.xml). A group's shared layouts and their
// folder tree live on the group as opaque data (OPQ: types LAYOUT and LAYOUT_FOLDER); changes other clients make come
// back through LayoutFolderUpdateCallback, which the Viewer registers with VCM.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using LYT;
using OPQ;
using ViewerComm.CMN;

namespace VIO
{
    public class VIO_DirectoryMngr
    {
        public delegate void CheckForLogicalPathHandler(string srcSsgId);
        public delegate void CheckForStaleDeletedLayoutHandler(int opqDataId, string ssgId, int version, LayoutStatus updateType);

        internal const string Ns = "http://tempuri.org/XMLSchema.xsd";
        internal const string Personal = "Personal";
        private const string TreeFile = "directory.xml", TreeItemName = "LayoutFolders";
        private readonly object m_lock = new object();
        private CheckForLogicalPathHandler m_logicalPathHandler;
        private CheckForStaleDeletedLayoutHandler m_staleHandler;

        public VIO_DirectoryMngr()
        {
            DirectoryList = new XmlDocument();
            XmlElement root = DirectoryList.CreateElement("DirectoryList", Ns);
            root.AppendChild(DirectoryList.CreateElement("StorageList", Ns));
            DirectoryList.AppendChild(root);
            LayoutFolderUpdateCallback = OnOpaqueDataUpdate;
        }

        /// <summary>The layout directory of all roots (shared roots first, "Personal" last).</summary>
        public XmlDocument DirectoryList { get; private set; }
        /// <summary>Item types: FILE stands for any layout file (types 0 to 2), FOLDER for a folder.</summary>
        public int FILE { get { return 0; } }
        public int FOLDER { get { return (int)LAYOUT_TYPE.FOLDER; } }
        public VCM.OpaqueDataUpdateCallback LayoutFolderUpdateCallback { get; private set; }

        public void SetCheckForLogicalPathCallbackHandler(CheckForLogicalPathHandler handler) { m_logicalPathHandler = handler; }
        public void SetCheckForStaleDeletedLayoutCallbackHandler(CheckForStaleDeletedLayoutHandler handler) { m_staleHandler = handler; }

        /// <summary>Calls a Viewer handler on the application's UI thread (they touch its windows).</summary>
        private static void OnUiThread(Delegate handler, params object[] args)
        {
            if (handler == null) return;
            System.Windows.Threading.Dispatcher d = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.Dispatcher;
            if (d != null && !d.CheckAccess()) d.BeginInvoke(handler, args); else handler.DynamicInvoke(args);
        }

        public static bool IsPersonalServer(string rootName)
        {
            return rootName != null && (rootName == Personal || rootName.StartsWith(Personal + "\\", StringComparison.Ordinal));
        }

        public static bool IsPersonalServer(LYT_LogicalPath path) { return path != null && path.GetRootName() == Personal; }

        // ---- folders on disk ---------------------------------------------------------------------------------------

        private static string BaseFolder(bool allUsers)
        {
            return Path.Combine(allUsers ? VLM.VLM_Constants.CommonAppDirPath : VLM.VLM_Constants.CurrentUserAppDirPath, "Layouts");
        }

        public bool HasLayoutFolder(string name, bool allUsers) { return Directory.Exists(Path.Combine(BaseFolder(allUsers), name)); }
        public void CreateLayoutFolder(string name, bool allUsers) { Directory.CreateDirectory(Path.Combine(BaseFolder(allUsers), name)); }

        /// <summary>The local folder of a root (its files, backgrounds), created when missing.</summary>
        public string GetBaseDirPath(string rootName)
        {
            string safe = string.Concat((rootName ?? string.Empty).Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
            return Directory.CreateDirectory(Path.Combine(BaseFolder(false), safe)).FullName;
        }

        // ---- tree helpers ------------------------------------------------------------------------------------------

        private XmlElement NewEl(string name, string text = null)
        {
            XmlElement e = DirectoryList.CreateElement(name, Ns);
            if (text != null) e.InnerText = text;
            return e;
        }

        private XmlElement NewFolder(string name)
        {
            XmlElement f = NewEl("Folder");
            f.AppendChild(NewEl("Name", name));
            f.AppendChild(NewEl("StorageList"));
            return f;
        }

        internal static string NameOf(XmlNode n) { XmlNode x = n == null ? null : n["Name", Ns]; return x == null ? string.Empty : x.InnerText; }
        internal static int IntOf(XmlNode n, string child) { int v; XmlNode x = n[child, Ns]; return x != null && int.TryParse(x.InnerText, out v) ? v : -1; }
        internal static XmlElement ListOf(XmlNode folder) { return folder == null ? null : folder["StorageList", Ns]; }
        internal static bool IsFolder(XmlNode n) { return n != null && n.LocalName == "Folder"; }
        private static IEnumerable<XmlElement> Children(XmlNode folder) { XmlElement l = ListOf(folder); return l == null ? Enumerable.Empty<XmlElement>() : l.ChildNodes.OfType<XmlElement>(); }
        private XmlElement RootFolder(string root) { return Children(DirectoryList.DocumentElement).FirstOrDefault(f => IsFolder(f) && NameOf(f) == root); }

        private XmlElement Child(XmlNode folder, string name, bool isFolder, bool ignoreCase = false)
        {
            StringComparison c = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return Children(folder).FirstOrDefault(e => IsFolder(e) == isFolder && string.Equals(NameOf(e), name == null ? null : name.Trim(), c));
        }

        /// <summary>The folder node of a logical path; null when any part is missing.</summary>
        public XmlNode TraverseLogicalPath(LYT_LogicalPath path)
        {
            if (LYT_LogicalPath.IsNullOrEmpty(path)) return null;
            lock (m_lock)
            {
                XmlNode cur = DirectoryList.DocumentElement;
                for (int i = 0; i < path.Count && cur != null; i++) cur = Child(cur, path.GetPathPartAt(i).Name, true);
                return cur;
            }
        }

        /// <summary>The StorageList (folders and files) of the folder at the path; null when it does not exist.</summary>
        public XmlNode GetContentsList(LYT_LogicalPath path) { return ListOf(TraverseLogicalPath(path)); }

        private static LYT_LogicalPath PathOf(XmlNode folder)
        {
            LYT_LogicalPath p = new LYT_LogicalPath();
            for (XmlNode f = folder; IsFolder(f); f = f.ParentNode.ParentNode) p.InsertPathPartAt(0, new LYT_InvariantLogicalPathPart(NameOf(f)));
            return p;
        }

        private XmlElement FileById(int id, string root)
        {
            XmlElement r = RootFolder(root);
            return r == null ? null : r.GetElementsByTagName("File", Ns).OfType<XmlElement>().FirstOrDefault(f => IntOf(f, "Id") == id);
        }

        internal XmlElement FindFile(string name, LYT_LogicalPath folder) { return Child(TraverseLogicalPath(folder), name, false); }

        // ---- storage of a root's tree and items -------------------------------------------------------------------

        private static Collection<OpqDataAttachment> Attach(string name, string text)
        {
            return new Collection<OpqDataAttachment> { new OpqDataAttachment { Name = name, StreamData = new MemoryStream(Encoding.UTF8.GetBytes(text)) } };
        }

        private static string Text(Collection<OpqDataAttachment> files)
        {
            return files == null || files.Count == 0 || files[0].StreamData == null ? null : Encoding.UTF8.GetString(files[0].StreamData.ToArray());
        }

        private int SharedTreeId(string ssgId)
        {
            IdNamePair[] pairs = null;
            OPQ_OpaqueDataMngr.GetInstance().ListOpaqueData(ssgId, OpqDataType.OPQ_DATA_TYPE_LAYOUT_FOLDER, ref pairs);
            return pairs != null && pairs.Length > 0 ? pairs[0].OpaqueId : -1;
        }

        /// <summary>Stores the folder tree of a root (personal: directory.xml; shared: the group's layout-folder data).</summary>
        private void SaveTree(string root)
        {
            XmlElement folder = RootFolder(root);
            if (folder == null) return;
            if (root == Personal)
            {
                File.WriteAllText(Path.Combine(GetBaseDirPath(Personal), TreeFile), folder.OuterXml);
                return;
            }
            int id = SharedTreeId(root), version = 0;
            if (id == -1)
                OPQ_OpaqueDataMngr.GetInstance().AddOpaqueData(root, TreeItemName, OpqDataType.OPQ_DATA_TYPE_LAYOUT_FOLDER, Attach(TreeFile, folder.OuterXml), ref id, ref version);
            else
                OPQ_OpaqueDataMngr.GetInstance().ModifyOpaqueData(root, TreeItemName, OpqDataType.OPQ_DATA_TYPE_LAYOUT_FOLDER, Attach(TreeFile, folder.OuterXml), id, ref version);
        }

        /// <summary>Reads the stored folder tree of a root; a new empty folder when nothing is stored.</summary>
        private XmlElement LoadTree(string root)
        {
            string xml = null;
            if (root == Personal)
            {
                string file = Path.Combine(GetBaseDirPath(Personal), TreeFile);
                if (File.Exists(file)) xml = File.ReadAllText(file);
            }
            else
            {
                int id = SharedTreeId(root), version = 0;
                string name = null;
                Collection<OpqDataAttachment> files = new Collection<OpqDataAttachment>();
                if (id != -1 && OPQ_OpaqueDataMngr.GetInstance().GetOpaqueData(root, id, ref name, ref version, ref files)) xml = Text(files);
            }
            if (xml != null)
            {
                try
                {
                    XmlDocument d = new XmlDocument();
                    d.LoadXml(xml);
                    if (IsFolder(d.DocumentElement) && d.DocumentElement.NamespaceURI == Ns) return (XmlElement)DirectoryList.ImportNode(d.DocumentElement, true);
                }
                catch (XmlException) { }
            }
            return NewFolder(root);
        }

        /// <summary>The text of a stored item; null when it cannot be read.</summary>
        internal string ReadItem(string root, int id)
        {
            if (root == Personal)
            {
                string file = Path.Combine(GetBaseDirPath(Personal), id + ".xml");
                return File.Exists(file) ? File.ReadAllText(file) : null;
            }
            string name = null;
            int version = 0;
            Collection<OpqDataAttachment> files = new Collection<OpqDataAttachment>();
            return OPQ_OpaqueDataMngr.GetInstance().GetOpaqueData(root, id, ref name, ref version, ref files) ? Text(files) : null;
        }

        /// <summary>Stores an item's text; a new item (id -1) gets its id. The stored version comes back.</summary>
        private bool WriteItem(string root, string name, string text, ref int id, ref int version)
        {
            if (root == Personal)
            {
                if (id == -1)
                {
                    XmlElement r = RootFolder(Personal);
                    int max = r == null ? 0 : r.GetElementsByTagName("File", Ns).OfType<XmlElement>().Select(f => IntOf(f, "Id")).DefaultIfEmpty(0).Max();
                    string dir = GetBaseDirPath(Personal);
                    while (File.Exists(Path.Combine(dir, (max + 1) + ".xml"))) max++;
                    id = max + 1;
                }
                File.WriteAllText(Path.Combine(GetBaseDirPath(Personal), id + ".xml"), text);
                version = Math.Max(0, version) + 1;
                return true;
            }
            OPQ_OpaqueDataMngr opq = OPQ_OpaqueDataMngr.GetInstance();
            return id == -1 ? opq.AddOpaqueData(root, name, OpqDataType.OPQ_DATA_TYPE_LAYOUT, Attach(name, text), ref id, ref version)
                            : opq.ModifyOpaqueData(root, name, OpqDataType.OPQ_DATA_TYPE_LAYOUT, Attach(name, text), id, ref version);
        }

        private void DeleteItem(string root, int id)
        {
            if (root == Personal)
                File.Delete(Path.Combine(GetBaseDirPath(Personal), id + ".xml"));
            else
                OPQ_OpaqueDataMngr.GetInstance().RemoveOpaqueData(root, id);
        }

        private static void SetChild(XmlElement file, string child, string value) { file[child, Ns].InnerText = value; }

        /// <summary>
        /// Writes a layout file named name into the folder (replacing the file of that name, keeping its id) and
        /// records it in the tree. Gives the file's id and version; false when the folder does not exist or the store fails.
        /// </summary>
        internal bool SaveItem(string name, LYT_LogicalPath folder, int type, string text, out int id, out int version)
        {
            id = -1; version = 0;
            lock (m_lock)
            {
                XmlNode f = TraverseLogicalPath(folder);
                if (f == null) return false;
                string root = folder.GetRootName();
                XmlElement file = Child(f, name, false);
                if (file != null) { id = IntOf(file, "Id"); version = IntOf(file, "Version"); }
                if (!WriteItem(root, name, text, ref id, ref version)) return false;
                if (file == null)
                {
                    file = NewEl("File");
                    foreach (string c in new[] { "Id", "Type", "Name", "Version" }) file.AppendChild(NewEl(c, string.Empty));
                    ListOf(f).AppendChild(file);
                }
                SetChild(file, "Id", id.ToString()); SetChild(file, "Type", type.ToString()); SetChild(file, "Name", name); SetChild(file, "Version", version.ToString());
                SaveTree(root);
                return true;
            }
        }

        /// <summary>The text of the file named name in the folder, with its type and id; null when there is none.</summary>
        internal string LoadItem(string name, LYT_LogicalPath folder, out int type, out int id, out int version)
        {
            lock (m_lock)
            {
                XmlElement file = FindFile(name, folder);
                type = file == null ? -1 : IntOf(file, "Type");
                id = file == null ? -1 : IntOf(file, "Id");
                version = file == null ? 0 : IntOf(file, "Version");
                return file == null ? null : ReadItem(folder.GetRootName(), id);
            }
        }

        /// <summary>Every file of a type (-1: any) in the directory, with the path of its folder.</summary>
        internal List<KeyValuePair<string, LYT_LogicalPath>> Files(int type, LYT_LogicalPath under = null)
        {
            lock (m_lock)
            {
                XmlNode top = LYT_LogicalPath.IsNullOrEmpty(under) ? DirectoryList.DocumentElement : TraverseLogicalPath(under);
                if (top == null) return new List<KeyValuePair<string, LYT_LogicalPath>>();
                return ((XmlElement)top).GetElementsByTagName("File", Ns).OfType<XmlElement>().Where(f => type == -1 || IntOf(f, "Type") == type)
                    .Select(f => new KeyValuePair<string, LYT_LogicalPath>(NameOf(f), PathOf(f.ParentNode.ParentNode))).ToList();
            }
        }

        internal int TypeOfFile(string name, LYT_LogicalPath folder) { lock (m_lock) { XmlElement f = FindFile(name, folder); return f == null ? -1 : IntOf(f, "Type"); } }

        // ---- operations of the Viewer -----------------------------------------------------------------------------

        /// <summary>Adds a root to the directory: "Personal" from its stored tree, a group as an empty folder until its layouts load.</summary>
        public void AddServer(string root)
        {
            if (string.IsNullOrEmpty(root)) return;
            lock (m_lock)
            {
                if (RootFolder(root) != null) return;
                XmlElement list = ListOf(DirectoryList.DocumentElement);
                if (root == Personal) list.AppendChild(LoadTree(Personal));
                else list.InsertBefore(NewFolder(root), RootFolder(Personal));
            }
        }

        /// <summary>
        /// Loads a group's shared layout folders from the group and makes sure the personal folder "user/groupId" of
        /// the user (empty: the group's session user) exists; then lets the Viewer check its open layouts' paths.
        /// </summary>
        public void AddLayoutFolders(string ssgId, string user, VCM.VCM_UpdateType updateType)
        {
            if (string.IsNullOrEmpty(ssgId) || ssgId == Personal) return;
            lock (m_lock)
            {
                AddServer(ssgId);
                XmlElement old = RootFolder(ssgId);
                old.ParentNode.ReplaceChild(LoadTree(ssgId), old);
                if (string.IsNullOrEmpty(user)) user = SSC.SSC_SSGCommMngr.GetInstance().GetSSGUser(ssgId);
                AddServer(Personal);
                if (!string.IsNullOrEmpty(user) && Child(RootFolder(Personal), user + "/" + ssgId, true) == null)
                {
                    ListOf(RootFolder(Personal)).AppendChild(NewFolder(user + "/" + ssgId));
                    SaveTree(Personal);
                }
            }
            OnUiThread(m_logicalPathHandler, ssgId);
        }

        /// <summary>Drops a group's shared folders from the directory (the group is gone or reloads).</summary>
        public void RemoveSSGDetails(string ssgId)
        {
            lock (m_lock)
            {
                XmlElement r = RootFolder(ssgId);
                if (r != null && ssgId != Personal) r.ParentNode.RemoveChild(r);
            }
        }

        /// <summary>Drops every group's shared folders, keeping only the personal ones held on this computer.</summary>
        public void ClearLocalData()
        {
            lock (m_lock)
                foreach (XmlElement r in Children(DirectoryList.DocumentElement).Where(r => NameOf(r) != Personal).ToList()) r.ParentNode.RemoveChild(r);
        }

        public void Dispose()
        {
            lock (m_lock) if (RootFolder(Personal) != null) SaveTree(Personal);
        }

        public bool CreateFolder(string name, LYT_LogicalPath parent)
        {
            if (string.IsNullOrWhiteSpace(name)) return false;
            lock (m_lock)
            {
                XmlNode p = TraverseLogicalPath(parent);
                if (p == null || Child(p, name, true, true) != null) return false;
                ListOf(p).AppendChild(NewFolder(name.Trim()));
                SaveTree(parent.GetRootName());
                return true;
            }
        }

        /// <summary>Whether the folder holds a folder (type FOLDER) or a layout file (any other type) of that name.</summary>
        public bool CheckDuplicateFolderLayout(string name, LYT_LogicalPath path, int type)
        {
            lock (m_lock) return Child(TraverseLogicalPath(path), name, type == FOLDER, true) != null;
        }

        /// <summary>Deletes a folder with everything in it (type FOLDER) or a layout file; notify tells the Viewer of each deleted layout.</summary>
        public bool DeleteFromDir(string name, LYT_LogicalPath path, int type, bool notify)
        {
            List<int> deleted;
            string root = path == null ? null : path.GetRootName();
            lock (m_lock)
            {
                XmlElement e = Child(TraverseLogicalPath(path), name, type == FOLDER);
                if (e == null) return false;
                deleted = (IsFolder(e) ? e.GetElementsByTagName("File", Ns).OfType<XmlElement>() : new[] { e }).Select(f => IntOf(f, "Id")).ToList();
                foreach (int id in deleted) DeleteItem(root, id);
                e.ParentNode.RemoveChild(e);
                SaveTree(root);
            }
            if (notify) foreach (int id in deleted) OnUiThread(m_staleHandler, id, root, -1, LayoutStatus.DELETED);
            return true;
        }

        /// <summary>Copies or moves a node (with its files) into a folder; copies get new files, moves between roots too.</summary>
        private void CopyMove(string name, bool isFolder, LYT_LogicalPath src, LYT_LogicalPath dest, bool isMove)
        {
            lock (m_lock)
            {
                XmlElement node = Child(TraverseLogicalPath(src), name, isFolder);
                XmlNode target = TraverseLogicalPath(dest);
                if (node == null || target == null || Child(target, name, isFolder, true) != null || (isFolder && target == node) ||
                    (isFolder && LYT_LogicalPathBuilder.Combine(src, new LYT_InvariantLogicalPathPart(name)).IsPrefixOf(dest))) return;
                string srcRoot = src.GetRootName(), destRoot = dest.GetRootName();
                if (isMove && srcRoot == destRoot)
                {
                    ListOf(target).AppendChild(node);
                    SaveTree(srcRoot);
                    return;
                }
                XmlElement copy = (XmlElement)node.CloneNode(true);
                foreach (XmlElement f in (isFolder ? copy.GetElementsByTagName("File", Ns).OfType<XmlElement>().ToList() : new List<XmlElement> { copy }))
                {
                    string text = ReadItem(srcRoot, IntOf(f, "Id"));
                    int id = -1, version = 0;
                    if (text == null || !WriteItem(destRoot, NameOf(f), text, ref id, ref version)) { f.ParentNode.RemoveChild(f); continue; }
                    SetChild(f, "Id", id.ToString()); SetChild(f, "Version", version.ToString());
                }
                ListOf(target).AppendChild(copy);
                if (isMove)
                {
                    foreach (XmlElement f in isFolder ? node.GetElementsByTagName("File", Ns).OfType<XmlElement>().ToList() : new List<XmlElement> { node }) DeleteItem(srcRoot, IntOf(f, "Id"));
                    node.ParentNode.RemoveChild(node);
                    SaveTree(srcRoot);
                }
                SaveTree(destRoot);
            }
        }

        /// <summary>Copies (isMove false) or moves the folder name of src into the folder dest.</summary>
        public void CopyMoveFolder(string name, LYT_LogicalPath src, LYT_LogicalPath dest, bool isMove) { CopyMove(name, true, src, dest, isMove); }
        public void CopyMoveFile(string name, LYT_LogicalPath src, LYT_LogicalPath dest, bool isMove) { CopyMove(name, false, src, dest, isMove); }

        /// <summary>Renames a folder or a file of a folder in the tree (files keep their id).</summary>
        internal bool Rename(string name, LYT_LogicalPath path, string newName, bool isFolder)
        {
            lock (m_lock)
            {
                XmlNode parent = TraverseLogicalPath(path);
                XmlElement e = Child(parent, name, isFolder);
                if (e == null || string.IsNullOrWhiteSpace(newName) || (Child(parent, newName, isFolder, true) ?? e) != e) return false;
                SetChild(e, "Name", newName.Trim());
                SaveTree(path.GetRootName());
                return true;
            }
        }

        private bool Shift(string name, LYT_LogicalPath path, int type, bool up)
        {
            lock (m_lock)
            {
                XmlElement e = Child(TraverseLogicalPath(path), name, type == FOLDER);
                XmlNode other = e == null ? null : up ? e.PreviousSibling : e.NextSibling;
                if (other == null) return false;
                if (up) e.ParentNode.InsertBefore(e, other); else e.ParentNode.InsertAfter(e, other);
                SaveTree(path.GetRootName());
                return true;
            }
        }

        public bool MoveUp(string name, LYT_LogicalPath path, int type) { return Shift(name, path, type, true); }
        public bool MoveDown(string name, LYT_LogicalPath path, int type) { return Shift(name, path, type, false); }

        /// <summary>The name of the file with this id under the root; empty when there is none.</summary>
        public string GetName(int id, string root) { lock (m_lock) { XmlElement f = FileById(id, root); return f == null ? string.Empty : NameOf(f); } }

        /// <summary>The path of the folder holding the file with this id under the root; empty when there is none.</summary>
        public LYT_LogicalPath GetNewLogicalPath(int id, string root)
        {
            lock (m_lock) { XmlElement f = FileById(id, root); return f == null ? new LYT_LogicalPath() : PathOf(f.ParentNode.ParentNode); }
        }

        /// <summary>The root (group id or "Personal") and the id of the file named name in the folder (id -1 when missing).</summary>
        public void GetSSGOpaqueDataID(string name, LYT_LogicalPath path, out string ssgId, out int id)
        {
            ssgId = path == null ? string.Empty : path.GetRootName();
            lock (m_lock) { XmlElement f = FindFile(name, path); id = f == null ? -1 : IntOf(f, "Id"); }
        }

        public void GetLatestLayoutVersion(string name, LYT_LogicalPath path, ref int version)
        {
            lock (m_lock) { XmlElement f = FindFile(name, path); version = f == null ? -1 : IntOf(f, "Version"); }
        }

        /// <summary>
        /// A group announced a change of its opaque data: a changed folder tree is loaded again, a layout changed or
        /// removed by another client is reported to the Viewer (stale or deleted).
        /// </summary>
        private void OnOpaqueDataUpdate(string ssgId, XmlNode node, VCM.VCM_UpdateType type)
        {
            if (node == null || string.IsNullOrEmpty(ssgId)) return;
            string kind = node["OpaqueDataType"] == null ? null : node["OpaqueDataType"].InnerText;
            int id, version;
            int.TryParse(node["ID"] == null ? null : node["ID"].InnerText, out id);
            int.TryParse(node["Version"] == null ? null : node["Version"].InnerText, out version);
            if (kind == OPQ_OpaqueDataMngr.TypeName(OpqDataType.OPQ_DATA_TYPE_LAYOUT_FOLDER))
            {
                bool known;
                lock (m_lock) known = RootFolder(ssgId) != null;
                if (known) AddLayoutFolders(ssgId, string.Empty, type);
            }
            else if (kind == OPQ_OpaqueDataMngr.TypeName(OpqDataType.OPQ_DATA_TYPE_LAYOUT) && m_staleHandler != null)
            {
                if (type == VCM.VCM_UpdateType.VCM_UPDATE_TYPE_OPQ_DATA_MODIFIED) OnUiThread(m_staleHandler, id, ssgId, version, LayoutStatus.MODIFIED);
                else if (type == VCM.VCM_UpdateType.Removed) OnUiThread(m_staleHandler, id, ssgId, version, LayoutStatus.DELETED);
            }
        }
    }
}
