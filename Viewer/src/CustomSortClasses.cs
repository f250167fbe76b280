/*
 * Sorts grid rows for the viewer. CustomEventSort orders EventItem objects by TimeStamp.
 * CustomColumnSort picks a comparison from the exact runtime type of the first row and from a
 * column key fixed at construction, and passes text values with the sort direction to
 * ViewerUIUtilities.CompareItems. For most columns, rows that compare equal are then ordered by a
 * key built from identifying fields (group and camera ids, host and port, or time stamp ticks).
 * Each comparer keeps only its constructor arguments and never changes them, so one instance can
 * serve many Compare calls; CustomColumnSort also reuses CustomEventSort for its TimeStamp column.
 */
using System;
using System.Collections;
using System.ComponentModel;

using VCM;

namespace Viewer
{
    /// <summary>
    /// Custom comparer for events; sorted by time stamp
    /// </summary>
    public class CustomEventSort: IComparer
    {
        /// <summary>
        /// Construct a CustomeEventSort object; initial sorting is always done chronologically
        /// </summary>
        /// <param name="direction">The sorting direction, either ascending or descending</param>
        public CustomEventSort(ListSortDirection direction)
        {
            // The direction is the only state and is read on every comparison.
            m_direction = direction;
        }
        #region IComparer Members

        /// <summary>
        /// Compare function.
        /// </summary>
        /// <param name="x">Left object to compare</param>
        /// <param name="y">Right object to compare</param>
        /// <returns>Interger representing comparison of the two objects</returns>
        public int Compare(object x, object y)
        {
            // Both arguments must be EventItem instances, because CompareEventItems reads
            // TimeStamp from each without a null check.
            EventItem leftObject = x as EventItem;
            EventItem rightObject = y as EventItem;
            return CompareEventItems(leftObject, rightObject);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// CompareEvents compares two events based on their time stamps.
        /// </summary>
        /// <param name="left">Left EventItem object to compare</param>
        /// <param name="right">Right EventItem object to compare</param>
        /// <returns>Integer representing comparison of the two objects</returns>
        int CompareEventItems(EventItem left, EventItem right)
        {
            // Ascending order is computed first and only its sign is flipped for descending. For
            // example, an event at 10:00 against one at 10:05 gives a negative result; descending
            // turns it positive, so the 10:05 event sorts first.
            int result = left.TimeStamp.CompareTo(right.TimeStamp); 

            if(m_direction == ListSortDirection.Descending)
            {
                result = -result;
            }

            return result;
        }
        #endregion

        #region Private Members
        /// <summary>
        /// The enum's default value is Ascending, and the constructor always replaces it.
        /// </summary>
        ListSortDirection m_direction = new ListSortDirection();
        #endregion
    };

    /// <summary>
    /// Custom comparer for columns
    /// </summary>
    public class CustomColumnSort: IComparer
    {
        /// <summary>
        /// Construct a CustomeColumnSort object
        /// </summary>
        /// <param name="header">Column header type string identifying the column the data will be sorted by</param>
        /// <param name="direction">The sorting direction, either ascending or descending</param>
        public CustomColumnSort(string header, ListSortDirection direction)
        {
            // m_header is tested against fixed column keys with exact, case-sensitive matching. A
            // key that no branch knows sends the pair to the fallback paths.
            m_header = header;
            m_direction = direction;
        }
        #region IComparer Members

