using System;
using System.Collections;
using System.Collections.Generic;

namespace Viewer
{
    /// <summary>
    /// This comparer class is used when a new EventItem is being inserted into the List&lt;EventItem&gt;.  The sort is
    /// done based on the pixelized timestamp value in the event.  
    /// </summary>
    public class EventItemInsertPixelComparer : IComparer<EventItem>
    {
        private ConvertTimeToPixelDelegate m_timeToPixHandler;

        /// <summary>
        /// This constructor method takes in a function pointer as argument which when invoked returns a converted value(in pixels)
        /// of a given timestamp argument.
        /// </summary>
        /// <param name="timeToPixHandler">Function pointer to a method which when invoked returns an events timestamp
        /// value converted into corresponding pixel value
        /// </param>
        public EventItemInsertPixelComparer(ConvertTimeToPixelDelegate timeToPixHandler)
        {
            m_timeToPixHandler = timeToPixHandler;
        }

        /// <summary>
        /// This function will be called when an EventItem needs to be inserted into the master list. The sorting order 
        /// is based on the pixel positions of the event timestamps. The compared order will be returned. So  &gt;0 – X is later than Y i.e 
        /// toInsert is later than listItem; 0 – X is the same as Y ;&lt;0 – X is earlier than Y i.e toInsert is 
        /// earlier than listItem.
        /// </summary>
        /// <param name="toInsert">EventItem object to search in listItem argument</param>
        /// <param name="listItem">EventItem object which this function needs to compare with toInsert argument</param>
        /// <returns>The compared order based on the timestamp of the events. &gt;0 – X is later than Y i.e 
        /// toInsert is later than listItem; 0 – X is the same as Y ; &lt;0 – X is earlier than Y i.e toInsert 
        /// is earlier than listItem
        /// </returns>
        public int Compare(EventItem toInsert, EventItem listItem)
        {
            // The pixel values are truncated to int, so events that fall within the same whole
            // pixel compare equal. For example, 10.2 and 10.9 both become 10. The result depends
            // on the zoom level when the handler is called.
            int toInsertPixVal = (int)m_timeToPixHandler( toInsert.UtcTimeStamp );
            int listItemPixVal = (int)m_timeToPixHandler( listItem.UtcTimeStamp );
            return toInsertPixVal.CompareTo( listItemPixVal );
        }
    }
}
