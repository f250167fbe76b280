/*
 * Holds one special-day schedule: an id, a name, a list of dates and a list of recording schedule
 * items. Both lists start null; the first Add call creates them, or SetDateList and
 * SetScheduleItemList replace them with the caller's own list object. The date list is re-sorted
 * after every addition so it stays ascending. Ordering compares names through CompareTo, while
 * Equals, == and != go by reference identity.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace Viewer
{
    ///
    /// This class is responsible for managing the
    /// data elements in the Special day schedule
    ///
    public class SpecialObject : IComparable
    {
        #region Private Members Variables

        private string m_specialId;
        private string m_specialName;
        /// <summary>
        /// Holds boxed DateTime values only; Sort and the casts in IsDateInSpecialSched depend on
        /// that.
        /// </summary>
        private ArrayList m_dateList;
        /// <summary>
        /// Null until SetScheduleItemList or the first AddScheduleItemToList call.
        /// </summary>
        private Collection<RecordingScheduleItem> m_schedItemList;

        #endregion

        #region Public Properties

        ///
        /// This property represnets the Special Id.
        ///
        public String SpecialId
        {
            get { return m_specialId; }
            set { m_specialId = value;}
        }


        ///
        /// This property represnets the Special name.
        ///
        public String SpecialName
        {
            get { return m_specialName; }
            set { m_specialName = value; }
        }

        ///
        /// This property represents the date list
        ///
        public ArrayList DateList
        {
            // Returns the live list, or null if no date has been set or added; changes made
            // through it skip the sorting that AddDateToList does.
            get { return m_dateList; }
        }

        ///
        /// This property represents the Scheduling list
        ///
        public Collection<RecordingScheduleItem> SchedItemList
        {
            get { return m_schedItemList; }
        }


        #endregion

        #region Public Methods
        
        ///
        /// This method will sort the SpecialObjects
        /// based on Special names passed to it.
        ///
        /// 
        public int CompareTo(object obj)
        {
            // Any argument that is not a SpecialObject, null included, gives -1. Names compare
            // with string.CompareTo, which is case-sensitive and culture-aware, and a null name on
            // this instance throws.
            SpecialObject rhs = obj as SpecialObject;
            if (null != rhs)
                return m_specialName.CompareTo(rhs.SpecialName);
            else
                return -1;
        }

        ///
        /// This method is responsible for setting
        /// the schedule item list for the Special schedule
        ///
        /// Scheduling list having special scheduling information
       
        public void SetScheduleItemList(Collection<RecordingScheduleItem> schedList)
        {
            // Keeps the reference, so later adds and deletes change the caller's collection;
            // passing null returns to the lazy-creation state.
            m_schedItemList = schedList;
        }

        ///
        /// This method is responsible for setting
        /// the date list for the Special schedule
        ///
        /// Scheduling list having date information
        public void SetDateList(ArrayList dateList)
        {
            m_dateList = dateList;
        }

        ///
        /// This method is responsible for adding a schedule item to the scheduling list
        ///
        /// Scheduling entity
        public void AddScheduleItemToList(RecordingScheduleItem schedItem)
        {
            // The list is created on the first call even when the item is null; null items
            // themselves are ignored.
            if (null == m_schedItemList)
                m_schedItemList = new Collection<RecordingScheduleItem>();
            
            if (null != schedItem)
                m_schedItemList.Add(schedItem);

        }

        ///
        /// This method is responsible for deleting a schedule item from the scheduling list
        ///
        /// Scheduling entity
        public void DeleteScheduleItemFromList(RecordingScheduleItem schedItem)
        {
            // Collection.Remove drops only the first occurrence; nothing happens when the list or
            // the item is null.
            if ((null != m_schedItemList) && (null != schedItem))
                m_schedItemList.Remove(schedItem);
        }

        ///
        /// This method is responsible for adding a date to the date list
        ///
        /// Date entity
        public void AddDateToList(DateTime date)
        {
            if (null == m_dateList)
                m_dateList = new System.Collections.ArrayList();
            
            // Duplicates are not rejected; IsDateInSpecialSched tells whether the date is already
            // present.
            m_dateList.Add(date);
            // Sorting after each add keeps the dates ascending; a date earlier than all the others
            // moves to index 0.
            m_dateList.Sort();
        }

        ///
        /// This method is responsible for deleting a date from the date list
        ///
        /// Date entity
        public void DeleteDateFromList(DateTime date)
        {
            if (null != m_dateList)
            {
                // ArrayList.Remove compares with Equals, so a DateTime with the same ticks is
                // found even though it is a different box; only the first copy is removed.
                m_dateList.Remove(date);
            }
        }

        ///
        /// Determines whether the given date is already included in the special sched
        ///
        /// Date to validate
        /// True if date exists in the special sched, otherwise false
        public bool IsDateInSpecialSched(DateTime date)
        {
            if (null != m_dateList)
            {
                DateTime dt = new DateTime();
                for (int i = 0; i < m_dateList.Count; i++)
                {
                    dt = (System.DateTime)m_dateList[i];
                    // DateTime.Equals compares ticks, so the same day at midnight and at noon do
                    // not match; the time parts must be identical.
                    if (dt.Equals(date))
                        return true;
                }
               
            }
            
            return false;

        }

        ///
        /// Determines whether this instance and a specified object
        /// are the same instance.
        /// 
        /// A SpecialObject or null.
        /// true if obj is this same instance; otherwise, false.
        public override bool Equals(object obj)
        {
            // Reference equality from object: two instances with the same id and name are not
            // equal.
            return base.Equals(obj);
        }

        ///
        /// Returns the hash code for this instance.
        /// 
        /// A 32-bit signed integer hash code.
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        ///
        /// getting a value indicating whether two instances of Special Object are not equal. 
        ///
        /// first instance of Special Object to compare
        /// second instance of Special Object to compare
        /// true if SpecialObject objects are not equal; otherwise, false.
        public static bool operator != (SpecialObject obj1, SpecialObject obj2)
        {
            // Two nulls are equal and a null against a non-null is unequal; otherwise the result
            // follows Equals, that is, reference identity.
            if ((object.Equals(obj1, null)) && (object.Equals(obj2, null)))
                return false;
            else if ((!object.Equals(obj1, null)) && (!object.Equals(obj2, null)))
            {
                if (!obj1.Equals(obj2))
                    return true;
                else
                    return false;

            }
            else
                return true;
            
        }

        ///
        /// getting a value indicating whether the first instance of Special Object is less than the second instance. 
        ///
        /// first instance of Special Object to compare
        /// second instance of Special Object to compare
        /// true if the value of obj1 is less than obj2; otherwise, false. 
        public static bool operator < (SpecialObject obj1, SpecialObject obj2)
        {
            // Throws NullReferenceException if obj1 is null; a null obj2 makes CompareTo return
            // -1, so obj1 < null is true.
            if (obj1.CompareTo(obj2) < 0)
                return true;
            else
                return false;
        }
        

        ///
        /// getting a value indicating whether two instances of Special Object are equal. 
        ///
        /// first instance of Special Object to compare
        /// second instance of Special Object to compare
        /// true if SpecialObject objects are equal; otherwise, false.
        public static bool operator ==(SpecialObject obj1, SpecialObject obj2)
        {

            if ((object.Equals(obj1, null)) && (object.Equals(obj2, null)))
                return true;
            else if ((!object.Equals(obj1, null)) && (!object.Equals(obj2, null)))
            {
                // object.Equals calls obj1.Equals, which is reference identity, so for non-null
                // operands this matches ReferenceEquals.
                if (object.Equals(obj1, obj2))
                    return true;
                else
                    return false;
            }
            else
                return false;
        }


        ///
        /// getting a value indicating whether the first instance of Special Object is greater than the second instance. 
        ///
        /// first instance of Special Object to compare
        /// second instance of Special Object to compare
        /// true if the value of obj1is greater than obj2; otherwise, false. 
        public static bool operator > (SpecialObject obj1, SpecialObject obj2)
        {
            // As with <, obj1 must not be null; comparing against a null obj2 gives false because
            // CompareTo returns -1.
            if (obj1.CompareTo(obj2) > 0)
                return true;
            else
                return false;
        }

        #endregion
	


    }
}