        /// <summary>
        /// Compare function.
        /// </summary>
        /// <param name="x">Left object to compare</param>
        /// <param name="y">Right object to compare</param>
        /// <returns>Interger representing comparison of the two objects</returns>
        public int Compare(object x, object y)
        {
            // The branch is chosen by the exact runtime type of x only. Derived types do not
            // match, and y is checked only by the casts inside each branch.
            Type xType = x.GetType();
            // VCM_CameraData (resource viewer only) and VCM_FoundCameraInfo (Home page)
            if (xType == typeof(VCM.VCM_CameraData) || xType == typeof(VCM.VCM_FoundSSInfo) || xType == typeof(VCM.VCM_FoundCameraInfo))
            {
                // All three pairs of casts are tried. The first pair where both sides succeed
                // picks the comparison, tested in this order: camera data, found camera, found
                // storage server. If no pair succeeds, control leaves this block and reaches the
                // final fallback at the end of Compare.
                VCM.VCM_CameraData leftCam = x as VCM.VCM_CameraData;
                VCM.VCM_CameraData rightCam = y as VCM.VCM_CameraData;

                VCM.VCM_FoundCameraInfo leftFCI = x as VCM.VCM_FoundCameraInfo;
                VCM.VCM_FoundCameraInfo rightFCI = y as VCM.VCM_FoundCameraInfo;

                VCM.VCM_FoundSSInfo leftFSS = x as VCM.VCM_FoundSSInfo;
                VCM.VCM_FoundSSInfo rightFSS = y as VCM.VCM_FoundSSInfo;

                // compare camera info
                if (leftCam != null && rightCam != null)
                {
                    // CameraName and Host both go to CompareCameraNames, which reads m_header
                    // again to choose the field.
                    if (m_header == "CameraName" ||
                        m_header == "Host")                        
                    {
                        return CompareCameraNames(leftCam, rightCam);
                    }
                    else if (m_header == "DesiredFps" ||
                                m_header == "ActualFps" ||
                                m_header == "Receive" ||
                                m_header == "Write" ||
                                m_header == "Port")
                    {
                        // These columns hold numeric text. CompareNumeric compares them by value
                        // when both sides parse as numbers.
                        return CompareNumeric(leftCam, rightCam);
                    }
                    else
                    {
                         // Every other header comes here. Headers that CompareCameraInfo does not
                         // list compare two empty strings, followed by the id tie-break if those
                         // are reported equal.
                         return CompareCameraInfo(leftCam, rightCam);
                    }
                    
                }
                // compare Home page found camera info
                else if (leftFCI != null && rightFCI != null)
                {
                    // For a header that is not in the switch, result stays 0, so the pair goes
                    // straight to the Host and Port tie-break.
                    int result = 0;
                    switch (m_header)
                    {
                        case "CameraNameEng":
                          
                            result = ViewerUIUtilities.CompareItems(leftFCI.CameraNameEng, rightFCI.CameraNameEng, m_direction);
                            break;

                        case "CameraNameJpn":

                            result = ViewerUIUtilities.CompareItems(leftFCI.CameraNameJpn, rightFCI.CameraNameJpn, m_direction);
                            break;

                        case "Host":
                          
                            result = ViewerUIUtilities.CompareItems(leftFCI.Host, rightFCI.Host, m_direction);
                            break;

                        case "Model":                          

                            result = ViewerUIUtilities.CompareItems(leftFCI.Model, rightFCI.Model, m_direction);
                            break;

                        case "Registered":                           

                            // Registered is compared through its ToString text, not its own value.
                            result = ViewerUIUtilities.CompareItems(leftFCI.Registered.ToString(), rightFCI.Registered.ToString(), m_direction);
                            break;
                    }

                    string leftLookup = string.Empty, rightLookup = string.Empty;

                    if (result == 0)
                    {
                        // The tie-break key is Host text followed by Port text. For example, host
                        // "cam1" with port text "80" gives "cam180".
                        leftLookup = leftFCI.Host + leftFCI.Port;
                        rightLookup = rightFCI.Host + rightFCI.Port;
                        return ViewerUIUtilities.CompareItems(leftLookup, rightLookup, m_direction);
                    }
                    return result;
                }
                // compare Home page found storage server info.
                else if(leftFSS != null && rightFSS != null)
                {
                    int result = 0;
                    switch (m_header)
                    {
                        // host name may differ
                        case "Host":
                            // Host returns at once, with no further tie-break.
                            return ViewerUIUtilities.CompareItems(leftFSS.CurrentHost, rightFSS.CurrentHost, m_direction);

                        case "StorageServerGroupName":
                            result = ViewerUIUtilities.CompareItems(leftFSS.SsgName, rightFSS.SsgName, m_direction);
                            break;

                        case "StorageServerGroupLicenseKey":
                            result = ViewerUIUtilities.CompareItems(leftFSS.SsgLicenseKey, rightFSS.SsgLicenseKey, m_direction);
                            break;

                        case "StorageServerGroupConnectionState":
                            result = ViewerUIUtilities.CompareItems(leftFSS.ConnectionState, rightFSS.ConnectionState, m_direction);
                            break;
                    }

                    // For the other listed headers, and for any unknown header where result is
                    // still 0, CurrentHost decides the order.
                    if (result == 0)
                    {
                        return ViewerUIUtilities.CompareItems(leftFSS.CurrentHost, rightFSS.CurrentHost, m_direction);
                    }
                    return result;
                }
            }
            // compare storage server objetc
            else if(x.GetType() == typeof(VCM.VCM_StorageServerData))
            {   
                VCM.VCM_StorageServerData leftObject = x as VCM.VCM_StorageServerData;
                VCM.VCM_StorageServerData rightObject = y as VCM.VCM_StorageServerData;
                if (leftObject != null && rightObject != null)
                {
                    // A header outside both lists, or a y of another type, leaves this branch and
                    // reaches the final fallback.
                    if (m_header == "Host" || m_header == "Role" || m_header == "Group" || m_header == "Status")
                    {
                        return CompareStorageServerNames(leftObject, rightObject);
                    }
                    else if (m_header == "CPUUsage" ||
                            m_header == "TotalRecordingBitRate" ||
                            m_header == "TotalPlaybackBitRate" ||
                            m_header == "CamerasAllocated" ||
                            m_header == "MemUsage" ||
                            m_header == "AvailableDiskSpace" ||
                            m_header == "TotalEventCount")
                    {
                        return CompareNumeric(leftObject, rightObject);
                    }
                }
            }
            else if(x.GetType() == typeof(VCM.VCM_UserData))
            {
                // compare User data
                VCM.VCM_UserData leftObject = x as VCM.VCM_UserData;
                VCM.VCM_UserData rightObject = y as VCM.VCM_UserData;
                if (leftObject != null && rightObject != null)
                {
                    // If y is not a VCM_UserData, rightObject is null and the pair reaches the
                    // final fallback instead.
                    return CompareUserNames(leftObject, rightObject);
                }
            }
            else if(x.GetType() == typeof(VCM.VCM_TagData))
            {
                // These are direct casts, so y must also be a VCM_TagData; a y of another type
                // makes the cast throw InvalidCastException.
                VCM.VCM_TagData leftTag = (VCM.VCM_TagData)x; 
                VCM.VCM_TagData rightTag = (VCM.VCM_TagData)y;
                return CompareTagData(leftTag, rightTag);
            }            
            else if (x.GetType() == typeof(EventItem))
            {
                // y must also be an EventItem. Each if below may set leftString and rightString. A
                // header that sets neither leaves both empty, and they still reach the shared
                // comparison at the end.
                int result = 0;
                EventItem leftEvent = x as EventItem;
                EventItem rightEvent = y as EventItem;

                string leftString = string.Empty;
                string rightString = string.Empty;
                
                if (m_header == "CameraName")
                {
                    // CameraName has its own tie-break inside CompareCameraNames and returns
                    // without using the shared block below.
                    return CompareCameraNames(leftEvent, rightEvent);
                }
                if (m_header == "SsgName")
                {
                    leftString = leftEvent.SsgName;
                    rightString = rightEvent.SsgName;
                }

                if (m_header == "Tag")
                {
                    leftString = leftEvent.Tag;
                    rightString = rightEvent.Tag;
                }

                if (m_header == "IsAcknowledged")
                {
                    // IsAcknowledged is compared as its ToString text.
                    leftString = leftEvent.IsAcknowledged.ToString();
                    rightString = rightEvent.IsAcknowledged.ToString();
                }
                
                if (m_header == "EventDescription")
                {
                    leftString = leftEvent.EventDescription;
                    rightString = rightEvent.EventDescription;
                }

                if (m_header == "EventPriorityRank")
                {
                    // compare priority rank first, based on direction; if equal,
                    // secondarily compare based on CameraName. 
                    if(m_direction == ListSortDirection.Ascending)
                    {
                        // Direction is applied by swapping the operands. For example, ranks 1 and
                        // 3 in ascending order give a negative result, so rank 1 sorts first; in
                        // descending order the result is positive, so rank 3 sorts first.
                        result = leftEvent.EventPriorityRank.CompareTo(rightEvent.EventPriorityRank);
                    }
                    else
                    {
                        result = rightEvent.EventPriorityRank.CompareTo(leftEvent.EventPriorityRank);
                    }
                    if (result != 0)
                    {
                        return result;
                    }
                    // else take default action and compare CameraName.
                }

                if (m_header == "TimeStamp")
                {
                    // chronological order comparison
                    CustomEventSort customSort = new CustomEventSort(m_direction);
                    // This uses CustomEventSort so that time order, including the descending sign
                    // flip, matches the chronological comparer.
                    result = customSort.Compare(leftEvent, rightEvent);
                    if (result != 0)
                    {
                        return result;
                    }
                    // else take default action and compare CameraName.
                }

                // at this point, need to compare one of the columns in the Events DataGrid.
                if(leftString != null && rightString != null)
                {
                    // After an equal rank or an equal TimeStamp, leftString and rightString are
                    // still the empty strings set above. The comparison here then works on two
                    // empty strings, and if CompareItems reports them equal, the ticks-and-ids key
                    // below decides.
                    result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
                    if (result == 0)
                    {
                        // The tie-break key is the TimeStamp ticks as text, followed by SsgId and
                        // CamId, compared as text. Two events at the same tick from the same group
                        // and camera produce identical keys.
                        leftString = leftEvent.TimeStamp.Ticks.ToString() + leftEvent.SsgId + leftEvent.CamId;
                        rightString = rightEvent.TimeStamp.Ticks.ToString() + rightEvent.SsgId + rightEvent.CamId;
                        return ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
                    }
                    return result;
                }
                // This is reached when the selected field, such as Tag or EventDescription, is
                // null on either side; such pairs count as equal.
                return 0;
            }

            // This is the fallback for types, headers or mixed pairs that no branch handled. It
            // returns whatever CompareItems gives for two empty strings, and no row data is used.
            return ViewerUIUtilities.CompareItems(string.Empty, string.Empty, m_direction);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Compares one text column of camera data chosen by m_header; Equals is used here, with
        /// the same exact match as ==. A null field on either side makes the pair equal with no
        /// tie-break. Equal text falls back to GroupId text followed by CamId text. A header not
        /// listed here compares two empty strings.
        /// </summary>
        int CompareCameraInfo(VCM.VCM_CameraData leftObject, VCM.VCM_CameraData rightObject)
        {
            string leftString = string.Empty;
            string rightString = string.Empty;
            if (m_header.Equals("Keywords/Keyword"))
            {               
                leftString = leftObject.KeywordsAsString;
                rightString = rightObject.KeywordsAsString;
            }
            else if (m_header.Equals("SSGName"))
            {
              
                leftString = leftObject.GroupName;
                rightString = rightObject.GroupName;
            }
            else if (m_header.Equals("CameraStatus"))
            {
              
                leftString = leftObject.CamStatus;
                rightString = rightObject.CamStatus;
            }
            else if (m_header.Equals("CameraServerType"))
            {
              
                leftString = leftObject.CameraServerType;
                rightString = rightObject.CameraServerType;
            }
          
            if (leftString == null || rightString == null)
            {
                return 0;
            }
            
            int result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            if (result == 0)
            {
                leftString = leftObject.GroupId + leftObject.CamId;
                rightString = rightObject.GroupId + rightObject.CamId;                
                result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            }
            return result;
        }

        /// <summary>
        /// Compares numeric text columns of camera data. CompareItems is used first only to detect
        /// equal text, which goes to the GroupId and CamId tie-break. When the texts differ, both
        /// are parsed as double and compared by value. For example, "9" against "10" in ascending
        /// order gives a negative result, so 9 sorts first, even though a character-by-character
        /// comparison puts "10" first.
        /// </summary>
        int CompareNumeric(VCM.VCM_CameraData leftObject, VCM.VCM_CameraData rightObject)
        {
            string leftString = string.Empty;
            string rightString = string.Empty;

            if (m_header == "DesiredFps")
            {
                leftString = leftObject.DesiredFps;
                rightString = rightObject.DesiredFps;
            }
            else if (m_header == "ActualFps")
            {
                leftString = leftObject.ActualFps;
                rightString = rightObject.ActualFps;
            }
            else if (m_header == "Receive")
            {
                leftString = leftObject.ReceiveKbps;
                rightString = rightObject.ReceiveKbps;
            }
            else if (m_header == "Write")
            {
                leftString = leftObject.WriteKbps;
                rightString = rightObject.WriteKbps;
            }
            else if (m_header == "Port")
            {
                leftString = leftObject.Port;
                rightString = rightObject.Port;
            }
            
            // A null field on either side returns 0 before any parsing is tried.
            if (leftString == null || rightString == null)
            {
                return 0;
            }
            
            int result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            if (result == 0)
            {
                leftString = leftObject.GroupId + leftObject.CamId;
                rightString = rightObject.GroupId + rightObject.CamId;
               
                result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            }
            else
            {
                double leftDouble;
                double rightDouble;
                // double.TryParse uses the current culture, so which decimal and group separators
                // it accepts depends on the user's settings.
                if (double.TryParse(leftString, out leftDouble) &&
                   double.TryParse(rightString, out rightDouble))
                {
                    // When the texts differ but parse to the same number, such as "5" and "5.0",
                    // this returns 0 and the id tie-break is not reached.
                    if (m_direction == ListSortDirection.Ascending)
                    {
                        return leftDouble.CompareTo(rightDouble);
                    }
                    else if (m_direction == ListSortDirection.Descending)
                    {
                        return rightDouble.CompareTo(leftDouble);
                    }
                }
                else
                {
                    if (m_direction == ListSortDirection.Ascending)
                    {
                        // If either value does not parse, String.CompareTo decides. It compares
                        // with the current culture, and the operands are swapped for descending.
                        return leftString.CompareTo(rightString);
                    }
                    else if (m_direction == ListSortDirection.Descending)
                    {
                        return rightString.CompareTo(leftString);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Uses the same value-first scheme for storage server metrics, with HostAndPort as the
        /// tie-break. It has no null check, and CompareItems decides when a value does not parse.
        /// For example, CpuUsage "12.5" against "7" in ascending order parses to 12.5 and 7 and
        /// gives a positive result, so the "7" row sorts first. An unknown header leaves both
        /// strings empty.
        /// </summary>
        int CompareNumeric(VCM.VCM_StorageServerData leftObject, VCM.VCM_StorageServerData rightObject)
        {
            string leftString = string.Empty;
            string rightString = string.Empty;
            switch (m_header)
            {
                    case "CPUUsage":
                    leftString = leftObject.CpuUsage;
                    rightString = rightObject.CpuUsage;
                    break;

                    case "TotalRecordingBitRate":
                    leftString = leftObject.TotalRecordingBitRate;
                    rightString = rightObject.TotalRecordingBitRate;
                    break;

                    case "TotalPlaybackBitRate":
                    leftString = leftObject.TotalPlaybackBitRate;
                    rightString = rightObject.TotalPlaybackBitRate;
                    break;

                    case "CamerasAllocated":
                    leftString = leftObject.CamerasAllocated;
                    rightString = rightObject.CamerasAllocated;
                    break;

                    case "MemUsage":
                    leftString = leftObject.MemUsage;
                    rightString = rightObject.MemUsage;
                    break;

                    case "AvailableDiskSpace":
                    leftString = leftObject.AvailableDiskSpace;
                    rightString = rightObject.AvailableDiskSpace;
                    break;

                    case "TotalEventCount":
                    leftString = leftObject.TotalEventCount;
                    rightString = rightObject.TotalEventCount;
                    break;
            }

            int result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            if (result == 0)
            {
                leftString = leftObject.HostAndPort; // used to break ties
                rightString = rightObject.HostAndPort;
                result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            }
            else
            {
                double leftDouble;
                double rightDouble;
                if (double.TryParse(leftString, out leftDouble) &&
                    double.TryParse(rightString, out rightDouble))
                {
                    if (m_direction == ListSortDirection.Ascending)
                    {
                        return leftDouble.CompareTo(rightDouble);
                    }
                    else if (m_direction == ListSortDirection.Descending)
                    {
                        return rightDouble.CompareTo(leftDouble);
                    }
                }
                else
                {
                    return ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
                }
            }
            return result;
        }

        /// <summary>
        /// For Host, the hosts alone decide, with no tie-break. For any other header the camera
        /// name is used, and names that compare equal switch the comparison to GroupId followed by
        /// CamId. The equality test already applies m_direction, which does not change whether the
        /// result is 0.
        /// </summary>
        int CompareCameraNames(VCM.VCM_CameraData leftObject, VCM.VCM_CameraData rightObject)
        {
            string leftString = string.Empty;
            string rightString = string.Empty;

            if (m_header == "Host")
            {
                leftString = leftObject.Host;
                rightString = rightObject.Host;
            }
            else
            {
                leftString = leftObject.CameraName;
                rightString = rightObject.CameraName;

                if (ViewerUIUtilities.CompareItems(leftString, rightString, m_direction) == 0)
                {
                    leftString = leftObject.GroupId + leftObject.CamId;
                    rightString = rightObject.GroupId + rightObject.CamId;
                }
            }

            return ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
        }

        /// <summary>
        /// Only the CameraName header sets the strings. With any other header both stay empty, and
        /// the check below returns 0. Names that compare equal switch to the key made of TimeStamp
        /// ticks, SsgId and CamId.
        /// </summary>
        int CompareCameraNames(EventItem leftObject, EventItem rightObject)
        {
            string leftString = string.Empty;
            string rightString = string.Empty;

            if (m_header == "CameraName")
            {
                leftString = leftObject.CameraName;
                rightString = rightObject.CameraName;
                if (ViewerUIUtilities.CompareItems(leftString, rightString, m_direction) == 0)
                {
                    leftString = leftObject.TimeStamp.Ticks.ToString() + leftObject.SsgId + leftObject.CamId;
                    rightString = rightObject.TimeStamp.Ticks.ToString() + rightObject.SsgId + rightObject.CamId;
                }
            }

            // An empty or null value on both sides makes the pair compare equal, the same as a
            // missing value.
            if (string.IsNullOrEmpty(leftString) && string.IsNullOrEmpty(rightString))
            {
                return 0;
            }
            return ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
        }

        /// <summary>
        /// The ifs pick Host, Role, GroupName or Status. A null on either side returns 0 with no
        /// tie-break, and equal text falls back to HostAndPort.
        /// </summary>
        int CompareStorageServerNames(VCM.VCM_StorageServerData leftObject, VCM.VCM_StorageServerData rightObject)
        {
            string leftString = string.Empty;
            string rightString = string.Empty;

            if (m_header == "Host")
            {
                leftString = leftObject.Host;
                rightString = rightObject.Host;
            }
            if (m_header == "Role")
            {
                leftString = leftObject.Role;
                rightString = rightObject.Role;
            }
            if (m_header == "Group")
            {
                leftString = leftObject.GroupName;
                rightString = rightObject.GroupName;
            }
            if (m_header == "Status")
            {
                leftString = leftObject.Status;
                rightString = rightObject.Status;
            }
            
            if (leftString == null || rightString == null)
            {
                return 0;
            }
            
            int result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            if (result == 0)
            {
                leftString = leftObject.HostAndPort;
                rightString = rightObject.HostAndPort;
                result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            }

            return result;
        }
        /// <summary>
        /// Eight header keys map to user fields; Host reads ClientHost. A null on either side
        /// returns 0, and equal text falls back to ClientHost, SSName and ClientType joined into
        /// one string.
        /// </summary>
        int CompareUserNames(VCM.VCM_UserData leftObject, VCM.VCM_UserData rightObject)
        {
            string leftString = string.Empty;
            string rightString = string.Empty;

            if (m_header == "UserName")
            {
                leftString = leftObject.UserName;
                rightString = rightObject.UserName;
            }

            if (m_header == "GroupName")
            {
                leftString = leftObject.GroupName;
                rightString = rightObject.GroupName;
            }

            if (m_header == "Host")
            {
                leftString = leftObject.ClientHost;
                rightString = rightObject.ClientHost;
            }

            if (m_header == "ClientVersion")
            {
                leftString = leftObject.ClientVersion;
                rightString = rightObject.ClientVersion;
            }

            if (m_header == "SSName")
            {
                leftString = leftObject.SSName;
                rightString = rightObject.SSName;
            }

            if (m_header == "SSGName")
            {
                leftString = leftObject.SSGName;
                rightString = rightObject.SSGName;
            }

            if (m_header == "UserStatus")
            {
                leftString = leftObject.UserStatus;
                rightString = rightObject.UserStatus;
            }

            if (m_header == "ClientType")
            {
                leftString = leftObject.ClientType;
                rightString = rightObject.ClientType;
            }

            if (leftString == null || rightString == null)
            {
                return 0;
            }

            int result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            if (result == 0)
            {
                leftString = leftObject.ClientHost + leftObject.SSName + leftObject.ClientType;
                rightString = rightObject.ClientHost + rightObject.SSName + rightObject.ClientType;
                result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            }
            return result;
        }

        /// <summary>
        /// For Tag, equal names switch the comparison to TagId. For UsageCount, the counts are
        /// boxed into object and unboxed with (int), which needs TagUsageCount to be an int. For
        /// example, counts 4 and 9 give a negative result in ascending order and a positive one in
        /// descending order, and equal counts fall back to TagId. Any other header gives the
        /// empty-string fallback.
        /// </summary>
        int CompareTagData(VCM.VCM_TagData left, VCM.VCM_TagData right)
        {
            object leftComponent = null;
            object rightComponent = null;
            switch (m_header)
            {
                case "Tag":
                    if (ViewerUIUtilities.CompareItems(left.TagName, right.TagName, m_direction) == 0)
                    {
                        leftComponent = left.TagId;
                        rightComponent = right.TagId;
                    }
                    else
                    {
                        leftComponent = left.TagName;
                        rightComponent = right.TagName;
                    }
                    return ViewerUIUtilities.CompareItems((string)leftComponent, (string)rightComponent, m_direction);

                case "UsageCount":
                    int result = 0;
                    leftComponent = left.TagUsageCount;
                    rightComponent = right.TagUsageCount;
                    if (m_direction == ListSortDirection.Ascending)
                    {
                        result = ((int)leftComponent).CompareTo((int)rightComponent);
                    }
                    else
                    {
                        result = ((int)rightComponent).CompareTo((int)leftComponent);
                    }
                    if (result == 0)
                    {
                        return ViewerUIUtilities.CompareItems(left.TagId, right.TagId, m_direction);
                    }
                    return result;

                default:
                    return ViewerUIUtilities.CompareItems(string.Empty, string.Empty, m_direction);
            }
        }

        /// <summary>
        /// Compares user list rows by UserName, or by UserGroup for the GroupName header. Equal
        /// values fall back to UserName, which for the UserName header compares the same fields a
        /// second time.
        /// </summary>
        int CompareUserData(VCM.VCM_UsersListData leftObject, VCM.VCM_UsersListData rightObject)
        {
            string leftString = string.Empty;
            string rightString = string.Empty;

            if (m_header == "UserName")
            {
                leftString = leftObject.UserName;
                rightString = rightObject.UserName;
            }

            if (m_header == "GroupName")
            {
                leftString = leftObject.UserGroup;
                rightString = rightObject.UserGroup;
            }
            
            int result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            if (result == 0)
            {
                leftString = leftObject.UserName;
                rightString = rightObject.UserName;
                result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            }
            return result;
        }

        /// <summary>
        /// Host compares text directly. TotalDiskSpaceLimit compares integers and returns 1 or -1
        /// by direction: 500 against 200 gives 1 in ascending order and -1 in descending order. Any
        /// other header leaves both values at 0 and returns 0.
        /// </summary>
        int CompareSSData(VCM.VCM_SSData leftObject, VCM.VCM_SSData rightObject)
        {
            int leftInteger = 0;
            int rightInteger = 0;

            string leftString = string.Empty;
            string rightString = string.Empty;

            if (m_header == "Host")
            {
                leftString = leftObject.Host;
                rightString = rightObject.Host;
                return ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            }

            if (m_header == "TotalDiskSpaceLimit")
            {
                leftInteger = leftObject.TotalDiskSpaceLimit;
                rightInteger = rightObject.TotalDiskSpaceLimit;
            }

            if (leftInteger == rightInteger)
            {
                return 0;
            }

            if (leftInteger > rightInteger)
            {
                if (m_direction == ListSortDirection.Descending)
                {
                    return -1;
                }
                return 1;
            }

            if (m_direction == ListSortDirection.Descending)
            {
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// Compares email rows by EmailTo or MinPriority; a header outside these compares two empty
        /// strings. Equal values fall back to EmailTo followed by MinPriority.
        /// </summary>
        int CompareEmailData(VCM.VCM_EmailData leftObject, VCM.VCM_EmailData rightObject)
        {
            string leftString = string.Empty;
            string rightString = string.Empty;

            if (m_header == "EmailAddressTo")
            {
                leftString = leftObject.EmailTo;
                rightString = rightObject.EmailTo;
            }
            else if (m_header == "MinPriority")
            {
                leftString = leftObject.MinPriority;
                rightString = rightObject.MinPriority;
            }

            int result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            if (result == 0)
            {
                leftString = leftObject.EmailTo + leftObject.MinPriority;
                rightString = rightObject.EmailTo + rightObject.MinPriority;
                result = ViewerUIUtilities.CompareItems(leftString, rightString, m_direction);
            }

            return result;
        }
        #endregion
        #region Private Members
        /// <summary>
        /// Set once by the constructor and matched against literal column keys in every comparison.
        /// </summary>
        string m_header = string.Empty;
        ListSortDirection m_direction = new ListSortDirection();
        #endregion
    };
}
