using System;
using System.Collections;
using System.Collections.Generic;

namespace Viewer
{
    /// <summary>
    /// This comparer class is used when searching or sorting the List&lt;EventItem&gt;.  The sort is
    /// done based on the timestamp value in the event.  
    /// </summary>
    public class EventItemSortComparer : IComparer<EventItem>
    {
        /// <summary>
        /// This function will be called when an EventItem needs to be searched in the master list. The sorting order is based on
        /// the UTC timestamp of the events. The compared order will be returned &gt;0 – X is later than Y i.e toSearch is later than listItem; 
        /// 0 – X is the same as Y ;&lt;0 – X is earlier than Y i.e toSearch is earlier than listItem.
        /// </summary>
        /// <param name="toSearch">EventItem object to search in listItem argument</param>
        /// <param name="listItem">EventItem object which this function needs to compare with toSearch argument</param>
        /// <returns>The compared order. &gt;0 – X is later than Y i.e toSearch is later than listItem; 
        /// 0 – X is the same as Y;&lt;0 – X is earlier than Y i.e toSearch is earlier than listItem</returns>
        public int Compare(EventItem toSearch, EventItem listItem)
        {
            // Only the timestamps are compared, so two different events at the same instant
            // compare equal and a binary search may land on either of them.
            int returnVal = toSearch.UtcTimeStamp.CompareTo(listItem.UtcTimeStamp);
            return returnVal;
        }
    }
}
