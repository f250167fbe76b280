using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CMN = ViewerComm.CMN;

namespace Viewer
{
    /// <summary>
    /// The container is required to enable differentiation of events in the lists based on the active state.
    /// The active state of the tracks is determined by the Primary Camera. Therefore, whenever the Primary Cam is
    /// changed, there are some logical changes required. 
    /// 
    /// 1. For example, when the events are being added, they are added based on the Group_CAM Pairs and not 
    /// based on the active state. Combining these variables, while searching would result in a need for iterating through the entire
    /// list of events. 
    /// 2. Another need is to make sure that we are switching the displays of the events when the Primary Cam changes. Since that isn't
    /// determined by the track active state change.
    /// 
    /// We get rid of 1 by keeping the events list sorted and hence performing binary search. We resolve 2 by manually updating the
    /// active state and switching the event from one event group to another.
    /// </summary>
    public sealed partial class TimelinePriorityGroup : FrameworkElement
    {
        #region Member Variables

        /// <summary>
        /// Inactive is added first so the full-opacity active group draws on top.
        /// </summary>
        VisualCollection m_visList;
        TimelineEventGroup m_visActiveEvents;
        TimelineEventGroup m_visInActiveEvents;

        bool m_isShowOffEvent;
        double m_eventHeight;
        double m_eventAreaWidth;

        #endregion

        #region Member Methods

        /// <summary>
        /// Private method for initialization. 
        /// </summary>
        public TimelinePriorityGroup()
        {
            InitializeComponent();

            m_visList = new VisualCollection(this);
            m_visActiveEvents   = new TimelineEventGroup();
            m_visInActiveEvents = new TimelineEventGroup();

            m_visList.Add(m_visInActiveEvents);
            m_visList.Add(m_visActiveEvents);
        }

        /// <summary>
        /// Sets the required properties for each event group
        /// </summary>
        public void SetPriorityGroupProperties(ConvertTimeToPixelDelegate timeToPixHandler, GetEventWidthDelegate evtWidthHandler, SolidColorBrush eventBrush)
        {
            m_visActiveEvents.SetEventGroupProperties(timeToPixHandler, evtWidthHandler, eventBrush);
            m_visActiveEvents.Opacity = 1;
            
            m_visInActiveEvents.SetEventGroupProperties(timeToPixHandler, evtWidthHandler, eventBrush);
            // Inactive events are drawn at 20% opacity and share the active group's brush.
            m_visInActiveEvents.Opacity = 0.2;
        }

		/// <summary>
		/// Clears the properties of each event group when control is not in use
		/// </summary>
		public void UnsetPriorityGroupProperties()
		{
			// Drawing after this call would use null delegates, and AddEvent and redraw would
			// throw.
			m_visActiveEvents.SetEventGroupProperties( null, null, null );
			m_visInActiveEvents.SetEventGroupProperties( null, null, null );
		}

        /// <summary>
        /// Overriden from Frameworkelement. Returns the needed visual
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return m_visList[index];
        }

