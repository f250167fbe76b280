// Replaces the missing layout library (namespace LYT), manager part: loads and saves layouts, dynamic layouts and
// sequences in the layout directory (VIO_DirectoryMngr), keeps the lists of open ones, and renames and moves them with
// their folders, keeping the sequences that refer to them up to date.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using ViewerComm.CMN;
using VIO;

namespace LYT
{
    public class LYT_ViewerLayoutMngr
    {
        /// <summary>File type of a layout the Viewer makes itself (a group's "All Cameras" layout: a static layout file).</summary>
        public enum LayoutType { SPECIAL = 0 }

        private readonly VIO_DirectoryMngr m_dir;
        private readonly LYT_BackgroundMngr m_bkgdMngr;
        private readonly List<LYT_Layout> m_layouts = new List<LYT_Layout>();

        public LYT_ViewerLayoutMngr(VIO_DirectoryMngr dirMngr, LYT_BackgroundMngr bkgdMngr)
        {
            m_dir = dirMngr;
            m_bkgdMngr = bkgdMngr;
        }

        /// <summary>Set once the layout folders of the groups have been loaded.</summary>
        public ManualResetEvent InitLayoutFolderWaitEvent { get; } = new ManualResetEvent(false);
        /// <summary>The open (active) layout sequences.</summary>
        public List<LYT_LayoutSequence> LayoutSequenceList { get; } = new List<LYT_LayoutSequence>();

        // ---- loading and saving ------------------------------------------------------------------------------------

        private object Load(string name, LYT_LogicalPath path, out int id, out int version)
        {
            int type;
            id = -1; version = 0;
            string text = path == null ? null : m_dir.LoadItem(name, path, out type, out id, out version);
            object item = text == null ? null : LYT_Xml.Read(text);
            if (item == null) { id = -1; return null; }
            LYT_Layout l = item as LYT_Layout;
            if (l != null) { l.Name = name; l.LogicalPath = path.Clone(); l.FileVersion = version; }
            LYT_LayoutSequence s = item as LYT_LayoutSequence;
            if (s != null) { s.Name = name; s.LogicalPath = path.Clone(); s.FileID = id; }
            return item;
        }

        /// <summary>The stored layout (static or dynamic) of that name in the folder; null when there is none.</summary>
        public LYT_Layout GetLayoutInfo(string name, LYT_LogicalPath path) { int id, v; return Load(name, path, out id, out v) as LYT_Layout; }

        /// <summary>The stored sequence of that name in the folder; null when there is none.</summary>
        public LYT_LayoutSequence GetLayoutSeqInfo(string name, LYT_LogicalPath path) { int id, v; return Load(name, path, out id, out v) as LYT_LayoutSequence; }

        public bool SaveLayout(LYT_Layout layout) { return layout != null && SaveLayout(layout.Name, layout.LogicalPath, layout); }

        /// <summary>
        /// Stores a layout in its folder (the given path when the layout has none). The file savedName of the path is
        /// replaced (renamed to the layout's name when that differs). An unsaved background is copied into the folder of the root.
        /// Each window record takes the format the layout holds for its camera, which opening writes back into the layout.
        /// </summary>
        public bool SaveLayout(string savedName, LYT_LogicalPath path, LYT_Layout layout)
        {
            if (layout == null || string.IsNullOrWhiteSpace(layout.Name)) return false;
            LYT_LogicalPath target = LYT_LogicalPath.IsNullOrEmpty(layout.LogicalPath) ? path : layout.LogicalPath;
            if (LYT_LogicalPath.IsNullOrEmpty(target)) return false;
            StoreBackground(layout, target.GetRootName());
            foreach (LYT_VideoWindow vw in layout.VideoWindowList)
                if (layout.VideoFormatList.ContainsKey(vw.SsgID + vw.CameraID)) vw.VideoFormat = layout.GetVideoFormat(vw.SsgID + vw.CameraID);
            if (!string.IsNullOrEmpty(savedName) && savedName != layout.Name && target == path && m_dir.TypeOfFile(savedName, path) == LYT_Xml.TypeOf(layout))
                m_dir.Rename(savedName, path, layout.Name, false);
            int id, version;
            if (!m_dir.SaveItem(layout.Name, target, LYT_Xml.TypeOf(layout), LYT_Xml.Write(layout), out id, out version)) return false;
            layout.LogicalPath = target.Clone();
            layout.FileVersion = version;
            return true;
        }

