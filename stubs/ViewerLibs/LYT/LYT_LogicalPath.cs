// Replaces the missing layout library (namespace LYT), logical-path part: the place of a layout, sequence or folder
// in the layout directory kept by VIO_DirectoryMngr, as a list of names starting at its root (a group id, or
// "Personal" followed by "user/groupId").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace LYT
{
    /// <summary>One name of a logical path.</summary>
    public class LYT_LogicalPathPart
    {
        public LYT_LogicalPathPart(string name) { Name = name ?? string.Empty; }
        public string Name { get; private set; }
        public override string ToString() { return Name; }
    }

    /// <summary>A part whose name is stored as is (not translated for display).</summary>
    public class LYT_InvariantLogicalPathPart : LYT_LogicalPathPart
    {
        public LYT_InvariantLogicalPathPart(string name) : base(name) { }
    }

    public class LYT_LogicalPath
    {
        private readonly List<LYT_LogicalPathPart> m_parts = new List<LYT_LogicalPathPart>();

        public LYT_LogicalPath() { }
        public LYT_LogicalPath(params LYT_LogicalPathPart[] parts) { AppendPathPart(parts); }

        public int Count { get { return m_parts.Count; } }
        public bool Empty { get { return m_parts.Count == 0; } }
        internal IEnumerable<string> Names { get { return m_parts.Select(p => p.Name); } }

        /// <summary>The root of the path (group id or "Personal"); empty for an empty path.</summary>
        public string GetRootName() { return m_parts.Count > 0 ? m_parts[0].Name : string.Empty; }

        public void AppendPathPart(LYT_LogicalPathPart part) { if (part != null) m_parts.Add(part); }
        public void AppendPathPart(params LYT_LogicalPathPart[] parts) { if (parts != null) foreach (var p in parts) AppendPathPart(p); }
        public void InsertPathPartAt(int index, LYT_LogicalPathPart part) { if (part != null) m_parts.Insert(index, part); }
        public LYT_LogicalPathPart GetPathPartAt(int index) { return m_parts[index]; }

        /// <summary>The parts from index start on.</summary>
        public LYT_LogicalPath SubLogicalPath(int start)
        {
            return new LYT_LogicalPath(m_parts.Skip(Math.Max(0, start)).ToArray());
        }

        public LYT_LogicalPath Clone() { return new LYT_LogicalPath(m_parts.ToArray()); }

        /// <summary>Where other occurs as a run of parts in this path; -1 when it does not.</summary>
        public int IndexOf(LYT_LogicalPath other)
        {
            if (IsNullOrEmpty(other)) return -1;
            for (int i = 0; i + other.Count <= Count; i++)
                if (Enumerable.Range(0, other.Count).All(j => m_parts[i + j].Name == other.m_parts[j].Name)) return i;
            return -1;
        }

        /// <summary>True when this path is prefix or equal to the other.</summary>
        internal bool IsPrefixOf(LYT_LogicalPath other) { return Empty || (!ReferenceEquals(other, null) && other.IndexOf(this) == 0); }

        public static bool IsNullOrEmpty(LYT_LogicalPath path) { return ReferenceEquals(path, null) || path.Count == 0; }

        public static bool IsEqual(LYT_LogicalPath a, LYT_LogicalPath b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.Names.SequenceEqual(b.Names, StringComparer.Ordinal);
        }

        public static bool operator ==(LYT_LogicalPath a, LYT_LogicalPath b) { return IsEqual(a, b); }
        public static bool operator !=(LYT_LogicalPath a, LYT_LogicalPath b) { return !IsEqual(a, b); }
        public override bool Equals(object obj) { return IsEqual(this, obj as LYT_LogicalPath); }
        public override int GetHashCode() { return ToString().GetHashCode(); }

        /// <summary>The names joined with '/', e.g. "SSG-0001/Lobby".</summary>
        public override string ToString() { return string.Join("/", Names); }

        /// <summary>The path as XML: &lt;LogicalPath&gt;&lt;Part&gt;name&lt;/Part&gt;...&lt;/LogicalPath&gt;.</summary>
        public string ToXml()
        {
            return "<LogicalPath>" + string.Concat(Names.Select(n => "<Part>" + SecurityElement.Escape(n) + "</Part>")) + "</LogicalPath>";
        }
    }

    public static class LYT_LogicalPathBuilder
    {
        public static LYT_LogicalPath Combine(LYT_LogicalPath path, LYT_LogicalPathPart part)
        {
            LYT_LogicalPath result = path == null ? new LYT_LogicalPath() : path.Clone();
            result.AppendPathPart(part);
            return result;
        }

        public static LYT_LogicalPath Combine(LYT_LogicalPath path, LYT_LogicalPath tail)
        {
            LYT_LogicalPath result = path == null ? new LYT_LogicalPath() : path.Clone();
            if (tail != null) foreach (string n in tail.Names) result.AppendPathPart(new LYT_InvariantLogicalPathPart(n));
            return result;
        }

        public static LYT_LogicalPath CreateInvariantLogicalPath(string[] names)
        {
            LYT_LogicalPath result = new LYT_LogicalPath();
            if (names != null) foreach (string n in names) result.AppendPathPart(new LYT_InvariantLogicalPathPart(n));
            return result;
        }

        /// <summary>
        /// Splits parts that hold several folder names joined with '\' (menu tags such as "Personal\user/ssgId")
        /// and drops empty parts; "user/ssgId" stays one part.
        /// </summary>
        public static LYT_LogicalPath NormalizeLogicalPath(LYT_LogicalPath path)
        {
            if (path == null) return new LYT_LogicalPath();
            return CreateInvariantLogicalPath(path.Names.SelectMany(n => n.Split('\\')).Where(n => n.Length > 0).ToArray());
        }
    }
}
