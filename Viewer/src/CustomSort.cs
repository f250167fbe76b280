/*
 * Stores a child-node query and a direction, then Compare reads each record's matching child as an
 * int and returns -1, 0 or 1, flipping the sign for descending so callers need no separate reverse
 * step.
 */
using System.Collections;
using System.ComponentModel;
using System.Xml;
namespace Viewer
{
    internal class CustomSort : System.Collections.IComparer
    {
        private ListSortDirection m_direction;
        private string m_header;
        public CustomSort(string header,ListSortDirection direction)
        {
            SortDirection = direction;
            Header = header;
        }
        /// <summary>
        /// Both arguments must be XmlElements with a child matching Header, because the element and
        /// node are used without null checks.
        /// </summary>
        public int Compare(object A, object B)
        {
            XmlElement ele1 = A as XmlElement;
            XmlNode node1 = ele1.SelectSingleNode(Header);
            XmlElement ele2 = B as XmlElement;
            XmlNode node2 = ele2.SelectSingleNode(Header);
            int value1;
            int.TryParse(node1.InnerText, out value1);
            int value2;
            int.TryParse(node2.InnerText, out value2);
            // Equal values return 0 in either direction, so Descending only swaps the unequal
            // cases.
            if (value1 == value2)
            {
                return 0;
            }
            else if (value1 > value2)
            {
                if (SortDirection == ListSortDirection.Descending)
                    return -1;
                else
                    return 1;
            }
            else
            {
                // For values 3 and 7, Ascending returns -1 and Descending returns 1, so 7 comes
                // first.
                if (SortDirection == ListSortDirection.Descending)
                    return 1;
                else
                    return -1;
            }
        }
        public ListSortDirection SortDirection
        {
            get
            {
                return m_direction;
            }
            set
            {
                m_direction = value;
            }
        }
        /// <summary>
        /// Header is passed to SelectSingleNode as an XPath expression.
        /// </summary>
        public string Header
        {
            get
            {
                return m_header;
            }
            set
            {
                m_header = value;
            }
        }
    }
}