        private void StoreBackground(LYT_Layout layout, string root)
        {
            LYT_Background b = layout.Background;
            if (string.IsNullOrEmpty(b.Name)) { b.PhysicalName = string.Empty; b.IsSaved = false; return; }
            if (b.IsSaved || string.IsNullOrEmpty(b.PhysicalPath) || !File.Exists(b.PhysicalPath)) return;
            string name = Guid.NewGuid().ToString("N") + Path.GetExtension(b.PhysicalPath);
            File.Copy(b.PhysicalPath, Path.Combine(m_dir.GetBaseDirPath(root), name));
            b.PhysicalName = name;
            b.IsSaved = true;
        }

        public void SaveLayoutSeq(LYT_LayoutSequence seq) { if (seq != null) SaveLayoutSeq(seq.Name, seq.LogicalPath, seq); }

        /// <summary>Stores a sequence (replacing, and renaming, the file savedName of the path), with the directory ids of its layouts.</summary>
        public void SaveLayoutSeq(string savedName, LYT_LogicalPath path, LYT_LayoutSequence seq)
        {
            if (seq == null || string.IsNullOrWhiteSpace(seq.Name)) return;
            LYT_LogicalPath target = LYT_LogicalPath.IsNullOrEmpty(seq.LogicalPath) ? path : seq.LogicalPath;
            if (LYT_LogicalPath.IsNullOrEmpty(target)) return;
            foreach (LYT_LayoutSeqElement e in seq.LayoutSeqElemList)
            {
                string root; int elemId;
                m_dir.GetSSGOpaqueDataID(e.LayoutName, e.LogicalPath, out root, out elemId);
                if (elemId != -1) e.OpqDataId = elemId;
            }
            if (!string.IsNullOrEmpty(savedName) && savedName != seq.Name && target == path && m_dir.TypeOfFile(savedName, path) == LYT_Xml.TypeSequence)
                m_dir.Rename(savedName, path, seq.Name, false);
            int id, version;
            if (m_dir.SaveItem(seq.Name, target, LYT_Xml.TypeSequence, LYT_Xml.Write(seq), out id, out version))
            {
                seq.LogicalPath = target.Clone();
                seq.FileID = id;
            }
        }

        /// <summary>Whether a layout (static or dynamic) of that name is stored in the folder.</summary>
        public bool IsLayoutAvailable(string name, LYT_LogicalPath path)
        {
            int t = path == null ? -1 : m_dir.TypeOfFile(name, path);
            return t == LYT_Xml.TypeLayout || t == LYT_Xml.TypeDynamic;
        }

        /// <summary>As above, or a layout with the directory id is stored under the path's root.</summary>
        public bool IsLayoutAvailable(int opqDataId, string name, LYT_LogicalPath path)
        {
            if (IsLayoutAvailable(name, path)) return true;
            if (opqDataId < 0 || path == null) return false;
            string root = path.GetRootName();
            return IsLayoutAvailable(m_dir.GetName(opqDataId, root), m_dir.GetNewLogicalPath(opqDataId, root));
        }

        /// <summary>Replaces the open copy of a layout or sequence with the stored one.</summary>
        public void RefreshFromCache(string name, LYT_LogicalPath path)
        {
            int id, v;
            object stored = Load(name, path, out id, out v);
            int i = FindLayoutInList(name, path);
            if (i != -1 && stored is LYT_Layout) m_layouts[i] = (LYT_Layout)stored;
            i = FindLayoutSeqInList(name, path);
            if (i != -1 && stored is LYT_LayoutSequence) LayoutSequenceList[i] = (LYT_LayoutSequence)stored;
        }

        // ---- lists of open layouts and sequences --------------------------------------------------------------------

        public int FindLayoutInList(string name, LYT_LogicalPath path) { return m_layouts.FindIndex(l => l.Name == name && l.LogicalPath == path); }
        public int FindLayoutSeqInList(string name, LYT_LogicalPath path) { return LayoutSequenceList.FindIndex(s => s.Name == name && s.LogicalPath == path); }
        public LYT_Layout GetLayoutInList(string name, LYT_LogicalPath path) { int i = FindLayoutInList(name, path); return i == -1 ? null : m_layouts[i]; }
        public LYT_LayoutSequence GetLayoutSeqInList(string name, LYT_LogicalPath path) { int i = FindLayoutSeqInList(name, path); return i == -1 ? null : LayoutSequenceList[i]; }

        public void AddLayoutToList(LYT_Layout layout)
        {
            if (layout == null) return;
            int i = FindLayoutInList(layout.Name, layout.LogicalPath);
            if (i == -1) m_layouts.Add(layout); else m_layouts[i] = layout;
        }

        public void AddLayoutSeqToList(LYT_LayoutSequence seq)
        {
            if (seq == null) return;
            int i = FindLayoutSeqInList(seq.Name, seq.LogicalPath);
            if (i == -1) LayoutSequenceList.Add(seq); else LayoutSequenceList[i] = seq;
        }

