/*
 * Edits a temporary XmlDocument of storage group configurations. In it each Configuration element
 * holds a StorageServerGroupObject with an ID, camera objects with a Schedules list, camera server
 * objects and SpecialDayObject nodes. UpdateTempCache clears the schedules and seeds one default
 * special day per group. CreateTempSchedId and the CreateTempSched methods then build
 * ScheduleObject nodes that point to that special day, and the add, modify and delete methods
 * place them under a camera found through GetSsgConfigNode. ModifyConfig copies groups and camera
 * servers from a cloned configuration into the temporary copy or removes them from it, and
 * CreateSpecialSchedForConfig turns a temporary schedule into a namespaced AddSchedule message.
 * The id counter is shared by all calls on one instance and goes back to zero only through
 * ResetIdCounter.
 */
using System.Xml;

namespace Viewer
{
    public class TempScheduleCacheMngr
    {
        // The XmlDocument is used in order to handle the schedules temporarily when SSG or Camera are added/removed to/from the new configuration.
        const string TempSpecialDayObjTemplate =
        "<ID></ID>" +
        "<SpecialDayName></SpecialDayName>";

        /// <summary>
        /// Inner markup for a new ScheduleObject; the empty ID, SpecialDayRef, StartTime, Duration
        /// and RecordingModes are filled by the two CreateTempSched methods.
        /// </summary>
        const string DummyTemplate =
        "<ID></ID>" +
        "<Special>" +
        "<SpecialDayRef></SpecialDayRef>" +
        "<SpecialTimeRange>" +
        "<StartTime></StartTime>" +
        "<Duration></Duration>" +
        "</SpecialTimeRange>" +
        "</Special>" +
        "<RecordingModes></RecordingModes>";

        /// <summary>
        /// Singleton that builds recording mode XML and supplies the namespace manager for
        /// AddSchedule messages.
        /// </summary>
        private VCM.VCM_ConfigMngr m_configMngr;
        /// <summary>
        /// Shared by every temporary schedule id this instance makes, so ids stay distinct across
        /// cameras until ResetIdCounter sets it back to zero.
        /// </summary>
        private int m_tempIdCounter;

        public TempScheduleCacheMngr()
        {
            m_configMngr = VCM.VCM_ConfigMngr.GetInstance();
        }

        /// <summary>
        /// This method sets the temporary index for the schedule ID to zero.
        /// </summary>
        public void ResetIdCounter()
        {
            m_tempIdCounter = 0;
        }

        /// <summary>
        /// This method removes all schedules from every configuration and assigns a default special day to it.
        /// </summary>
        public void UpdateTempCache(XmlDocument tempCache)
        {

            XmlNodeList storageServerGroupObjectNodes;

            // Selects group objects across every Configuration in the document, so each group's
            // own Configuration is reached through ParentNode.
            storageServerGroupObjectNodes = tempCache.SelectNodes("descendant::StorageServerGroupObject");

            if (storageServerGroupObjectNodes != null && storageServerGroupObjectNodes.Count > 0)
            {
                // Suffix ".1", so the default special day of the group at index 0 gets id "1.1"
                // and the third group gets "3.1".
                string id = '.'.ToString() + "1";

                for (int i = 0; i < storageServerGroupObjectNodes.Count; i++)
                {
                    // Find all cameras and erase all schedules for them
                    XmlNodeList cameraObjectNodes = storageServerGroupObjectNodes[i].ParentNode.SelectNodes("descendant::CameraObject");
                    // Cameras are searched from the parent Configuration, so every camera anywhere
                    // in this group's configuration loses its schedules.
                    if (cameraObjectNodes != null && cameraObjectNodes.Count > 0)
                    {
                        foreach (XmlNode cameraNode in cameraObjectNodes)
                        {
                            XmlNode schedulesNode = cameraNode.SelectSingleNode("descendant::Schedules");
                            // Emptying InnerXml drops all ScheduleObject children but keeps the
                            // Schedules element itself for later appends.
                            schedulesNode.InnerXml = string.Empty;
                        }
                    }

                    // Find special day objects and remove them.
                    XmlNodeList specialDayObjects = storageServerGroupObjectNodes[i].ParentNode.SelectNodes("descendant::SpecialDayObject");
                    if (specialDayObjects != null && specialDayObjects.Count > 0)
                    {
                        // RemoveChild accepts only direct children, so each SpecialDayObject is
                        // expected to sit directly under the Configuration element.
                        foreach (XmlNode node in specialDayObjects)
                        {
                            storageServerGroupObjectNodes[i].ParentNode.RemoveChild(node);
                        }
                    }

                    // Generate new default special day node
                    string specId = (i + 1).ToString() + id;

                    // Created by tempCache so that it can be appended into the same document.
                    XmlNode specialDayNode = tempCache.CreateElement("SpecialDayObject");

                    specialDayNode.InnerXml = TempSpecialDayObjTemplate;

                    // Set the Sched Id for default schedule.
                    XmlNode specIdNode = specialDayNode.SelectSingleNode("descendant::ID");
                    // ID and name get the same value, e.g. "2.1" for the second group.
                    specIdNode.InnerXml = specId;

                    XmlNode specNameNode = specialDayNode.SelectSingleNode("descendant::SpecialDayName");
                    specNameNode.InnerXml = specId;

                    // Add default special day node
                    storageServerGroupObjectNodes[i].ParentNode.AppendChild(specialDayNode);
                }
            }
        }