        /// <summary>
        /// Overriden from Frameworkelement. Returns the needed visiual count
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return m_visList.Count;
            }
        }

        /// <summary>
        /// Method to redraw both event groups; active and inactive.
        /// </summary>
        public void RedrawEventGroups(bool shouldRemoveEvent)
        {
            // Redraw
            m_visActiveEvents.RedrawEvents(m_eventHeight, m_eventAreaWidth, m_isShowOffEvent, shouldRemoveEvent);
            m_visInActiveEvents.RedrawEvents(m_eventHeight, m_eventAreaWidth, m_isShowOffEvent, shouldRemoveEvent);
        }

        /// <summary>
        /// Method to redraw either the active state group or the inactive state group, based on the argument passed.
        /// </summary>
        /// <param name="state">The state you want to redraw. Options -> Active, Inactive.</param>
        public void RedrawEventGroups(EventActiveState state)
        {
            if (state == EventActiveState.Active)
            {
                // Redraw
                m_visActiveEvents.RedrawEvents(m_eventHeight, m_eventAreaWidth, m_isShowOffEvent);
            }
            else
            {
                m_visInActiveEvents.RedrawEvents(m_eventHeight, m_eventAreaWidth, m_isShowOffEvent);
            }
        }
        
        /// <summary>
        /// Require to add events from the incoming stream to the appropriate list, based on the state that is passed.
        /// </summary>
        /// <param name="evt">EventItem to add to the list</param>
        /// <param name="activeState">The active state detected on arrival.</param>
        public void AddEvent(EventItem evt, EventActiveState activeState)
        {
            if (evt != null)
            {
                // Add to appropriate event group based on active state
                if (activeState == EventActiveState.Active)
                {
                    m_visActiveEvents.AddEvent(evt);
                }
                else
                {
                    m_visInActiveEvents.AddEvent(evt);
                }
            }
        }

        /// <summary>
        /// Stores whether or not the off events need to be displayed.
        /// </summary>
        public void SetShowOffEventFlag(bool showOffEvent)
        {
            m_isShowOffEvent = showOffEvent;
        }

        /// <summary>
        /// Delete all events
        /// </summary>
        public void DeleteAllEvents()
        {
            m_visActiveEvents.DeleteAllEvents();

            m_visInActiveEvents.DeleteAllEvents();
        }

        /// <summary>
        /// Delete Events from specified Group-Camera pair
        /// </summary>
        public void DeleteSSCamEvents(Collection<EVT.GroupCameraIds> groupCamIdList)
        {
            m_visActiveEvents.DeleteSSCamEvents(groupCamIdList);

            m_visInActiveEvents.DeleteSSCamEvents(groupCamIdList);
        }
        
        /// <summary>
        /// Delete all events of specified Site
        /// </summary>
        public void DeleteAddedSsEvents(string ssgId, string ssId)
        {
            m_visActiveEvents.DeleteAddedSsEvents(ssgId, ssId);

            m_visInActiveEvents.DeleteAddedSsEvents(ssgId, ssId);
        }

        /// <summary>
        /// Return the number of events in both list
        /// </summary>
        public int GetEventCount()
        {
            return m_visActiveEvents.GetEventCount() + m_visInActiveEvents.GetEventCount();
        }

        /// <summary>
        /// Method to update the group lists when the primary cam is changed. This method searches the curent
        /// list for mismatches. After removing them in any one list, it moves them to the appropriate list to maintain
        /// sorting. 
        /// </summary>
        /// <param name="groupCamList">List of Group-Cam changes which have to be updated in events list.</param>
        public void UpdateActiveState(List<CMN.GroupCamCount> groupCamList)
        {
            List<EventItem> events;
            Collection<EVT.GroupCameraIds> groupCamIds = new Collection<EVT.GroupCameraIds>();
            
            // Go through the currently active display list
            foreach(KeyValuePair<string, GroupEventInfo> groupInfo in m_visActiveEvents.GroupList)
            {
                // Get the cameras in the group
                GroupEventInfo evtInfo = groupInfo.Value;

                foreach(KeyValuePair<string, List<EventItem>> camList in evtInfo.CameraList)
                {
                    // Check if the one we are searching is present or not.
                    CMN.GroupCamCount groupCam = new CMN.GroupCamCount(groupInfo.Key, camList.Key);

					CMN.VWListComparer listCompare = new CMN.VWListComparer(groupCam);

					int indx = groupCamList.FindIndex(listCompare.Match);

                    // If not available or no locked cameras (when indicates all the cameras to be included)
                    if (groupCamList.Count > 0 && (indx == -1))
                    {
                        groupCamIds.Add(new EVT.GroupCameraIds(groupInfo.Key, camList.Key));
                    }
                }
            }

            // Move change to other event tracks
            int i;
            for (i = 0; i < groupCamIds.Count; i++ )
            {
                // Remove event list for group-cam pair in active events group info list.
                events = m_visActiveEvents.RemoveEventsForTransfer(groupCamIds[i].GroupId, groupCamIds[i].CameraId);

                if (events != null)
                {
                    // Transfer the event list for group-cam pair to inactive events group info list.
                    m_visInActiveEvents.TransferEventList(events, groupCamIds[i].GroupId, groupCamIds[i].CameraId);
                }
             }
            
            groupCamIds.Clear();

            // Go through the currently inactive display list
            foreach (KeyValuePair<string, GroupEventInfo> groupInfo in m_visInActiveEvents.GroupList)
            {
                // Get the cameras in the group
                GroupEventInfo evtInfo = groupInfo.Value;

                foreach(KeyValuePair<string, List<EventItem>> camList in evtInfo.CameraList)
                {
                    // Check if the one we are searching is present or not.
                    CMN.GroupCamCount groupCam = new CMN.GroupCamCount(groupInfo.Key, camList.Key);

					CMN.VWListComparer listCompare = new CMN.VWListComparer(groupCam);

					int indx = groupCamList.FindIndex(listCompare.Match);

                    // If available or locked cameras list is empty (all are locked)
                    if (groupCamList.Count == 0 || indx != -1)
                    {
                        groupCamIds.Add(new EVT.GroupCameraIds(groupInfo.Key, camList.Key));
                    }
                }
            }

            // Move change to other event tracks
            for (i = 0; i < groupCamIds.Count; i++)
            {
                // Remove event list for group-cam pair in inactive events group info list.
                events = m_visInActiveEvents.RemoveEventsForTransfer(groupCamIds[i].GroupId, groupCamIds[i].CameraId);

                if (events != null)
                {
					// Transfer the event list for group-cam pair to active events group info list.
                    m_visActiveEvents.TransferEventList(events, groupCamIds[i].GroupId, groupCamIds[i].CameraId);
                }
            }

            // Camera lists were moved without touching the combined lists, so these must be
            // rebuilt before drawing or hit-testing.
            m_visActiveEvents.UpdateEvtListForDisplay();

            m_visInActiveEvents.UpdateEvtListForDisplay();

            // delete on indicator, if cam that has on/off indicators gets locked
            this.RedrawEventGroups(true); // should remove event as 
			// Secondary cam has event thats secondary is on and Primary is off. when Primary cam is unlocked, event should be removed as we dont display the event. We just move event from active to in active list.
        }

        /// <summary>
        /// Method to get the hit event item for the mouse click
        /// </summary>
        public EventItem GetHitEventItem(double xPos, DateTime dateTimeToHit)
        {
            EventItem item = null;

            item = m_visActiveEvents.GetHitEventItem(xPos, dateTimeToHit);

            if (item == null)
            {
                item = m_visInActiveEvents.GetHitEventItem(xPos, dateTimeToHit);
            }

            return item;
        }

        /// <summary>
        /// Sets the height of the event rectangle and redraws it
        /// </summary>
        public void SetEventHeight(double evtHeight)
        {
            m_eventHeight = evtHeight;

            // Redrawing with removal on also drops events outside 0..m_eventAreaWidth. Call
            // SetEventAreaWidth first, or with width 0 every event at x > 0 is removed.
            this.RedrawEventGroups(true);
        }

        /// <summary>
        /// Sets the width of the container for checking event marging
        /// </summary>
        public void SetEventAreaWidth(double evtAreaWidth)
        {
            m_eventAreaWidth = evtAreaWidth;
        }

        public void Dispose()
        {
            m_visActiveEvents = null;
            m_visInActiveEvents = null;
        }

        #endregion
    }
}