        public void RemoveLayoutInList(LYT_Layout layout)
        {
            if (layout != null && !m_layouts.Remove(layout)) m_layouts.RemoveAll(l => l.Name == layout.Name && l.LogicalPath == layout.LogicalPath);
        }

        public void RemoveLayoutSeqInList(LYT_LayoutSequence seq)
        {
            if (seq != null && !LayoutSequenceList.Remove(seq)) LayoutSequenceList.RemoveAll(s => s.Name == seq.Name && s.LogicalPath == seq.LogicalPath);
        }

        /// <summary>The index in LayoutSequenceList of an open sequence that shows the layout; -1 when none does.</summary>
        public int IsInActiveLytSeq(string name, LYT_LogicalPath path)
        {
            return LayoutSequenceList.FindIndex(s => s.LayoutSeqElemList.Any(e => e.LayoutName == name && e.LogicalPath == path));
        }

        // ---- renaming and moving ------------------------------------------------------------------------------------

        /// <summary>The files below a folder (all levels), as active-layout records (name, folder path, type, id).</summary>
        public Collection<ActiveLayout> GetFiles(LYT_LogicalPath folder)
        {
            Collection<ActiveLayout> result = new Collection<ActiveLayout>();
            if (LYT_LogicalPath.IsNullOrEmpty(folder)) return result;
            foreach (var f in m_dir.Files(-1, folder))
            {
                string root; int id;
                m_dir.GetSSGOpaqueDataID(f.Key, f.Value, out root, out id);
                result.Add(new ActiveLayout { Name = f.Key, SavedName = f.Key, LogicalPath = f.Value, Type = m_dir.TypeOfFile(f.Key, f.Value), OpqDataId = id });
            }
            return result;
        }

        /// <summary>A copy of the path with the folder oldName (below the root) named newName.</summary>
        public LYT_LogicalPath RenameInPath(string oldName, LYT_LogicalPath path, string newName)
        {
            if (path == null) return null;
            LYT_LogicalPath result = new LYT_LogicalPath();
            bool done = false;
            for (int i = 0; i < path.Count; i++)
            {
                string n = path.GetPathPartAt(i).Name;
                if (!done && i > 0 && n == oldName) { n = newName; done = true; }
                result.AppendPathPart(new LYT_InvariantLogicalPathPart(n));
            }
            return result;
        }

        public void RenameFile(string oldName, LYT_LogicalPath path, string newName, int type)
        {
            if (!m_dir.Rename(oldName, path, newName, false)) return;
            foreach (LYT_Layout l in m_layouts.Where(l => l.Name == oldName && l.LogicalPath == path)) l.Name = newName;
            foreach (LYT_LayoutSequence s in LayoutSequenceList.Where(s => s.Name == oldName && s.LogicalPath == path)) s.Name = newName;
        }

        public void MoveFile(string name, LYT_LogicalPath src, LYT_LogicalPath dest, int type)
        {
            m_dir.CopyMoveFile(name, src, dest, true);
            if (m_dir.TypeOfFile(name, dest) == -1) return;
            foreach (LYT_Layout l in m_layouts.Where(l => l.Name == name && l.LogicalPath == src)) l.LogicalPath = dest.Clone();
            foreach (LYT_LayoutSequence s in LayoutSequenceList.Where(s => s.Name == name && s.LogicalPath == src)) s.LogicalPath = dest.Clone();
        }

        /// <summary>Renames a folder; gives the open layouts and sequences below it (with their old paths), which now have the new path.</summary>
        public Collection<ActiveLayout> RenameFolder(string oldName, LYT_LogicalPath parent, string newName)
        {
            if (!m_dir.Rename(oldName, parent, newName, true)) return new Collection<ActiveLayout>();
            return Repath(LYT_LogicalPathBuilder.Combine(parent, new LYT_InvariantLogicalPathPart(oldName)),
                          LYT_LogicalPathBuilder.Combine(parent, new LYT_InvariantLogicalPathPart(newName)));
        }