        /// <summary>
        /// This method removes all schedules from the configuration of the specified SSG and assigns a default special day to it.
        /// </summary>
        public void UpdateTempCache(XmlDocument tempCache, string ssgId)
        {

            XmlNodeList storageServerGroupObjectNodes;

            storageServerGroupObjectNodes = tempCache.SelectNodes("descendant::StorageServerGroupObject");

            if (storageServerGroupObjectNodes != null && storageServerGroupObjectNodes.Count > 0)
            {
                string id = '.'.ToString() + "1";

                // Only the group whose ID child matches ssgId is reset, but its special day id
                // still uses its position among all groups, so it gets the same id the all-groups
                // overload would give it.
                for (int i = 0; i < storageServerGroupObjectNodes.Count; i++)
                {
                    //Do this only for the current SSG
                    if (ssgId != storageServerGroupObjectNodes[i].SelectSingleNode("ID").InnerText)
                    {
                        continue;
                    }

                    // Find all cameras and erase all schedules for them
                    XmlNodeList cameraObjectNodes = storageServerGroupObjectNodes[i].ParentNode.SelectNodes("descendant::CameraObject");
                    if (cameraObjectNodes != null && cameraObjectNodes.Count > 0)
                    {
                        foreach (XmlNode cameraNode in cameraObjectNodes)
                        {
                            XmlNode schedulesNode = cameraNode.SelectSingleNode("descendant::Schedules");
                            // Emptying InnerXml removes all schedules of the camera but keeps the
                            // Schedules element.
                            schedulesNode.InnerXml = string.Empty;
                        }
                    }

                    // Find special day objects and remove them.
                    XmlNodeList specialDayObjects = storageServerGroupObjectNodes[i].ParentNode.SelectNodes("descendant::SpecialDayObject");
                    if (specialDayObjects != null && specialDayObjects.Count > 0)
                    {
                        // As in the other overload, each SpecialDayObject must be a direct child
                        // of the Configuration for RemoveChild to accept it.
                        foreach (XmlNode node in specialDayObjects)
                        {
                            storageServerGroupObjectNodes[i].ParentNode.RemoveChild(node);
                        }
                    }

                    // Generate new default special day node
                    string specId = (i + 1).ToString() + id;

                    XmlNode specialDayNode = tempCache.CreateElement("SpecialDayObject");

                    specialDayNode.InnerXml = TempSpecialDayObjTemplate;

                    // Set the Sched Id for default schedule.
                    XmlNode specIdNode = specialDayNode.SelectSingleNode("descendant::ID");
                    // ID and name again share the value, e.g. "1.1" when the matching group comes
                    // first in the document.
                    specIdNode.InnerXml = specId;

                    XmlNode specNameNode = specialDayNode.SelectSingleNode("descendant::SpecialDayName");
                    specNameNode.InnerXml = specId;

                    // Add default special day node
                    storageServerGroupObjectNodes[i].ParentNode.AppendChild(specialDayNode);
                }
            }
        }

