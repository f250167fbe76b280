/*
 * Decides which cameras and events satisfy one dynamic layout's rule list, and opens a video
 * window in a layout tab for each camera that is let in. FilterList is the filter callback of a
 * CollectionViewSource, attached and detached by the parameterless FilterCameraCollection and
 * RemoveFilterCameraCollection, and it tests only tag, status and storage server group rules.
 * FilterCameraCollection(EventItem) also tests event type and priority rules, and it first rejects
 * cameras already in SsgCamIdPairList. In both, MatchFlag ALL requires every recognised rule to
 * pass, while any other flag accepts on the first passing rule. AddVwToDynamicLayout reloads the
 * layout data, creates the window, positions it and appends it to DynVWList and SsgCamIdPairList.
 * CamCollection must be set before the filter is attached, and positions kept by
 * RememberVWPosition are reused by DeterminePosition until ClearVWPositions empties them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

//for update the Collectionview
using System.Windows;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using CMN = ViewerComm.CMN;
namespace Viewer
{
    /// <summary>
    /// Holds the per-layout state for one dynamic layout: its rules, the windows it has opened, the
    /// cameras behind them and the positions remembered for reuse.
    /// </summary>
    public sealed class DynamicLayoutPlayer
    {

        /// <summary>
        /// Cap on video windows in one tab. AddVwToDynamicLayout compares the manager's count for
        /// the tab against this value with equality, so a tab holding exactly 25 windows refuses
        /// another.
        /// </summary>
        private const int MAXNUM_OF_VW = 25;

        #region Private Varibles

        /// <summary>
        /// Identifier set and read by callers; nothing in this class reads it.
        /// </summary>
        private int m_dynamicId;
        /// <summary>
        /// Supplied from outside through CamCollection; the filter methods dereference it, so it
        /// must be assigned before they are called.
        /// </summary>
        private System.Windows.Data.CollectionViewSource m_camCollection;
        /// <summary>
        /// Framework elements created by AddVwToDynamicLayout, in the order they were added.
        /// </summary>
        private Collection<VideoWindowFrameworkElement> m_videoWindowList;
        /// <summary>
        /// SSG/camera pairs added alongside the windows. FilterCameraCollection(EventItem) scans it
        /// to reject a camera that is already shown.
        /// </summary>
        private Collection<VCM.VCM_SsgCamIdPair> m_ssgCamIdPairList;
        /// <summary>
        /// Replaced in AddVwToDynamicLayout by the layout found through the manager, so after an
        /// add it may be a different object from the one passed to the constructor.
        /// </summary>
        private LYT.LYT_DynamicLayout m_layout;
        private LayoutUIMngr m_lytUIMngr;

        /// <summary>
        /// Keyed by SsgId followed by CamId. Stays null until RememberVWPosition first runs, which
        /// is why DeterminePosition and ClearVWPositions check it for null.
        /// </summary>
        private Dictionary<string, Point>  m_rememberedPositions;

        /// <summary>
        /// Set to true when an add is refused because the tab is full, and reset to false once the
        /// count check passes.
        /// </summary>
        private bool m_maxVW = false;
        /// <summary>
        /// True when any rule's Prop is "Event Type" or "Event Priority". It is computed once in
        /// the constructor and not updated if the rule list later changes.
        /// </summary>
        private bool m_hasEventRule = false;

        /// <summary>
        /// Reports the outcome of the last AddVwToDynamicLayout count check; the public setter lets
        /// callers reset it.
        /// </summary>
        public bool HasReachedMaxVW
        {
            get { return this.m_maxVW; }
            set { this.m_maxVW = value; }
        }

        public bool HasEventRule
        {
            get { return this.m_hasEventRule; }
        }

        public int DynamicId
        {
            get { return this.m_dynamicId; }
            set { this.m_dynamicId = value; }
        }

        public LYT.LYT_DynamicLayout Layout
        {
            get { return this.m_layout; }
            set { this.m_layout = value; }
        }

        public System.Windows.Data.CollectionViewSource CamCollection
        {
            get { return this.m_camCollection; }
            set { this.m_camCollection = value; }
        }

        /// <summary>
        /// Returns the live collection rather than a copy, so changes made by callers affect this
        /// player's own bookkeeping.
        /// </summary>
        public Collection<VideoWindowFrameworkElement> DynVWList
        {
            get { return this.m_videoWindowList; }
        }

        /// <summary>
        /// Also the live collection; removing a pair here lets the same camera pass
        /// FilterCameraCollection(EventItem) again.
        /// </summary>
        public Collection<VCM.VCM_SsgCamIdPair> SsgCamIdPairList
        {
            get { return this.m_ssgCamIdPairList; }
        }

        public LayoutUIMngr LytUIMngr
        {
            get { return this.m_lytUIMngr; }
            set { this.m_lytUIMngr = value; }
        }
        #endregion
        
        /// <summary>
        /// Stores the layout and manager, creates the empty window and pair lists, detects
        /// event-based rules and logs a summary of the rules.
        /// </summary>
        public DynamicLayoutPlayer(LYT.LYT_DynamicLayout layout, LayoutUIMngr lytUIMngr)
        {
            // Any exception is swallowed. Fields assigned before the failure keep their values and
            // the rest keep their defaults; for example, a null layout still leaves both lists
            // created.
            try
            {
                this.m_layout = layout;
                this.m_videoWindowList = new Collection<VideoWindowFrameworkElement>();
                this.m_ssgCamIdPairList = new Collection<VCM.VCM_SsgCamIdPair>();
                this.m_lytUIMngr = lytUIMngr;

                //check the event priority or event type, if yes must ignore duplicates
                this.m_hasEventRule = false;

                // The break happens before the concatenation, so the logged text only covers rules
                // that come before the first event rule. With rules Tags, Event Type, Status, only
                // the Tags rule is logged.
                string ruleListStr = string.Empty;
                for (int i = 0; i < m_layout.RuleList.Count; i++)
                {
                    CMN.DynamicLytRule rule = m_layout.RuleList[i];
                    // Prop is compared with the ordinal, case-sensitive overload of
                    // string.Compare, so "event type" would not count as an event rule.
                    if (string.Compare(rule.Prop, "Event Type") == 0
                        || string.Compare(m_layout.RuleList[i].Prop, "Event Priority") == 0)
                    {
                        m_hasEventRule = true;
                        break;
                    }

                    // GetHashCode is included only to tell rule objects apart in the log.
                    ruleListStr = ruleListStr + "Rule(" + m_layout.RuleList[i].GetHashCode() + "){"
                        + m_layout.RuleList[i].Prop + "<>"
                        + m_layout.RuleList[i].Oper + "<>"
                        + m_layout.RuleList[i].Criteria + "<>"
                        + m_layout.RuleList[i].Info + "}";
                }

                // The player's own hash code tags this log line, so it can be matched with the
                // AddVwToDynamicLayout lines logged by the same instance.
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO,
                     "DynamicLayoutPlayer(" + this.GetHashCode() + ") {"
                     + "RuleList:" + ruleListStr + "<>"
                     + "HasEventRule:" + m_hasEventRule.ToString() + "}");
            }
            catch
            {
            }
        }
        #region Filter for Dynamic Layout

        //set the Collection View SOurce for the filter
        public void FilterCameraCollection()
        {
            // Removing first keeps the handler from being attached twice. A delegate for the same
            // method and target compares equal, so the removal finds any earlier subscription, and
            // removing one that is absent does nothing.
            m_camCollection.Filter -= new FilterEventHandler(FilterList);
            m_camCollection.Filter += new FilterEventHandler(FilterList);
        }

        /// <summary>
        /// Detaches FilterList; the view will then no longer consult the rules when it filters.
        /// </summary>
        public void RemoveFilterCameraCollection()
        {
            m_camCollection.Filter -= new FilterEventHandler(FilterList);
        }

        
        //Use when dynamic layout is continuously updated by Events
        public bool FilterCameraCollection(EventItem eventItem)
        {
            //check if the camera is already opened if yes then no need to check the filter 
            VCM.VCM_SsgCamIdPair newPair = new VCM.VCM_SsgCamIdPair();
            // Tests one incoming event against the rules, for layouts updated by events. The pair
            // built here from the event's SsgId and CamId is the key for the duplicate check and
            // the camera-data lookups.
            newPair.SsgId = eventItem.SsgId;
            newPair.CamId = eventItem.CamId;

            // A camera already shown in this layout is rejected before any rule is checked, so
            // repeated events for one camera never open a second window. Ids are compared
            // ordinally and case-sensitively.
            foreach (VCM.VCM_SsgCamIdPair p in m_ssgCamIdPairList)
            {
                if (string.Equals(p.SsgId, newPair.SsgId)
                    && string.Equals(p.CamId, newPair.CamId))
                {
                    return false;
                }
            }

            // Under ALL, any failing recognised rule returns false at once. Under any other flag,
            // any passing rule returns true at once. Rules with an unrecognised Prop are skipped
            // in both modes.
            foreach (CMN.DynamicLytRule rule in m_layout.RuleList)
            {
                // MatchFlag is read inside the loop, but it does not change while the loop runs,
                // so every rule is evaluated in the same mode.
                if (m_layout.MatchFlag == CMN.DynamicLytCondType.ALL)
                {
                    switch (rule.Prop)
                    {
                        case "Tags":
                            if (!FilterByTags(newPair, rule.Oper, rule.Criteria))
                            return false;
                            break;
                        case "Status":
                            if (!FilterByStatus(newPair, rule.Oper, rule.Criteria))
                            return false;
                            break;
                        case "Event Type":
                            if (!FilterByEventType(eventItem, rule.Oper, rule.Criteria))
                                return false;
                            break;
                        case "Event Priority":
                            // An exact, case-sensitive match between the enum name from
                            // Priority.ToString() and rule.Info passes. Failing that, the operator
                            // check in IsEventPriorityAcceptableToOperator may still accept the
                            // event.
                            bool resultok = eventItem.Priority.ToString() == rule.Info;
                            if (!resultok && this.IsEventPriorityAcceptableToOperator((int)eventItem.Priority, rule))
                                resultok = true;
                            if (!resultok)
                                return false;
                            break;
                        case "Storage Server Group":
                            // The SSG rule's value is taken from Info, not Criteria, unlike the
                            // tag and status rules.
                            if (!FilterBySSG(newPair, rule.Oper, rule.Info))
                            return false;
                            break;
                    }
                }
                else
                {
                    switch (rule.Prop)
                    {
                        case "Tags":
                        if (FilterByTags(newPair, rule.Oper, rule.Criteria))
                            return true;
                            break;
                        case "Status":
                            if (FilterByStatus(newPair, rule.Oper, rule.Criteria))
                            return true;
                            break;
                        case "Event Type":
                            if (FilterByEventType(eventItem, rule.Oper, rule.Criteria))
                                return true;
                            break;
                        case "Event Priority":
                            // Same two-step priority test as in the ALL branch, but either success
                            // accepts the event outright.
                            if (eventItem.Priority.ToString() == rule.Info)
                                return true;
                            if (this.IsEventPriorityAcceptableToOperator((int)eventItem.Priority, rule))
                                return true;
                            break;
                        case "Storage Server Group":
                            if (FilterBySSG(newPair, rule.Oper, rule.Info))
                            return true;
                            break;
                    }
                }

            }
            //match all
            if (m_layout.MatchFlag == CMN.DynamicLytCondType.ALL)
                return true;

            // Reached only in any-match mode with no passing rule. An empty rule list therefore
            // rejects every event in that mode, while under ALL it accepts every event that is not
            // already shown.
            return false;
        }

        /// <summary>
        /// Case-insensitive search of the camera's keyword collection; the result is true on the
        /// first keyword that equals lowKey in any case.
        /// </summary>
        private bool IsTag(string lowKey, Collection<string> tags, string ssgid)
        {
            foreach (string key in tags)
            {
                if (0 == string.Compare(key,lowKey,true))
                    return true;
            }
            return false;
        }


        //callback by the collectionviewsource
        //this is called when nessessary
        private void FilterList(object sender, FilterEventArgs e)
        {
            // Called by the view for each item. It applies only the Tags, Status and Storage
            // Server Group rules, so event rules have no effect on the camera list. The item is
            // expected to be a VCM_CameraData, whose GroupId serves as the SSG id.
            VCM.VCM_CameraData cam = e.Item as VCM.VCM_CameraData;

            VCM.VCM_SsgCamIdPair newPair = new VCM.VCM_SsgCamIdPair();
            newPair.SsgId = cam.GroupId;
            newPair.CamId = cam.CamId;

            // The decision logic mirrors FilterCameraCollection(EventItem): under ALL, the first
            // failing rule rejects the item; otherwise the first passing rule accepts it.
            foreach (CMN.DynamicLytRule rule in m_layout.RuleList)
            {
                if (m_layout.MatchFlag == CMN.DynamicLytCondType.ALL)
                {
                    switch (rule.Prop)
                    {
                        case "Tags":
                            if (!FilterByTags(newPair, rule.Oper, rule.Criteria))
                            {
                                e.Accepted = false;
                                return;
                            }
                            break;
                        case "Status":
                            if (!FilterByStatus(newPair, rule.Oper, rule.Criteria))
                            {
                                e.Accepted = false;
                                return;
                            }
                            break;
                        case "Storage Server Group":
                            if (!FilterBySSG(newPair, rule.Oper, rule.Info))
                            {
                                e.Accepted = false;
                                return;
                            }
                            break;
                    }
                }
                else
                {
                    // Any-match mode; an Event Type or Event Priority rule never accepts here, so
                    // a layout whose only rules are event rules shows no cameras in this view.
                    switch (rule.Prop)
                    {
                        case "Tags":
                            if (FilterByTags(newPair, rule.Oper, rule.Criteria))
                            {
                                e.Accepted = true;
                                return;
                            }
                            break;
                        case "Status":
                            if (FilterByStatus(newPair, rule.Oper, rule.Criteria))
                            {
                                e.Accepted = true;
                                return;
                            }
                            break;

                        case "Storage Server Group":
                            if (FilterBySSG(newPair, rule.Oper, rule.Info))
                            {
                                e.Accepted = true;
                                return;
                            }
                            break;

                    }
                }

            }
            //match all
            if (m_layout.MatchFlag == CMN.DynamicLytCondType.ALL)
                e.Accepted = true;
            else
                e.Accepted = false;

        }

        /// <summary>
        /// Looks up the camera's configuration and checks whether the criterion is among its
        /// keywords. An unknown camera yields false for both "is" and "isn't", and so does any
        /// other operator.
        /// </summary>
        private bool FilterByTags(VCM.VCM_SsgCamIdPair pair, string Oper, string criteria)
        {
            bool result = false;
            VCM.VCM_CameraData vcp = ViewerUIUtilities.VcmConfigMngr.GetCameraData(pair.SsgId, pair.CamId);

            if (vcp != null)
            {
                // Lowering the case here has no effect on the result, because IsTag already
                // compares without regard to case.
                string realKey = criteria.ToLower();
                string ssgid = pair.SsgId; 

                switch (Oper)
                {
                    case "is":
                        if (IsTag(realKey, vcp.Keywords ,ssgid))
                            result = true;
                        break;

                    case "isn't":
                        if (!IsTag(realKey, vcp.Keywords, ssgid))
                            result = true;
                        break;
                }


            }

            return result;
        }

        /// <summary>
        /// Compares the camera's current status with the criterion, ignoring case. The status
        /// "NoVideoSource" is also treated as matching the criterion "Error". An unknown camera or
        /// operator yields false.
        /// </summary>
        private bool FilterByStatus(VCM.VCM_SsgCamIdPair pair, string Oper, string criteria)
        {
            bool result = false;
            // The status is read from the configuration manager at call time, so the same camera
            // can pass or fail between two filter runs.
            VCM.VCM_CameraData vcp = ViewerUIUtilities.VcmConfigMngr.GetCameraData(pair.SsgId, pair.CamId);

            if (vcp != null)
            {
                //criteria is actually content from the constant message file

                string currentStatus = vcp.CamStatus.ToLower();

                switch (Oper)
                {
                    case "is":
                        {
                            // Example: status "ONLINE" and criterion "Online" compare equal, so
                            // the rule passes.
                            if (0 == string.Compare(currentStatus, criteria, true))
                            {
                                result = true;
                            }
                            else if (0 == string.Compare(criteria, "Error") && 0 == string.Compare(currentStatus, "NoVideoSource",true))
                            {
                                result = true;
                            }

                        }
                        break;

                    case "isn't":

                        // Example: the status differs from the criterion, so it passes, unless the
                        // criterion is exactly "Error" and the status is "NoVideoSource". With
                        // criterion "Error" and status "novideosource", "isn't" therefore fails.
                        if (0 != string.Compare(currentStatus, criteria, true))
                        {
                            
                            if (0 != string.Compare(criteria, "Error") || 0 != string.Compare(currentStatus, "NoVideoSource", true))
                            {
                                result = true;
                            }

                        }

                        break;
                }

            }

            return result;
        }

        /// <summary>
        /// Needs no camera lookup: the pair's SsgId is compared with the criterion ignoring case.
        /// Any operator other than "is" or "isn't" yields false.
        /// </summary>
        private bool FilterBySSG(VCM.VCM_SsgCamIdPair pair, string Oper, string criteria)
        {
            bool result = false;

            switch (Oper)
            {
                case "is":

                    if (0 == string.Compare(pair.SsgId, criteria,true))
                    {

                        result = true;
                    }

                    break;

                case "isn't":
                    if (0 != string.Compare(pair.SsgId, criteria, true))
                    {
                        result = true;
                    }
                    break;

            }
            return result;
        }
        #endregion

        #region Video Windows

        /// <summary>
        /// Opens a video window for the pair in the given tab and records it in this player's
        /// lists. Returns false when the tab is full or no layout data is found, and true once the
        /// window has been added.
        /// </summary>
        public bool AddVwToDynamicLayout(VCM.VCM_SsgCamIdPair pair, LayoutScrollViewer layout, int tabIdx, bool isLoadLayout)
        {
            // The hash code ties the log lines from this call to the constructor's log line for
            // the same player.
            int mh = this.GetHashCode();
            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO,
                     "AddVwToDynamicLayout(" + mh + ") {"
                     + pair.SsgId + " "
                     + pair.CamId + "}");

            LayoutTabItem tab;
            // The target tab flashes when it is not the current tab. This happens before the
            // capacity check, so a full tab still flashes even though no window is added.
            if (this.m_lytUIMngr.TabControl != null
                && tabIdx != this.m_lytUIMngr.TabControl.Items.IndexOf(this.m_lytUIMngr.CurrentTabItem))
            {
                tab = this.m_lytUIMngr.TabControl.Items[tabIdx] as LayoutTabItem;
                tab.StartFlashing();
            }

            // Reports the refusal to callers through HasReachedMaxVW instead of an exception.
            if (m_lytUIMngr.GetVWCountInTab(tabIdx) == MAXNUM_OF_VW)
            {
                this.m_maxVW = true;
                return false;
            }
            this.m_maxVW = false;

            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO,
                     "AddVwToDynamicLayout(" + mh + ") {"
                     + "LayoutInfo-BEFORE(Name:" + m_layout.Name + "<>"
                     + "LogicalPath:" + m_layout.LogicalPath
                     + ")}");

            // The name and path are copied out before m_layout is replaced, so the fallback lookup
            // uses the values of the old layout.
            string layoutName = m_layout.Name;
            LYT.LYT_LogicalPath lytLgPath = m_layout.LogicalPath;
            // Reloads m_layout so the window is added to the live layout data and not a stale
            // copy. Without a logical path the tab's active layout is used; otherwise the
            // manager's copy is used, then the app's layout manager. If none is found, m_layout
            // is kept and false is returned.
            LYT.LYT_DynamicLayout foundLayout;
            // With no logical path, the layout comes from the active layout list at tabIdx, so
            // tabIdx must be a valid index into ActiveLytList.
            if (lytLgPath.Empty)
            {
                foundLayout 
                    = m_lytUIMngr.ActiveLytList[tabIdx].Layout as LYT.LYT_DynamicLayout;
            }
            else
            {
                foundLayout = m_lytUIMngr.GetLayoutData(m_layout.Name, m_layout.LogicalPath) as LYT.LYT_DynamicLayout;
                if (null == foundLayout)
                {
                    foundLayout
                        = ((App)Application.Current).LytMngr.GetLayoutInfo(layoutName, lytLgPath) as LYT.LYT_DynamicLayout;
                }
            }
            if (null == foundLayout)
            {
                return false;
            }
            // From here on, every layout call goes to the reloaded object, so the format list,
            // resolution list and unique id all belong to the live layout.
            this.m_layout = foundLayout;
            if (this.m_layout != null)
            {
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO,
                         "AddVwToDynamicLayout(" + mh + ") {"
                         + "LayoutInfo-AFTER(Name:" + m_layout.Name + "<>"
                         + "LogicalPath:" + m_layout.LogicalPath
                         + ")}");
            }

            if (this.m_layout != null)
            {
                // The window takes the layout grid's cell size as its own width and height.
                int width = this.m_layout.Grid.Size.Width;
                int height = this.m_layout.Grid.Size.Height;
                // Horizontal scrolling is turned off in the current view before the window is
                // placed.
                m_lytUIMngr.SrcCurView.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                // Delta is 0, so the data-side position starts at X = 0. The on-screen position is
                // set separately through the margin below.
                LYT.LYT_VideoWindow vw = SetUpVideoWindow(pair, 0);

                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO,
                    "AddVwToDynamicLayout(" + mh + ") {"
                    + "VideoWindowFrameworkElement(SSGID:" + vw.SsgID + "<>"
                    + "CameraID:" + vw.CameraID + "<>"
                    + "VwWidth:" + width + "<>"
                    + "VwHeight:" + height + "<>"
                    + "IsVideoWindow:True)}");

                // Format and resolution are registered under the key SsgID followed by CameraID;
                // the same key is used for the manager's camera list below.
                m_layout.AddToFormatList(vw.SsgID + vw.CameraID, m_layout.ConvertToVVMFormat(vw.VideoFormat));
                m_layout.AddToResolutionList(vw.SsgID + vw.CameraID, vw.Resolution);
                // The id is assigned before AddVW, so the layout stores the window with its final
                // id, and the framework element receives the same id.
                vw.Id = m_layout.GetUniqueId();
                m_layout.AddVW(vw);
                // The sizes come from the grid cell size read above; the boolean flags are passed
                // to the constructor as they stand.
                VideoWindowFrameworkElement videoWindow = new VideoWindowFrameworkElement(
                    vw.SsgID, vw.CameraID, width, height, true, false, false);

                //only want to show close is part of expanded dynamic layout
                videoWindow.controlMenuItemCloseWindow.IsEnabled = false;
                // Close and callout mode are switched off in this window's menus; removal goes
                // through the delegate registered on the next line instead.
                videoWindow.MenuItemCalloutModeInVideoWindow.IsEnabled = false;
                // Removing the window calls the manager's RemoveVWFromDynamicLayout, so the
                // manager, not this player, handles the removal.
                videoWindow.RegisterRemoveSelf(new VideoWindowFrameworkElement.RemoveSelfDelegate(m_lytUIMngr.RemoveVWFromDynamicLayout));
                videoWindow.VideoWindowId = vw.Id;

                // The position is worked out before the window is added to the grid, so
                // GetSnappedPoints sees only the windows that already exist.
                Point p = DeterminePosition(videoWindow, layout);

                Thickness margin = new Thickness();
                margin.Top = p.Y;
                margin.Left = p.X;
                videoWindow.Margin = margin;
                // The margin's top-left corner becomes the window's place in the layout grid.
                layout.AddVideoWindow(videoWindow, isLoadLayout);

                // Registering the key lets the manager count this camera as active; the status bar
                // refresh that follows relies on it.
                m_lytUIMngr.AddToLayoutCamList(vw.SsgID + vw.CameraID);

                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO,
                     "AddVwToDynamicLayout(" + mh + ") {"
                     + vw.SsgID + "<>"
                     + vw.CameraID + " was added to LayoutCamList.}");

                // Both the live status bar and the timeline's playback count are refreshed,
                // because each keeps its own total.
                m_lytUIMngr.RefreshStatusBarCallback(CMN.StatusBarItem.TOTALACTIVECAMERAS);

                TimelineUI timelineUI = ViewerUIUtilities.GetCurMainWindow().TimelineUI;

                timelineUI.RefreshStatusBarCallback(CMN.StatusBarItem.TOTALOFPLAYBACKVIDEOWINDOW);

                // The pair is recorded only after the window is fully set up, so an exception
                // earlier in this method leaves the pair out of the duplicate check.
                m_videoWindowList.Add(videoWindow);

                m_ssgCamIdPairList.Add(pair);

                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO,
                     "AddVwToDynamicLayout(" + mh + ") {"
                     + vw.SsgID + "<>"
                     + vw.CameraID + " was shown successfully.}");

                // Auto adjust grid size
                m_lytUIMngr.AutoAdjustLayoutGridSize();

                // The grid is resized after the window and lists are updated, so the new window is
                // included in the adjustment.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds layout data for one camera with fixed defaults: no mode, MPEG4, CIF resolution
        /// and the current time as time code. The SSG name, host and port are looked up through the
        /// SSG communication manager.
        /// </summary>
        public LYT.LYT_VideoWindow SetUpVideoWindow(VCM.VCM_SsgCamIdPair ssgCamIdPair, double delta)
        {
            try
            {

                LYT.LYT_VideoWindow vw = new LYT.LYT_VideoWindow();
                // If either id is empty, the window is returned with only constructor defaults.
                // Callers then read its empty ids without being told the setup was skipped.
                if (vw != null && (!string.Equals(ssgCamIdPair.SsgId, string.Empty))
                    && (!string.Equals(ssgCamIdPair.CamId, string.Empty)))
                {
                    vw.CameraID = ssgCamIdPair.CamId;
                    vw.SsgID = ssgCamIdPair.SsgId;
                    // Delta is used only as the horizontal position; the vertical position keeps
                    // its default.
                    CMN.Position p = new CMN.Position();
                    p.X = delta;
                    vw.Position = p;

                    vw.Mode = CMN.VWMode.VWMODE_NONE;
                    vw.TimeCode = DateTime.Now;
                    // These are fixed values, not read from the camera. AddVwToDynamicLayout
                    // registers them in the layout's format and resolution lists.
                    vw.VideoFormat = VVM.VideoFormatType.MPEG4;
                    vw.Resolution = VVM.VWResolutionType.RESOLUTION_CIF;
                    //Setting the SsgName
                    vw.SsgName = SSC.SSC_SSGCommMngr.GetInstance().GetSSGName(vw.SsgID);

                    string hostname = string.Empty;
                    int port = 0;
                    // The host and port are filled through ref parameters; if the manager leaves
                    // them untouched, the window keeps an empty host and port 0.
                    SSC.SSC_SSGCommMngr.GetInstance().GetSSGHostAndPort(vw.SsgID, ref hostname, ref port);
                    vw.HostName = hostname;
                    vw.Port = port;
                }
                return vw;
            }
            catch
            {
                // Any exception during setup yields null instead of a partly built window.
                return null;
            }
        }


        /// <summary>
        /// Collects the top-left corners of the grid's video windows that sit exactly on cell
        /// boundaries. Children that are not video windows, or that are off-grid, are ignored.
        /// </summary>
        public Collection<Point> GetSnappedPoints(System.Drawing.Size gridSize, Grid grid)
        {
            Collection<Point> snappedPoints = new Collection<Point>();
            for (int i = 0; i < grid.Children.Count; i++)
            {
                // The grid may hold other kinds of children; the as-cast filters them out.
                VideoWindowFrameworkElement Vwf = grid.Children[i] as VideoWindowFrameworkElement;
                if (Vwf != null)
                {
                    Point point = new Point();
                    point.X = Vwf.Margin.Left;
                    point.Y = Vwf.Margin.Top;

                    // Only snapped position are recorded.
                    if (Vwf.Margin.Left % gridSize.Width == 0 )
                    {
                        // Example: with cells 160 by 120, a margin of (320, 240) is recorded,
                        // while (330, 240) is not because 330 % 160 is 10.
                        if( Vwf.Margin.Top % gridSize.Height == 0)
                        {
                            snappedPoints.Add(point);
                        }
                    }


                }

            }
            return snappedPoints;
        }
        #endregion


        #region Private Methods

        //set up the priority to int
        //high will say 1, 
        private int ConvertPriorityToInt(string priority)
        {
            // Maps the names Lowest to Highest to their EVT priority values, matched exactly and
            // case-sensitively. Empty, null or unknown text gives 0.
            int result = 0;
            if (!string.IsNullOrEmpty(priority))
            {
                if (0 == string.Compare(priority, "Lowest"))
                {
                    result = (int)EVT.Event.Priority.LOWEST;
                }
                else if (0 == string.Compare(priority, "Low"))
                {
                    result = (int)EVT.Event.Priority.LOW;
                }
                else if (0 == string.Compare(priority, "Medium"))
                {
                    result = (int)EVT.Event.Priority.MEDIUM;
                }
                else if (0 == string.Compare(priority, "High"))
                {
                    result = (int)EVT.Event.Priority.HIGH;
                }
                else if (0 == string.Compare(priority, "Highest"))
                {
                    result = (int)EVT.Event.Priority.HIGHEST;
                }

            }
            // The caller compares this value with the event's numeric priority, so a 0 from
            // unrecognised text takes part in that comparison as it stands.
            return result;
        }

        //Event Priority "is equal or higher than" <> "High"
        //Event Priority "is equal or lower than" <> "High"
        private bool IsEventPriorityAcceptableToOperator(int priority, CMN.DynamicLytRule rule)
        {
            //highest = 1
            int targetPriority = ConvertPriorityToInt(rule.Info);

            // Compares the event's numeric priority with the rule's target, where a smaller number
            // means a higher priority. The comparisons are strict; an equal priority is expected
            // to be caught by the caller's name match. Any operator text other than the two shown
            // gives false.
            bool ok = false;
            if (0 == string.Compare(rule.Oper, "is equal or higher than"))
            {
                // Example: with Highest = 1, a rule "is equal or higher than" High that maps to a
                // larger number accepts an event of priority 1, because 1 < target.
                if (priority < targetPriority)
                    ok = true;
            }
            else if (0 == string.Compare(rule.Oper, "is equal or lower than"))
            {
                // The mirror case: a larger number, meaning a lower priority, is accepted.
                if (priority > targetPriority)
                    ok = true;
            }
            return ok;
        }

        // Event Type <> is <> All events
        private bool FilterByEventType(EventItem item, string oper, string crit)
        {
            // Only operation, sensor, motion and plugin events are evaluated; every other type
            // falls to the default and returns false for both "is" and "isn't".
            bool result = false;
            EVT.EventType eventType = item.Type;
            switch (eventType)
            {
                // These labels share one body, so the criterion mapping and operator checks below
                // apply to all four types.
                case EVT.EventType.EVT_ET_OPERATION:
                case EVT.EventType.Sensor:
                case EVT.EventType.Motion:
                case EVT.EventType.EVT_ET_PLUGIN:
                    // The displayed label is rewritten to the enum name, so it can be compared
                    // with eventType.ToString() below.
                    if(string.Equals(crit, "Operator triggered event"))
                    {
                        crit = "EVT_ET_OPERATION";
                    }
                // "is": "All events" matches everything; otherwise the enum name must equal the
                // criterion. A plugin event can also match one of four plugin labels through its
                // description.
                if (string.Equals(oper, "is"))
                {
                    if (string.Equals(crit, "All events"))
                    {
                        result = true;
                    }
                    else
                    {
                        // Example: a Motion event with criterion "Motion" matches, provided the
                        // enum member's name is exactly that text.
                        if (string.Equals(eventType.ToString(), crit))
                        {
                            result = true;
                        }
                        else if (string.Equals(eventType.ToString(), "EVT_ET_PLUGIN"))
                        {
                            // Plugin events are told apart by searching the event description for
                            // a localized string taken from the application resources.
                            // FindResource throws if the key is missing.
                            if (string.Equals(crit, "Intelligent Function") 
                                && item.EventDescription.Contains(App.Current.FindResource("stringMsgIntelligentFunctionPlugin").ToString()))
                            {
                                result = true;
                            }
                            else if (string.Equals(crit, "Volume Detection")
                                && item.EventDescription.Contains(App.Current.FindResource("stringMsgVolumeDetectionPlugin").ToString()))
                            {
                                result = true;
                            }
                            else if (string.Equals(crit, "Scream Detection") 
                                && item.EventDescription.Contains(App.Current.FindResource("stringConstantScreamDetectionPlugin").ToString()))
                            {
                                result = true;
                            }
                            else if (string.Equals(crit, "Linked Event") 
                                && item.EventDescription.Contains(App.Current.FindResource("stringConstantLinkedEventPlugin").ToString()))
                            {
                                result = true;
                            }
                        }
                    }
                }
                else if (string.Equals(oper, "isn't"))
                {
                    // "isn't" starts from acceptance and clears it on any match that "is" would
                    // accept, so it is the exact opposite of "is" for these four types.
                    result = true;
                    // "isn't All events" rejects every event of these types.
                    if (string.Equals(crit, "All events"))
                    {
                        result = false;
                    }
                    else
                    {
                        if (string.Equals(eventType.ToString(), crit))
                        {
                            result = false;
                        }
                        else if (string.Equals(eventType.ToString(), "EVT_ET_PLUGIN"))
                        {
                            // The same description search as in the "is" branch, with the result
                            // inverted.
                            if (string.Equals(crit, "Intelligent Function") && item.EventDescription.Contains(App.Current.FindResource("stringMsgIntelligentFunctionPlugin").ToString()))
                            {
                                result = false;

                            }
                            else if (string.Equals(crit, "Volume Detection") && item.EventDescription.Contains(App.Current.FindResource("stringMsgVolumeDetectionPlugin").ToString()))
                            {
                                result = false;
                            }
                            else if (string.Equals(crit, "Scream Detection") && item.EventDescription.Contains(App.Current.FindResource("stringConstantScreamDetectionPlugin").ToString()))
                            {
                                result = false;
                            }
                            else if (string.Equals(crit, "Linked Event") && item.EventDescription.Contains(App.Current.FindResource("stringConstantLinkedEventPlugin").ToString()))
                            {
                                result = false;
                            }
                        }
                    }
                }
                break;
                // Event types other than the four above are not matched by either operator.
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Stores or overwrites the window's current top-left margin under SsgId followed by CamId,
        /// so that a later add of the same camera can go back to that spot.
        /// </summary>
        public void RememberVWPosition(VideoWindowFrameworkElement vw)
        {
            // The dictionary is created on first use, which is why the readers check it for null.
            if (m_rememberedPositions == null)
                m_rememberedPositions = new Dictionary<string, Point>();

            // This key must be built the same way as the one in DeterminePosition, or remembered
            // positions are never found.
            string camId = vw.SsgId + vw.CamId;
            Point vwPos = new Point(vw.Margin.Left, vw.Margin.Top);

            // The indexer would also add a missing key; the branch makes the add-or-update
            // explicit.
            if (m_rememberedPositions.ContainsKey(camId))
            {
                m_rememberedPositions[camId] = vwPos;
            }
            else
            {
                m_rememberedPositions.Add(camId, vwPos);
            }
        }

        /// <summary>
        /// Returns the remembered spot for this camera if no snapped window occupies it. Otherwise
        /// it asks the manager for the first free point given the cell size and the occupied
        /// snapped points.
        /// </summary>
        private Point DeterminePosition(VideoWindowFrameworkElement vw, LayoutScrollViewer layout)
        {
            string camId = vw.SsgId + vw.CamId;
            // The occupied points are computed from the live grid, so they reflect windows added
            // or moved since the last call.
            Collection<Point> snappedPoints = GetSnappedPoints(
                m_layout.Grid.Size, layout.LayoutGrid);

            if (null != m_rememberedPositions &&
                m_rememberedPositions.ContainsKey(camId))
            {
                Point p = m_rememberedPositions[camId];
                // Only an exact match on an occupied snapped point rejects the remembered spot. A
                // remembered point that is off the cell grid is never in the list, so it is always
                // returned.
                if (!snappedPoints.Contains(p))
                    return p;
            }

            // Also used when nothing is remembered for this camera.
            return m_lytUIMngr.GetFirstAvailablePoint(layout, m_layout.Grid.Size, snappedPoints);
        }

        /// <summary>
        /// Forgets all remembered positions, so later adds use the manager's first free point. The
        /// dictionary itself is kept for reuse.
        /// </summary>
        public void ClearVWPositions()
        {
            if (this.m_rememberedPositions != null)
                this.m_rememberedPositions.Clear();
        }


        #endregion

    }
}