        /// <summary>
        /// Gives the open layouts and sequences below the folder name of src (with their old paths) and, when there
        /// are any, moves the folder into dest and gives them their new paths.
        /// </summary>
        public Collection<ActiveLayout> MoveFolder(string name, LYT_LogicalPath src, LYT_LogicalPath dest)
        {
            LYT_LogicalPath from = LYT_LogicalPathBuilder.Combine(src, new LYT_InvariantLogicalPathPart(name));
            LYT_LogicalPath to = LYT_LogicalPathBuilder.Combine(dest, new LYT_InvariantLogicalPathPart(name));
            bool inUse = m_layouts.Any(l => from.IsPrefixOf(l.LogicalPath)) || LayoutSequenceList.Any(s => from.IsPrefixOf(s.LogicalPath));
            if (!inUse)
            {
                RepathSequences(from, to);
                return new Collection<ActiveLayout>();
            }
            m_dir.CopyMoveFolder(name, src, dest, true);
            return m_dir.TraverseLogicalPath(to) == null ? new Collection<ActiveLayout>() : Repath(from, to);
        }

        private static LYT_LogicalPath Rebase(LYT_LogicalPath p, LYT_LogicalPath from, LYT_LogicalPath to) { return LYT_LogicalPathBuilder.Combine(to, p.SubLogicalPath(from.Count)); }

        private Collection<ActiveLayout> Repath(LYT_LogicalPath from, LYT_LogicalPath to)
        {
            Collection<ActiveLayout> moved = new Collection<ActiveLayout>();
            foreach (LYT_Layout l in m_layouts.Where(l => from.IsPrefixOf(l.LogicalPath)))
            {
                moved.Add(new ActiveLayout { Name = l.Name, SavedName = l.Name, LogicalPath = l.LogicalPath.Clone(), Type = (int)ReceivedViewerLayoutListItemType.LAYOUT, Layout = l });
                l.LogicalPath = Rebase(l.LogicalPath, from, to);
            }
            foreach (LYT_LayoutSequence s in LayoutSequenceList.Where(s => from.IsPrefixOf(s.LogicalPath)))
            {
                moved.Add(new ActiveLayout { Name = s.Name, SavedName = s.Name, LogicalPath = s.LogicalPath.Clone(), Type = (int)ReceivedViewerLayoutListItemType.LAYOUT_SEQ });
                s.LogicalPath = Rebase(s.LogicalPath, from, to);
            }
            RepathSequences(from, to);
            return moved;
        }

        /// <summary>Points the elements of open and stored sequences at layouts below folder from to the folder to.</summary>
        private void RepathSequences(LYT_LogicalPath from, LYT_LogicalPath to)
        {
            foreach (LYT_LayoutSequence s in LayoutSequenceList)
                foreach (LYT_LayoutSeqElement e in s.LayoutSeqElemList.Where(e => from.IsPrefixOf(e.LogicalPath))) e.LogicalPath = Rebase(e.LogicalPath, from, to);
            foreach (var f in m_dir.Files(LYT_Xml.TypeSequence))
            {
                LYT_LayoutSequence s = GetLayoutSeqInfo(f.Key, f.Value);
                if (s == null || !s.LayoutSeqElemList.Any(e => from.IsPrefixOf(e.LogicalPath))) continue;
                foreach (LYT_LayoutSeqElement e in s.LayoutSeqElemList.Where(e => from.IsPrefixOf(e.LogicalPath))) e.LogicalPath = Rebase(e.LogicalPath, from, to);
                int id, version;
                m_dir.SaveItem(s.Name, s.LogicalPath, LYT_Xml.TypeSequence, LYT_Xml.Write(s), out id, out version);
            }
        }

        /// <summary>
        /// Points every element (of open and stored sequences) that shows the layout with directory id oldId under the
        /// root at the layout's new name, path and id. False when a stored sequence could not be written.
        /// </summary>
        public bool UpdateAllLytSeq(string name, LYT_LogicalPath path, int oldId, string root, int newId)
        {
            Func<LYT_LayoutSeqElement, bool> match = e => e.OpqDataId == oldId && oldId != -1 && e.LogicalPath.GetRootName() == root;
            Action<LYT_LayoutSeqElement> update = e => { e.LayoutName = name; e.LogicalPath = path.Clone(); e.OpqDataId = newId; };
            if (path == null) return false;
            foreach (LYT_LayoutSequence s in LayoutSequenceList) foreach (LYT_LayoutSeqElement e in s.LayoutSeqElemList.Where(match)) update(e);
            bool ok = true;
            foreach (var f in m_dir.Files(LYT_Xml.TypeSequence))
            {
                LYT_LayoutSequence s = GetLayoutSeqInfo(f.Key, f.Value);
                if (s == null || !s.LayoutSeqElemList.Any(match)) continue;
                foreach (LYT_LayoutSeqElement e in s.LayoutSeqElemList.Where(match).ToList()) update(e);
                int id, version;
                ok &= m_dir.SaveItem(s.Name, s.LogicalPath, LYT_Xml.TypeSequence, LYT_Xml.Write(s), out id, out version);
            }
            return ok;
        }
    }
}