        /// <summary>
        /// This method adds the passed schedule to the schedules of the specified camera in the temporary configuration.
        /// </summary>
        public void AddScheduleToTempCache(XmlNode sched, string ssgId, string camId, XmlDocument tempCache)
        {
            // When the group or the camera is missing, camObj is null and the schedule is dropped
            // without notice.
            XmlNode camObj = GetTempCamObjNode(tempCache, ssgId, camId);

            if (camObj != null)
            {
                XmlNode scheds = camObj.SelectSingleNode("descendant::Schedules");

                // The schedule is appended after any existing ones; it must belong to tempCache,
                // as the CreateTempSched methods ensure, because AppendChild rejects nodes from
                // another document.
                scheds.AppendChild(sched);
            }
        }

        /// <summary>
        /// This method modifies an existing schedule in temporary config according to passed modified schedule.
        /// </summary>
        public void ModifyScheduleInTempCache(XmlNode sched, string ssgId, string camId, string schedId, XmlDocument tempCache)
        {
            XmlNode camObj = GetTempCamObjNode(tempCache, ssgId, camId);

            if (camObj != null)
            {
                // Matches the ScheduleObject whose ID child text equals schedId, anywhere under
                // the camera.
                XmlNode schedNode = camObj.SelectSingleNode("descendant::ScheduleObject[ID='" + schedId + "']");
                if (schedNode != null)
                {
                    XmlNode schedsNode = camObj.SelectSingleNode("descendant::Schedules");
                    if (schedsNode != null)
                    {
                        // RemoveChild needs schedNode to be a direct child of the first Schedules
                        // element found; the replacement is appended, so a modified schedule moves
                        // to the end of the list, and a null sched turns this into a delete.
                        schedsNode.RemoveChild(schedNode);
                        if (sched != null)
                        {
                            schedsNode.AppendChild(sched);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method erases an existing schedule according to passed schedule id.
        /// </summary>
        public void DeleteScheduleInTempCache(XmlDocument tempCache, string ssgId, string camId, string schedId)
        {
            // Missing group or camera leaves the cache unchanged.
            XmlNode camObj = GetTempCamObjNode(tempCache, ssgId, camId);

            if (camObj != null)
            {
                XmlNode schedNode = camObj.SelectSingleNode("descendant::ScheduleObject[ID='" + schedId + "']");
                if (schedNode != null)
                {
                    XmlNode schedsNode = camObj.SelectSingleNode("descendant::Schedules");
                    if (schedsNode != null)
                    {
                        // The schedule must be a direct child of the camera's first Schedules
                        // element for RemoveChild to accept it.
                        schedsNode.RemoveChild(schedNode);
                    }
                }
            }
        }

        /// <summary>
        /// This method updates the start time and duration for an existing schedule.
        /// </summary>
        public void ModifyScheduleStartAndDuration(string ssgId, string schedId, VCM.VCM_SpecialTimeRange specialTimeRange, XmlDocument tempCache)
        {
            // An empty group or schedule id leaves the cache unchanged.
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(schedId))
            {
                XmlNode ssgNode = GetSsgConfigNode(tempCache, ssgId);
                if (ssgNode != null)
                {
                    // Searches the whole group configuration rather than one camera, so the first
                    // schedule with this id in document order is updated; ids from
                    // CreateTempSchedId are distinct within an instance, so that is the intended
                    // one.
                    XmlNode schedObjNode = ssgNode.SelectSingleNode("descendant::ScheduleObject[ID='" + schedId + "']");
                    if (schedObjNode != null)
                    {
                        XmlNode startTimeNode = schedObjNode.SelectSingleNode("descendant::StartTime");
                        // Only the two time values change; the special day reference and recording
                        // modes stay as they were.
                        startTimeNode.InnerText = specialTimeRange.StartTime;

                        XmlNode durationNode = schedObjNode.SelectSingleNode("descendant::Duration");
                        durationNode.InnerText = specialTimeRange.Duration;
                    }
                }
            }
        }

        /// <summary>
        /// This method finds the camera object with the specified camera id in the configuration of the specified SSG.
        /// </summary>
        /// <returns>XmlNode with camera config if it exists</returns>
        private XmlNode GetTempCamObjNode(XmlDocument tempCache, string ssgId, string camId)
        {
            // Stays null when either the group or the camera is not found.
            XmlNode camObj = null;

            // Use SelectSingleNode to express the parent storage group
            XmlNode ssgObj = GetSsgConfigNode(tempCache, ssgId);

            if (ssgObj != null)
            {
                // Set the target to be verified
                camObj = ssgObj.SelectSingleNode("descendant::CameraObject[ID='" + camId + "']");
            }

            return camObj;
        }

        /// <summary>
        /// Returns the Configuration element, not the group object, so callers search its whole
        /// subtree; returns null for a null document or when no group has this ID.
        /// </summary>
        public XmlNode GetSsgConfigNode(XmlDocument doc, string ssgId)
        {
            XmlNode config = null;

            if (doc != null)
            {
                // The filter tests the ID child of the StorageServerGroupObject, which is a direct
                // child of Configuration.
                config = doc.SelectSingleNode("descendant::Configuration[StorageServerGroupObject/ID='" + ssgId + "']");
            }

            return config;
        }

        /// <summary>
        /// This method creates temp schedule id according to specified camera id.
        /// </summary>
        /// <returns>The converted temp id.</returns>
        public string CreateTempSchedId(string camId)
        {
            // An empty camera id returns an empty id and leaves the counter unchanged.
            string tempId = string.Empty;

            if (!string.IsNullOrEmpty(camId))
            {
                // Incremented before use, so after a reset the first id for camera "7" is "7.1"
                // and the next call for camera "8" gives "8.2".
                m_tempIdCounter++;

                tempId = camId + '.'.ToString() + m_tempIdCounter.ToString();
            }

            return tempId;
        }

        /// <summary>
        /// This method is used for creation of temporary schedule items in configuration specified by passed schedule id.
        /// </summary>
        /// <returns>The new temp item</returns>
        public XmlNode CreateTempSchedItem(VCM.VCM_SpecialDaySchedule specialDaysched, string ssgId, string schedId, XmlDocument tempCache)
        {
            // Created by tempCache so the caller can append it to a camera in that same document.
            XmlNode schedNode = tempCache.CreateElement("ScheduleObject");

            schedNode.InnerXml = DummyTemplate;

            if (schedNode != null)
            {
                // Set the Sched Id.
                XmlNode schedIdNode = schedNode.SelectSingleNode("descendant::ID");
                schedIdNode.InnerText = schedId;

                // Check if there is a default special day
                XmlNode specRefNode = schedNode.SelectSingleNode("descendant::SpecialDayRef");

                // Same lookup as GetSsgConfigNode, used here only to check whether the group has a
                // special day at all.
                XmlNode config = tempCache.SelectSingleNode("descendant::Configuration[StorageServerGroupObject/ID='" + ssgId + "']");

                if (config != null)
                {
                    // SpecialDayRef stays empty when the group has no SpecialDayObject; otherwise
                    // it gets the id of the first one, e.g. "1.1" right after UpdateTempCache.
                    XmlNode special = config.SelectSingleNode("descendant::SpecialDayObject");
                    if (special != null)
                    {
                        string specId = GetSpecialIdForTempSchedules(tempCache, ssgId);

                        if (!string.IsNullOrEmpty(specId))
                        {
                            specRefNode.InnerText = specId;
                        }
                    }
                }

                // Set Start time and Duration.
                XmlNode startTimeNode = schedNode.SelectSingleNode("descendant::StartTime");
                // The times are copied as strings in whatever format VCM_SpecialTimeRange holds
                // them.
                startTimeNode.InnerText = specialDaysched.SpecialTimeRange.StartTime;

                XmlNode durationTimeNode = schedNode.SelectSingleNode("descendant::Duration");
                durationTimeNode.InnerText = specialDaysched.SpecialTimeRange.Duration;

                // Recording modes
                XmlNode recModes = m_configMngr.CreateRecordingModes(specialDaysched.RecMode);

                XmlNode recModeNode = schedNode.SelectSingleNode("descendant::RecordingModes");
                // Only the inner XML is taken, so the template's RecordingModes element is kept
                // and receives the children; if recModes is null it stays empty.
                if (recModes != null)
                {
                    recModeNode.InnerXml = recModes.InnerXml;
                }
            }

            return schedNode;
        }

        /// <summary>
        /// This method is used for creation of temporary schedule items in configuration specified by passed schedule id.
        /// </summary>
        /// <returns>The new temp item</returns>
        public XmlNode CreateTempSchedItemFromConfig(XmlNode schedObj, string ssgId, string schedId, XmlDocument tempCache)
        {
            // Like CreateTempSchedItem, but times and recording modes come from an existing
            // schedule node, which may belong to another document; copying text and inner XML
            // avoids importing that node.
            XmlNode schedNode = tempCache.CreateElement("ScheduleObject");

            schedNode.InnerXml = DummyTemplate;

            if (schedNode != null)
            {
                // Set the Sched Id.
                XmlNode schedIdNode = schedNode.SelectSingleNode("descendant::ID");
                schedIdNode.InnerText = schedId;

                // Check if there is a default special day
                XmlNode specRefNode = schedNode.SelectSingleNode("descendant::SpecialDayRef");

                // The special day reference is chosen as in CreateTempSchedItem, from the first
                // SpecialDayObject of the group.
                XmlNode config = tempCache.SelectSingleNode("descendant::Configuration[StorageServerGroupObject/ID='" + ssgId + "']");

                if (config != null)
                {
                    XmlNode special = config.SelectSingleNode("descendant::SpecialDayObject");
                    if (special != null)
                    {
                        string specId = GetSpecialIdForTempSchedules(tempCache, ssgId);

                        if (!string.IsNullOrEmpty(specId))
                        {
                            specRefNode.InnerText = specId;
                        }
                    }
                }

                //Copy Start and Duration
                XmlNode startTimeNode = schedNode.SelectSingleNode("descendant::StartTime");
                XmlNode schedStartTimeNode = schedObj.SelectSingleNode("descendant::StartTime");
                // The source schedule must contain StartTime and Duration elements.
                startTimeNode.InnerText = schedStartTimeNode.InnerText;

                XmlNode durationTimeNode = schedNode.SelectSingleNode("descendant::Duration");
                XmlNode schedDurationTimeNode = schedObj.SelectSingleNode("descendant::Duration");
                durationTimeNode.InnerText = schedDurationTimeNode.InnerText;

                //Copy Recording Modes
                XmlNode recModeNode = schedNode.SelectSingleNode("descendant::RecordingModes");
                XmlNode schedRecModeNode = schedObj.SelectSingleNode("descendant::RecordingModes");
                // A source without RecordingModes leaves the new schedule's modes empty.
                if (schedRecModeNode != null)
                {
                    recModeNode.InnerXml = schedRecModeNode.InnerXml;
                }
            }

            return schedNode;
        }

        /// <summary>
        /// Creates an add schedule message for the specified camera from a schedule of the temporary configuration.
        /// </summary>
        public XmlDocument CreateSpecialSchedForConfig(XmlNode sched, string camId, string specialId)
        {
            //Create dummy schedule
            XmlDocument addSchedDoc = new XmlDocument();

            // All template elements lie in a default namespace, so every query below must use the
            // "nvr" prefix through the config manager's namespace manager, which is expected to
            // map that prefix to this namespace; SequenceNumber is left empty here.
            addSchedDoc.LoadXml("<AddSchedule xmlns=\"http://www.vendor.example/ns/networkcamera/WebviewNVR\">" +
            "<SequenceNumber></SequenceNumber>" +
            "<AddScheduleContainer>" +
            "<CameraRef></CameraRef>" +
            "<ScheduleTemplate>" +
            "<Special>" +
            "<SpecialDayRef></SpecialDayRef>" +
            "<SpecialTimeRange>" +
            "<StartTime></StartTime>" +
            "<Duration></Duration>" +
            "</SpecialTimeRange>" +
            "</Special>" +
            "<RecordingModes></RecordingModes>" +
            "</ScheduleTemplate>" +
            "</AddScheduleContainer>" +
            "</AddSchedule>");

            System.Xml.XmlNamespaceManager nsMngr = m_configMngr.NsMngr;

            if (addSchedDoc != null)
            {
                //Set Camera Ref
                XmlNode camRefNode = addSchedDoc.SelectSingleNode("descendant::nvr:CameraRef", nsMngr);
                if (camRefNode != null)
                {
                    // The new schedule is tied to the given camera, which may differ from the
                    // camera the temporary schedule was stored under.
                    camRefNode.InnerText = camId;
                }

                //Set Special Ref
                XmlNode specRefNode = addSchedDoc.SelectSingleNode("descendant::nvr:SpecialDayRef", nsMngr);
                if (specRefNode != null)
                {
                    // specialId is taken as given, so the caller decides which special day the new
                    // schedule refers to.
                    specRefNode.InnerText = specialId;
                }

                //Set Start Time
                XmlNode startTimeNode = addSchedDoc.SelectSingleNode("descendant::nvr:StartTime", nsMngr);
                if (startTimeNode != null)
                {
                    // The temporary schedule has no namespace, so its nodes are queried without a
                    // prefix.
                    XmlNode schedStartTimeNode = sched.SelectSingleNode("descendant::StartTime");
                    startTimeNode.InnerText = schedStartTimeNode.InnerText;
                }

                //Set Duration
                XmlNode durationTimeNode = addSchedDoc.SelectSingleNode("descendant::nvr:Duration", nsMngr);
                if (durationTimeNode != null)
                {
                    XmlNode schedDurationTimeNode = sched.SelectSingleNode("descendant::Duration");
                    durationTimeNode.InnerText = schedDurationTimeNode.InnerText;
                }

                //Set Rec modes
                XmlNode recModeNode = addSchedDoc.SelectSingleNode("descendant::nvr:RecordingModes", nsMngr);
                if (recModeNode != null)
                {
                    XmlNode schedRecModeNode = sched.SelectSingleNode("descendant::RecordingModes");
                    // Recording modes are copied as raw inner XML from the temporary schedule.
                    recModeNode.InnerXml = schedRecModeNode.InnerXml;
                }
            }

            return addSchedDoc;
        }

        /// <summary>
        /// Returns the default special day id for spacified ssg
        /// </summary>
        public string GetSpecialIdForTempSchedules(XmlDocument tempCache, string ssgId)
        {
            // Returns an empty string when the group or its special day is missing;
            // CreateTempSchedItem then leaves SpecialDayRef empty.
            string specId = string.Empty;

            XmlNode config = GetSsgConfigNode(tempCache, ssgId);

            if (config != null)
            {
                XmlNode sc_ss = config.SelectSingleNode("descendant::SpecialDayObject");
                if (sc_ss != null)
                {
                    // Takes the first SpecialDayObject in document order, which after
                    // UpdateTempCache is the one default special day of the group.
                    specId = sc_ss.SelectSingleNode("descendant::ID").InnerText;
                }
            }

            return specId;
        }

        /// <summary>
        /// This method sets correct config in temp cache before re-update.
        /// </summary>
        public void ModifyConfig(string ssgId, string id, XmlDocument tempCache, XmlDocument configClone, VCM.VCM_UpdateType type, string selectedSsgId)
        {
            // Any other update type leaves the temporary configuration unchanged.
            switch (type)
            {
                case VCM.VCM_UpdateType.CAM_SERVER_ADDED:
                    // For camera server changes, id names the CameraServerObject; additions read
                    // from configClone, removals touch only tempCache.
                    AddCamServerToTemp(ssgId, id, tempCache, configClone);
                    break;

                case VCM.VCM_UpdateType.CAM_SERVER_REMOVED:
                    RemoveCamServerFromTemp(ssgId, id, tempCache);
                    break;

                case VCM.VCM_UpdateType.ADD_SSG: 
                    AddSsgToTemp(ssgId, tempCache, configClone);
                    break;

                case VCM.VCM_UpdateType.DISCONNECT:
                    RemoveSsgFromTemp(ssgId, tempCache);
                    break;

                default:
                    // Do nothing.
                    break;
            }
        }

        /// <summary>
        /// This method add ssg config to temporary configuration.
        /// </summary>
        public void AddSsgToTemp(string ssgId, XmlDocument tempCache, XmlDocument configClone)
        {
            //Get config root node = Configuration
            XmlNode ssgConfig = GetSsgConfigNode(configClone, ssgId);
            // A group that is missing from the clone adds nothing.
            if (ssgConfig != null)
            {
                XmlNode tempConfig = tempCache.CreateElement("Configuration");
                // The content is copied as a string into a new element owned by tempCache, because
                // nodes of configClone cannot be appended there directly; attributes of the source
                // Configuration are not carried over.
                tempConfig.InnerXml = ssgConfig.Clone().InnerXml;
                // Configuration elements sit directly under the root; adding a group that is
                // already present yields a second Configuration with the same ID, and lookups then
                // return the first one.
                tempCache.DocumentElement.AppendChild(tempConfig);
            }
        }

        /// <summary>
        /// This method removes ssg config node from temporary configuration.
        /// </summary>
        public void RemoveSsgFromTemp(string ssgId, XmlDocument tempCache)
        {
            //Get config root node = Configuration
            XmlNode ssgConfig = GetSsgConfigNode(tempCache, ssgId);
            if (ssgConfig != null)
            {
                // Requires the Configuration to be a direct child of the root element, where
                // AddSsgToTemp puts it.
                tempCache.DocumentElement.RemoveChild(ssgConfig);
            }
        }

        /// <summary>
        /// This method appends CameraServerObject to the ssg node in temporary configuration.
        /// </summary>
        private void AddCamServerToTemp(string ssgId, string id, XmlDocument tempCache, XmlDocument configClone)
        {
            // The server definition is read from the cloned configuration, not from the temporary
            // one.
            XmlNode config = GetSsgConfigNode(configClone, ssgId);

            if (config != null)
            {
                XmlNode camServ = GetTempCamServerObj(config, id);
                if (camServ != null)
                {
                    XmlNode newCamServObj = tempCache.CreateElement("CameraServerObject");
                    // Only inner XML is copied into a new element of tempCache, so attributes of
                    // the source server object are dropped.
                    newCamServObj.InnerXml = camServ.InnerXml;

                    XmlNode ssgConfig = GetSsgConfigNode(tempCache, ssgId);
                    if (ssgConfig != null && newCamServObj != null)
                    {
                        // Appended directly under Configuration, which is where
                        // RemoveCamServerFromTemp expects to remove it.
                        ssgConfig.AppendChild(newCamServObj);
                    }
                }
            }
        }

        /// <summary>
        /// This method removes CameraServerObject from temporary configuration.
        /// </summary>
        private void RemoveCamServerFromTemp(string ssgId, string id, XmlDocument tempCache)
        {
            XmlNode config = GetSsgConfigNode(tempCache, ssgId);

            if (config != null)
            {
                XmlNode camServ = GetTempCamServerObj(config, id);
                if (camServ != null)
                {
                    // RemoveChild works only when the server object is a direct child of the
                    // Configuration.
                    config.RemoveChild(camServ);
                }
            }
        }

        /// <summary>
        /// This method returns the target for modifications in the current cache.
        /// </summary>
        private XmlNode GetTempCamServerObj(XmlNode config, string id)
        {
            XmlNode camServ = null;

            if (config != null)
            {
                // Matches the first CameraServerObject with this ID child anywhere under the
                // Configuration.
                camServ = config.SelectSingleNode("descendant::CameraServerObject[ID='" + id + "']");
            }

            return camServ;
        }
    }
}
