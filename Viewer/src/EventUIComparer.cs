namespace Viewer
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Compares event items by their timestamps.
    /// </summary> 
    public class EventUIComparer : System.Collections.Generic.IComparer<EventItem>
    {        
        /// <summary>
        /// Compares each item in Alarm List and Alarm Log and returns
        /// an integer indicating the difference in timestamps between items.
        /// </summary>
        /// <param Name="toInsert">the event to be inserted into the Q </param>
        /// <param Name="listItem">the Q into which event is to be inserted </param>
        /// <returns> an integer indicating the difference between timestamps</returns>
        public int Compare(EventItem toInsert, EventItem listItem)
        {
            // Orders by TimeStamp ascending. Only the sign of the result is meaningful, not the
            // size of a time difference, and equal timestamps compare as 0.
            return toInsert.TimeStamp.CompareTo(listItem.TimeStamp);
        }
    }
}
