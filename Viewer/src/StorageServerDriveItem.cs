/*
 * Holds the display, limit and credential data for one storage drive, either a local disk or a
 * network share, as an item that views can bind to. Only DiskInUse raises PropertyChanged, so a
 * bound view refreshes that flag on its own; every other setter only stores its value, and views
 * must reread those. DriveDisplay builds the visible label from the disk fields or the network
 * path, depending on DriveType. SortData gives a sort key that ranks unused drives as zero.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Viewer
{
    # region class StorageServerDriveItem
    // This class is used to store information about a single disk drive.
    internal class StorageServerDriveItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Property name sent with PropertyChanged; it must match the DiskInUse property name
        /// exactly, or bound views will not refresh that flag.
        /// </summary>
        private const string DiskInUseConst = "DiskInUse";

        /// <summary>
        /// The plain boolean and numeric fields below only store values; changing them raises no
        /// notification.
        /// </summary>
        private bool m_isLimitSet;
        private bool m_limitCurrentlyBeingSet;
        private bool m_isSelected;
        private DriveType m_driveType;
        private bool m_diskInUse;
        private int m_diskSpaceLimit;
        private int m_totalDiskSpace;
        private string m_volumeLabel;
        private string m_letter;
        private string m_networkPath;
        private string m_userName;
        private string m_password;

        /// <summary>
        /// For a disk drive with label "Data" and letter "D" this gives "Data (D:)"; any other
        /// drive type shows only the network path.
        /// </summary>
        public string DriveDisplay
        {
            get
            {
                if (DriveType == DriveType.DiskDrive)
                {
                    return m_volumeLabel + " (" + m_letter + ":)";
                }
                else
                {
                    return m_networkPath;
                }
            }
        }

        public bool IsLimitSet
        {
            get { return m_isLimitSet; }
            set { m_isLimitSet = value; }
        }
        public bool LimitCurrentlyBeingSet
        {
            get { return m_limitCurrentlyBeingSet; }
            set { m_limitCurrentlyBeingSet = value; }
        }
        public bool Selected
        {
            get { return m_isSelected; }
            set { m_isSelected = value; }
        }
        public DriveType DriveType
        {
            get { return m_driveType; }
            set { m_driveType = value; }
        }
        public bool DiskInUse
        {
            get { return m_diskInUse; }
            set
            {
                // The event fires only on a real change, so setting the same value twice notifies
                // once.
                if (value != m_diskInUse)
                {
                    m_diskInUse = value;
                    NotifyPropertyChanged(DiskInUseConst);
                }
            }
        }
        public int DiskSpaceLimit
        {
            get { return m_diskSpaceLimit; }
            set { m_diskSpaceLimit = value; }

        }
        public int TotalDiskSpace
        {
            get { return m_totalDiskSpace; }
            set { m_totalDiskSpace = value; }
        }
        public string VolumeLabel
        {
            get { return m_volumeLabel; }
            set { m_volumeLabel = value; }
        }
        public string Letter
        {
            get { return m_letter; }
            set { m_letter = value; }
        }
        public string NetworkPath
        {
            get { return m_networkPath; }
            set { m_networkPath = value; }
        }
        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }
        public string Password
        {
            get { return m_password; }
            set { m_password = value; }
        }
        /// <summary>
        /// A drive not in use sorts as 0 whatever its limit; a drive in use with a limit of 500
        /// sorts as 500.
        /// </summary>
        public int SortData
        {
            get
            {
                if (m_diskInUse == false)
                {
                    return 0;
                }
                else
                {
                    return m_diskSpaceLimit;
                }
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached; the sender is always this item.
        /// </summary>
        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
    # endregion class StorageServerDriveItem
}
