using System;
using System.Collections;
using System.Collections.Generic;

namespace Viewer
{
    /// <summary>
    /// This comparer class is used when a new EventItem is being inserted into the List&lt;EventItem&gt; as a new entry .  
    /// The sort is done based on the timestamp value in the event and type of event
    /// </summary>
    public class EventItemInsertComparer : IComparer<EventItem>
    {

        /// <summary>
        /// This function will be called when an EventItem ( actually a newly inserted EventItem ) needs to be inserted into the 
        /// master list. The compared order will be returned &gt;0 – X is later than Y i.e toInsert is later than listItem;
        /// 0 – X is the same as Y ;&lt;0 – X is earlier than Y i.e toInsert is earlier than listItem.
        /// When the timestamps are the same, type, state, priority and event specific data are compared in that order, so
        /// 0 is returned only if all of them are also the same.
        /// </summary>
        /// <param name="toInsert">EventItem object to be compared with/inserted into the argument listItem master list</param>
        /// <param name="listItem">EventItem object which this function will compare with toInsert argument</param>
        /// <returns>The compared order based on the timestamp of the events.&gt;0 – X is later than Y i.e toInsert is later than
        /// listItem; 0 – X is the same as Y ; &lt;0 – X is earlier than Y i.e toInsert is earlier than listItem
        /// </returns>
        public int Compare(EventItem toInsert, EventItem listItem)
        {
            // When the timestamps differ, this result alone sets the order.
            int returnVal = toInsert.UtcTimeStamp.CompareTo(listItem.UtcTimeStamp);
            if (returnVal == 0)
            {
                // With equal timestamps an item counts as a duplicate only if all four fields
                // match, so a binary search then returns its index and the caller can tell it is
                // already present. Distinct events at the same instant are ordered by these
                // fields, so the order stays consistent for the binary search.
                returnVal = toInsert.Type.CompareTo(listItem.Type);
                if (returnVal == 0)
                    returnVal = toInsert.State.CompareTo(listItem.State);
                if (returnVal == 0)
                    returnVal = toInsert.Priority.CompareTo(listItem.Priority);
                if (returnVal == 0)
                    returnVal = string.CompareOrdinal(toInsert.EventSpecificData, listItem.EventSpecificData);
            }
            return returnVal;
        }
    }
}
