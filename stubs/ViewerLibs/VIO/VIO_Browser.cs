// Replaces the missing viewer IO library (namespace VIO), browsing part: a cursor over the layout directory of
// VIO_DirectoryMngr (the Viewer builds its layout menus with it), and stream helpers.
using System.IO;
using System.Xml;

namespace VIO
{
    public static class VIO_ViewerIOUtilities
    {
        /// <summary>The application's layout directory.</summary>
        public static VIO_DirectoryMngr DirMngr { get; set; }

        /// <summary>Copies the rest of a stream into memory (positioned at its end); null for no stream.</summary>
        public static MemoryStream ConvertStreamToMemStream(Stream stream)
        {
            if (stream == null) return null;
            MemoryStream mem = new MemoryStream();
            stream.CopyTo(mem);
            return mem;
        }
    }

    /// <summary>
    /// A cursor over the directory: SetRoot puts it above the roots, DownOneLevel on the first item of the current
    /// folder, MoveToNext on the next item of the same folder, UpOneLevel back on the folder. A move that is not
    /// possible returns false and leaves the cursor where it is.
    /// </summary>
    public class VIO_Browser
    {
        private XmlNode m_cur;

        public VIO_Browser() { SetRoot(); }

        private static XmlDocument Doc { get { return VIO_ViewerIOUtilities.DirMngr == null ? null : VIO_ViewerIOUtilities.DirMngr.DirectoryList; } }

        public void SetRoot() { m_cur = Doc == null ? null : Doc.DocumentElement; }

        public bool DownOneLevel()
        {
            XmlElement list = VIO_DirectoryMngr.ListOf(m_cur);
            XmlNode first = list == null ? null : list.FirstChild;
            while (first != null && !(first is XmlElement)) first = first.NextSibling;
            if (first == null) return false;
            m_cur = first;
            return true;
        }

        public bool MoveToNext()
        {
            XmlNode next = m_cur == null ? null : m_cur.NextSibling;
            while (next != null && !(next is XmlElement)) next = next.NextSibling;
            if (next == null || m_cur == Doc.DocumentElement) return false;
            m_cur = next;
            return true;
        }

        public void UpOneLevel()
        {
            if (m_cur != null && m_cur.ParentNode != null && m_cur.ParentNode.ParentNode is XmlElement) m_cur = m_cur.ParentNode.ParentNode;
        }

        public string GetName() { return VIO_DirectoryMngr.NameOf(m_cur); }
        public bool IsFolder() { return VIO_DirectoryMngr.IsFolder(m_cur); }
        /// <summary>0 layout, 1 dynamic layout, 2 sequence; -1 for a folder.</summary>
        public int GetFileType() { return IsFolder() || m_cur == null ? -1 : VIO_DirectoryMngr.IntOf(m_cur, "Type"); }
        public string GetId() { return IsFolder() || m_cur == null ? string.Empty : VIO_DirectoryMngr.IntOf(m_cur, "Id").ToString(); }
    }
}
