using System.Collections.Generic;
using EVT;

namespace Viewer
{
    /// <summary>
    /// This comparer class is used when a new gap is being inserted into the List&lt;DateTimeRange&gt;. 
    /// The sort is done based on the lower limit "Start" values.  
    /// </summary>
    public class RangeStartInsertComparer : IComparer<DateTimeRange>
    {
        /// <summary>
        /// This function will be called when an DateTimeRange, listItem, is compared to a newly inserted 
        /// instance, toInsert, during a binary search of the master list. The sorting order is based on 
        /// the lower range Start value of the DateTimeRange base on its chronological order
        /// </summary>
        /// <param name="listItem">
        /// DateTimeRange member of the master list which will be compared with newly inserted range
        /// </param>
        /// <param name="toInsert">
        /// Newly inserted DateTimeRange instance that will be compared with the listItem to determine
        /// the correct index to insert at
        /// </param>
        /// <returns>
        /// Indicates chronological order:
        /// 0 - toInsert starts within listItem.
        /// &gt;0 - listItem is later than toInsert
        /// &lt;0 - listItem is earlier than toInsert
        /// </returns>
        public int Compare(DateTimeRange listItem, DateTimeRange toInsert)
        {
            // A range whose start lies inside listItem, ends included, is treated as a match. A
            // binary search then returns that overlapped range's index rather than a complement.
            if ((toInsert.Start >= listItem.Start) && (toInsert.Start <= listItem.End))
            {
                //  Equal. The start of the new range lies within the current range, so the end of the range is not checked.
                return 0;
            }
            else if (toInsert.Start < listItem.Start)
            {
                //  listItem.*.* > toInsert.*.*
                return 1;
            }
            else if ((toInsert.Start > listItem.Start) && (toInsert.Start > listItem.End))
            {
                //  listItem.*.* < toInsert.*.*
                return -1;
            }
            else
            {
                //  Can not compare with each other, so treat as it is greater than.
                return 1;       //  listItem.*.* is later than toInsert.*.*
            }
        }
    }
}
