// Stand-in for the Viewer's missing configuration manager (VCM_ConfigMngr, see VcmConfigMngr.cs), group settings:
// generic changes (ModifyConfig, DeleteFromConfig), users and groups, storage servers
// and their drives, disk management, backup, e-mail settings, the storage server search and extraction from backup.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using StandIn;

namespace VCM
{
    public partial class VCM_ConfigMngr
    {
        private readonly Dictionary<SSC.UpdatedTargetHostInfomationDelegate, string> m_targetHosts = new Dictionary<SSC.UpdatedTargetHostInfomationDelegate, string>();

        public void RegisterForStorageServerStatus(StorageServerStatusUpdateCallback cb) { AddCb("SsStatus", cb); }
        public void UnregisterForStorageServerStatus(StorageServerStatusUpdateCallback cb) { RemoveCb("SsStatus", cb); }

        public void RegisterForUpdatedTargetHostInformation(SSC.UpdatedTargetHostInfomationDelegate cb, string targetHost)
        {
            lock (m_targetHosts) m_targetHosts[cb] = targetHost;
        }

        public void UnregisterForUpdatedTargetHostInformation(SSC.UpdatedTargetHostInfomationDelegate cb)
        {
            lock (m_targetHosts) m_targetHosts.Remove(cb);
        }

        /// <summary>Looks for the stand-in groups' storage servers that answer, and tells those waiting for a host that
        /// it was found.</summary>
        public void StartFindSS()
        {
            List<KeyValuePair<SSC.UpdatedTargetHostInfomationDelegate, string>> waiting;
            lock (m_targetHosts) waiting = m_targetHosts.ToList();
            foreach (StandInGroup g in StandInServer.Groups.Where(g => g.IsOnline))
                foreach (var w in waiting.Where(w => string.Equals(w.Value, g.Host, StringComparison.OrdinalIgnoreCase)))
                    w.Key();
        }

        public void StopFindSS() { }   // StartFindSS answers at once; no search is left running to stop

        private bool MayChange(string ssgId, string element)
        {
            switch (element)
            {
                case "CameraObject": case "CameraServerObject": return HasPermission(ssgId, VCM_PermissionType.VCM_PERM_EDITCAMERA);
                case "GroupObject": case "UserObject": return HasPermission(ssgId, VCM_PermissionType.EditUsersAndGroups);
                case "ScheduleObject": case "SpecialDayObject": return HasPermission(ssgId, VCM_PermissionType.VCM_PermissionScheduleItem);
                default: return HasPermission(ssgId, VCM_PermissionType.EditSSGSettings);
            }
        }

        /// <summary>The node of the configuration the given node stands for: same element name and ID (or the single element
        /// of that name when it has no ID).</summary>
        private static XmlNode Counterpart(XmlElement cfg, XmlNode node)
        {
            string id = Text(node, "ID");
            if (cfg.LocalName == node.LocalName) return cfg;
            string match = node.LocalName + "[ID='" + id.Replace("'", "") + "']";
            if (id.Length > 0) return cfg.SelectSingleNode(match) ?? cfg.SelectSingleNode("descendant::" + match);
            return cfg.SelectSingleNode("descendant::" + node.LocalName);
        }

        public bool ModifyConfig(string ssgId, XmlNode node)
        {
            VCM_ProtocolError error;
            return ModifyConfig(ssgId, node, out error);
        }

        public bool ModifyConfig(string ssgId, XmlNode node, out ViewerError error)
        {
            VCM_ProtocolError e;
            bool ok = ModifyConfig(ssgId, node, out e);
            error = ok ? ViewerError.FirstError : ViewerError.ConfigUpdateFailed;
            return ok;
        }

        /// <summary>Replaces the configuration node the given (edited) node stands for, then tells the clients what
        /// changed.</summary>
        public bool ModifyConfig(string ssgId, XmlNode node, out VCM_ProtocolError error)
        {
            error = VCM_ProtocolError.VCM_NO_ERROR;
            XmlElement cfg = ConfigOf(ssgId);
            XmlNode old = cfg == null || node == null ? null : Counterpart(cfg, node);
            if (old == null) { error = VCM_ProtocolError.PROTOCOL_CONFIGURATION_CANNOT_CONNECT_SERVER; return false; }
            if (!MayChange(ssgId, node.LocalName)) { error = VCM_ProtocolError.HttpAuthenticationFailure; return false; }
            // The group refuses e-mail settings with an address that is not name@host.
            foreach (XmlNode a in node.SelectNodes("descendant-or-self::EmailAddressTo|descendant-or-self::EmailAddressFrom"))
                if (!System.Text.RegularExpressions.Regex.IsMatch(a.InnerText.Trim(), @"^[^@\s]+@[^@\s]+$"))
                {
                    error = VCM_ProtocolError.PROTOCOL_CONFIGURATION_OPERATION_CANCELLED;
                    return false;
                }
            XmlNode edited = node.CloneNode(true);
            if (node.LocalName == "CameraServerObject")
            {
                bool moved = Text(edited, "Host") != Text(old, "Host") || Text(edited, "Port") != Text(old, "Port");
                XmlElement cam = (XmlElement)FindDiscoverable(ssgId, Text(edited, "Host"), Text(edited, "Port"));
                if (moved && cam == null) { error = VCM_ProtocolError.PROTOCOL_CONFIGURATION_CANNOT_CONNECT_SERVER; return false; }
                // The edited node carries the password as typed; the group keeps it encoded.
                if (cam != null && (cam.GetAttribute("user") != Text(edited, "User") || cam.GetAttribute("password") != Text(edited, "Password")))
                {
                    error = VCM_ProtocolError.HttpAuthenticationFailure;
                    return false;
                }
                Set(edited, "Password", EncodePassword(Text(edited, "Password")));
            }
            Dictionary<string, string> oldTagNames = node.LocalName == "StorageServerGroupObject" ? TagNames(old) : null;
            XmlNode before = old.CloneNode(true);
            if (!Change(ssgId, c =>
            {
                XmlNode target = Counterpart(c, edited);
                if (target == null) return false;
                XmlNode copy = c.OwnerDocument.ImportNode(edited, true);
                if (target == c) { c.InnerXml = copy.InnerXml; return true; }
                target.ParentNode.ReplaceChild(copy, target);
                if (copy.LocalName == "GroupObject")
                    foreach (XmlNode m in c.SelectNodes("UserObject/BelongsTo/GroupObject[ID='" + Text(copy, "ID") + "']")) Set(m, "GroupName", Text(copy, "GroupName"));
                return true;
            }))
            {
                error = VCM_ProtocolError.PROTOCOL_CONFIGURATION_CANNOT_CONNECT_SERVER;
                return false;
            }
            NotifyModified(ssgId, before, edited, oldTagNames);
            return true;
        }

        private static Dictionary<string, string> TagNames(XmlNode ssgObj)
        {
            return ssgObj.SelectNodes("descendant::Keywords/Keyword").Cast<XmlNode>().GroupBy(k => Text(k, "ID")).ToDictionary(g => g.Key, g => Text(g.First(), "Name"));
        }

        private void NotifyModified(string ssgId, XmlNode before, XmlNode after, Dictionary<string, string> oldTagNames)
        {
            string id = Text(after, "ID");
            switch (after.LocalName)
            {
                case "CameraObject":
                    Fire("Config", ssgId, id, VCM_UpdateType.CameraConfig);
                    if (before.SelectSingleNode("Keywords")?.InnerXml != after.SelectSingleNode("Keywords")?.InnerXml)
                    {
                        Fire("Config", ssgId, id, VCM_UpdateType.CameraKeywords);
                        Fire("ConfigNotify", ssgId, ssgId, VCM_UpdateType.TYPE_GROUP_TAG_MODIFIED);
                    }
                    Fire("ConfigNotify", ssgId, id, VCM_UpdateType.TYPE_CAMERA);
                    Fire("Camera", ssgId, new Collection<string> { id }, VCM_UpdateType.CameraConfig, false);
                    break;
                case "CameraServerObject":
                    Collection<string> camIds = IdsOf(after.SelectNodes("Cameras/CameraObject"));
                    Fire("Config", ssgId, id, VCM_UpdateType.CameraConfig);
                    if (Text(before, "Enabled") != Text(after, "Enabled"))
                    {
                        bool on = Text(after, "Enabled") != "false";
                        Fire("Config", ssgId, id, on ? VCM_UpdateType.VCM_UPDTYPE_ENABLE_CAMERASERVER : VCM_UpdateType.VCM_UPDTYPE_DISABLE_CAMERASERVER);
                        Fire("CamServer", ssgId, id, camIds, VCM_UpdateType.TYPE_CAMERA_ON_OFF);
                        foreach (string camId in camIds)
                        {
                            Fire("ConfigNotify", ssgId, camId, VCM_UpdateType.TYPE_CAMERA_ON_OFF);
                            Fire("CamStatus", ssgId, camId, GetCameraStatus(ssgId, camId));
                            Fire("CamStatusChange", ssgId, camId, GetCameraStatus(ssgId, camId));
                        }
                    }
                    foreach (string camId in camIds)
                    {
                        Fire("ConfigNotify", ssgId, camId, VCM_UpdateType.TYPE_CAMERA_SERVER_DISCONNECTED);
                        Fire("ConfigNotify", ssgId, camId, VCM_UpdateType.TYPE_CAMERA_SERVER_CONNECTED);
                    }
                    break;
                case "StorageServerGroupObject":
                    if (Text(before, "StorageServerGroupName") != Text(after, "StorageServerGroupName"))
                    {
                        Fire("Config", ssgId, ssgId, VCM_UpdateType.ServerName);
                        Fire("SsgList", ssgId);
                    }
                    foreach (var t in TagNames(after))
                    {
                        string oldName;
                        if (oldTagNames.TryGetValue(t.Key, out oldName) && oldName != t.Value) Fire("TagName", oldName, t.Value, ssgId);
                    }
                    Fire("Config", ssgId, ssgId, VCM_UpdateType.ADD_SG_ITEM);
                    Fire("AdvSsg", ssgId, true);
                    break;
                case "EventSettings":
                    Fire("Email");
                    Fire("AdvSsg", ssgId, false);
                    break;
                case "DiskManagement": case "RetainedHistory":
                    Fire("AdvSsg", ssgId, true);
                    Fire("Config", ssgId, ssgId, VCM_UpdateType.UpdateType_SSSettingsChanged);
                    break;
                case "StorageServerObject": case "DiskDrive": case "NetworkDrive":
                    Fire("Config", ssgId, id, VCM_UpdateType.StorageServerConfig);
                    Fire("Config", ssgId, id, VCM_UpdateType.UpdateType_SSSettingsChanged);
                    break;
                case "GroupObject": case "UserObject":
                    Fire("UserGroup", ssgId, VCM_UpdateType.UpdateType_UserUpdated);
                    if (after.LocalName == "GroupObject" && id == GetConnectedGrpId(ssgId)) Fire("Config", ssgId, ssgId, VCM_UpdateType.StorageServerPermissionUpdate);
                    break;
                case "SpecialDayObject":
                    Fire("SchedTypes", ssgId, id, VCM_UpdateType.SpecialDayModified);
                    break;
                case "ScheduleObject":
                    NotifySchedule(ssgId, id, VCM_UpdateType.ScheduleModified);
                    break;
            }
            if (after.LocalName == "CameraObject" || after.LocalName == "SpecialDayObject") Fire("Config", ssgId, id, VCM_UpdateType.UPDATE_CONFIG_SAVED);
        }

        /// <summary>Removes the configuration node the given node stands for (a camera server, storage server, user, group,
        /// drive...) and tells the clients.</summary>
        public void DeleteFromConfig(string ssgId, XmlNode node)
        {
            XmlElement cfg = ConfigOf(ssgId);
            XmlNode old = cfg == null || node == null ? null : Counterpart(cfg, node);
            if (old == null || old == cfg || !MayChange(ssgId, node.LocalName)) return;
            string id = Text(old, "ID");
            Collection<string> camIds = IdsOf(old.SelectNodes("descendant-or-self::CameraObject"));
            if (node.LocalName == "CameraServerObject") { getCamIdForDelete = camIds.FirstOrDefault(); IsRemoveCameraSender = true; }
            string userName = Text(old, "UserName"), path = Text(old, "NetworkPath");
            if (!Change(ssgId, c =>
            {
                XmlNode target = Counterpart(c, old);
                if (target == null) return false;
                target.ParentNode.RemoveChild(target);
                if (old.LocalName == "GroupObject")
                    foreach (XmlNode m in c.SelectNodes("UserObject/BelongsTo/GroupObject[ID='" + id + "']")) m.ParentNode.RemoveChild(m);
                return true;
            })) return;
            switch (old.LocalName)
            {
                case "CameraServerObject":
                    NotifyCameras(ssgId, id, camIds, false);
                    break;
                case "StorageServerObject":
                    Fire("Config", ssgId, id, VCM_UpdateType.kSsRemoved);
                    Fire("Config", ssgId, id, VCM_UpdateType.StorageServerConfig);
                    Fire("SsgList", ssgId);
                    break;
                case "UserObject":
                    SetStandInUser(ssgId, userName, null, null);
                    IsRemovedUser = true;
                    Fire("UserGroup", ssgId, VCM_UpdateType.UpdateType_UserUpdated);
                    Fire("SsgStatus", ssgId, VCM_SsgStatusType.UsersChanged);
                    break;
                case "GroupObject":
                    Fire("UserGroup", ssgId, VCM_UpdateType.Removed);
                    break;
                case "NetworkDrive":
                    Fire("NetDriveRemoval", path);
                    break;
                case "SpecialDayObject":
                    Fire("SchedTypes", ssgId, id, VCM_UpdateType.SpecialDayDeleted);
                    break;
            }
            if (old.LocalName == "CameraServerObject" || old.LocalName == "SpecialDayObject") Fire("Config", ssgId, id, VCM_UpdateType.UPDATE_CONFIG_DELETED);
        }

        // ---- users and groups ----

        /// <summary>Keeps the stand-in group's sign-in list (User name= password=) in step with the users of the configuration.</summary>
        private static void SetStandInUser(string ssgId, string oldName, string newName, string password)
        {
            StandInGroup g = StandInServer.FindById(ssgId);
            if (g == null) return;
            lock (StandInServer.SyncRoot)
            {
                string pwd;
                if (oldName != null && g.Users.TryGetValue(oldName, out pwd)) { g.Users.Remove(oldName); password = password ?? pwd; }
                XmlElement e = g.Element.SelectNodes("User").Cast<XmlElement>().FirstOrDefault(u => string.Equals(u.GetAttribute("name"), oldName ?? newName, StringComparison.OrdinalIgnoreCase));
                if (newName == null) { if (e != null) e.ParentNode.RemoveChild(e); return; }
                g.Users[newName] = password ?? string.Empty;
                if (e == null) e = (XmlElement)g.Element.InsertBefore(g.Element.OwnerDocument.CreateElement("User"), g.Element.FirstChild);
                e.SetAttribute("name", newName);
                e.SetAttribute("password", password ?? string.Empty);
            }
        }

        public bool AddUser(string ssgId, VCM_User user)
        {
            XmlElement cfg = ConfigOf(ssgId);
            if (cfg == null || user == null || string.IsNullOrEmpty(user.UserName) || !MayChange(ssgId, "UserObject")
                || cfg.SelectSingleNode("UserObject[UserName='" + user.UserName.Replace("'", "") + "']") != null
                || cfg.SelectSingleNode("GroupObject[ID='" + user.GroupRef + "']") == null) return false;
            string id = "U" + NextId(cfg, "UserObject");
            if (!Change(ssgId, c =>
            {
                XmlNode u = c.InsertAfter(c.OwnerDocument.CreateElement("UserObject"), c.SelectNodes("UserObject|GroupObject|StorageServerGroupObject").Cast<XmlNode>().Last());
                Add(u, "ID", id); Add(u, "UserName", user.UserName);
                XmlNode member = u.AppendChild(c.OwnerDocument.CreateElement("BelongsTo")).AppendChild(c.OwnerDocument.CreateElement("GroupObject"));
                Add(member, "ID", user.GroupRef);
                Add(member, "GroupName", Text(c, "GroupObject[ID='" + user.GroupRef + "']/GroupName"));
                return true;
            })) return false;
            SetStandInUser(ssgId, null, user.UserName, user.Password);
            Fire("UserGroup", ssgId, VCM_UpdateType.UpdateType_UserUpdated);
            return true;
        }

        /// <summary>Stores an edited UserObject (name and group); the sign-in name follows.</summary>
        public bool ModifyUser(string ssgId, XmlNode userObject, string oldUserName)
        {
            string newName = Text(userObject, "UserName");
            XmlElement cfg = ConfigOf(ssgId);
            if (cfg == null || newName.Length == 0 || (newName != oldUserName && cfg.SelectSingleNode("UserObject[UserName='" + newName.Replace("'", "") + "']") != null)) return false;
            if (!ModifyConfig(ssgId, userObject)) return false;
            if (newName != oldUserName) SetStandInUser(ssgId, oldUserName, newName, null);
            return true;
        }

        /// <summary>Changes a user's password when the old one is right.</summary>
        public bool ModifyPassword(string ssgId, string userId, string oldPassword, string newPassword)
        {
            string name = Text(ConfigOf(ssgId), "UserObject[ID='" + userId + "']/UserName");
            StandInGroup g = StandInServer.FindById(ssgId);
            if (name.Length == 0 || g == null || !g.CheckCredentials(name, oldPassword)) return false;
            SetStandInUser(ssgId, name, name, newPassword ?? string.Empty);
            Fire("UserGroup", ssgId, VCM_UpdateType.UpdateType_UserUpdated);
            return true;
        }

        public bool AddGroup(string ssgId, VCM_Group group)
        {
            XmlElement cfg = ConfigOf(ssgId);
            if (cfg == null || group == null || string.IsNullOrEmpty(group.GroupName) || !MayChange(ssgId, "GroupObject")
                || cfg.SelectSingleNode("GroupObject[GroupName='" + group.GroupName.Replace("'", "") + "']") != null) return false;
            string id = "G" + NextId(cfg, "GroupObject");
            if (!Change(ssgId, c =>
            {
                XmlNode g = c.InsertAfter(c.OwnerDocument.CreateElement("GroupObject"), c.SelectNodes("GroupObject|StorageServerGroupObject").Cast<XmlNode>().Last());
                Add(g, "ID", id); Add(g, "GroupName", group.GroupName);
                g.AppendChild(c.OwnerDocument.CreateElement("Permissions"));
                return true;
            })) return false;
            Fire("UserGroup", ssgId, VCM_UpdateType.Added);
            return true;
        }

        /// <summary>True when the user is logged in to a storage server of a connected group.</summary>
        public bool IsUserCurrentlyConnected(string userName)
        {
            return XmlConfigDOM.DocumentElement.SelectSingleNode("Configuration/StorageServerGroupObject/StorageServers/StorageServerObject/StorageServerStatusObject/LoggedInUsers/UserDetails[UserName='" + (userName ?? "").Replace("'", "") + "']") != null
                    || StandInServer.Groups.Any(g => g.IsConnected && string.Equals(g.UserName, userName, StringComparison.OrdinalIgnoreCase));
        }

        // ---- storage servers ----

        public int GetStorageServerCount(string ssgId)
        {
            return ConfigOf(ssgId)?.SelectNodes("StorageServerGroupObject/StorageServers/StorageServerObject").Count ?? 0;
        }

        public Collection<string> GetSsIpListOfSsg(string ssgId)
        {
            Collection<string> hosts = new Collection<string>();
            XmlElement cfg = ConfigOf(ssgId);
            if (cfg != null) foreach (XmlNode h in cfg.SelectNodes("StorageServerGroupObject/StorageServers/StorageServerObject/Host")) hosts.Add(h.InnerText);
            return hosts;
        }

        /// <summary>Adds a storage server the group's network answers for (Discoverable/StorageServer) and that no group
        /// uses yet.</summary>
        public bool AddStorageServer(string ssgId, VCM_StorageServer server, out VCM_ProtocolError error)
        {
            error = VCM_ProtocolError.VCM_NO_ERROR;
            XmlElement cfg = ConfigOf(ssgId);
            StandInGroup g = StandInServer.FindById(ssgId);
            XmlElement found = g?.Element.SelectNodes("Discoverable/StorageServer").Cast<XmlElement>().FirstOrDefault(s => string.Equals(s.GetAttribute("host"), server.Host, StringComparison.OrdinalIgnoreCase));
            string inUse = "StorageServerGroupObject/StorageServers/StorageServerObject[Host='" + (server.Host ?? "").Replace("'", "") + "']";
            if (cfg == null || !MayChange(ssgId, "StorageServerObject")) error = VCM_ProtocolError.PROTOCOL_CONFIGURATION_CANNOT_ADD_SERVER;
            else if (cfg.SelectSingleNode(inUse) != null) error = VCM_ProtocolError.PROTOCOL_CONFIGURATION_DUPLICATE_SERVER;
            else if (StandInServer.Groups.Any(o => o.Configuration?.SelectSingleNode(inUse) != null)) error = VCM_ProtocolError.PROTOCOL_CONFIGURATION_USED_DIFFERENT_PROFILE;
            else if (found == null) error = VCM_ProtocolError.PROTOCOL_COULD_NOT_CONNECT;
            else if (found.GetAttribute("user") != server.User || found.GetAttribute("password") != server.Password) error = VCM_ProtocolError.HttpAuthenticationFailure;
            if (error != VCM_ProtocolError.VCM_NO_ERROR) return false;
            string id = "SS-" + NextId(cfg, "StorageServerGroupObject/StorageServers/StorageServerObject").ToString("0000");
            Change(ssgId, c =>
            {
                XmlNode list = c.SelectSingleNode("StorageServerGroupObject/StorageServers") ?? c.SelectSingleNode("StorageServerGroupObject").AppendChild(c.OwnerDocument.CreateElement("StorageServers"));
                XmlNode ss = list.AppendChild(c.OwnerDocument.CreateElement("StorageServerObject"));
                Add(ss, "ID", id); Add(ss, "Host", server.Host); Add(ss, "TotalDiskSpaceLimit", "0");
                XmlNode drives = ss.AppendChild(c.OwnerDocument.CreateElement("DiskDrives"));
                foreach (string d in (found.GetAttribute("drives") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] parts = d.Split(':');
                    XmlNode dd = drives.AppendChild(c.OwnerDocument.CreateElement("DiskDrive"));
                    Add(dd, "Letter", parts[0]); Add(dd, "VolumeLabel", "Local Disk"); Add(dd, "TotalDiskSpace", parts.Length > 1 ? parts[1] : "0");
                    Add(dd, "DiskInUse", "false"); Add(dd, "DiskSpaceLimit", "0");
                }
                ss.AppendChild(c.OwnerDocument.CreateElement("NetworkDisks"));
                Add(ss.AppendChild(c.OwnerDocument.CreateElement("StorageServerStatusObject")), "Status", "Started");
                return true;
            });
            Fire("Config", ssgId, id, VCM_UpdateType.UpdateType_SSAdded);
            Fire("Config", ssgId, id, VCM_UpdateType.StorageServerConfig);
            Fire("SsgList", ssgId);
            Fire("SsStatus", ssgId, id, SSC.SSC_StorageServerStatusType.Connected);
            return true;
        }

        /// <summary>The sum of the limits of the drives in use on a storage server (MB).</summary>
        public string GetTotalDiskSpaceLimit(XmlNode storageServer)
        {
            double total = 0, v;
            foreach (XmlNode d in storageServer.SelectNodes("descendant::DiskDrive[DiskInUse='true']|descendant::NetworkDrive[DiskInUse='true']"))
                if (double.TryParse(Text(d, "DiskSpaceLimit"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v)) total += v;
            return ((long)total).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public void ModifyLocalDrive(string ssgId, string ssId, XmlNode diskDrive) { ModifyDrive(ssgId, ssId, diskDrive, "DiskDrives", "DiskDrive", "Letter"); }
        public void ModifyNetworkDrive(string ssgId, string ssId, XmlNode networkDrive) { ModifyDrive(ssgId, ssId, networkDrive, "NetworkDisks", "NetworkDrive", "NetworkPath"); }

        private void ModifyDrive(string ssgId, string ssId, XmlNode drive, string listName, string name, string key)
        {
            if (drive == null || !MayChange(ssgId, "StorageServerObject")) return;
            string keyValue = Text(drive, key);
            bool added = false;
            if (!Change(ssgId, c =>
            {
                XmlNode ss = c.SelectSingleNode("StorageServerGroupObject/StorageServers/StorageServerObject[ID='" + ssId + "']");
                if (ss == null) return false;
                XmlNode list = ss.SelectSingleNode(listName) ?? ss.AppendChild(c.OwnerDocument.CreateElement(listName));
                XmlNode copy = c.OwnerDocument.ImportNode(drive, true), old = list.SelectSingleNode(name + "[" + key + "='" + keyValue.Replace("'", "") + "']");
                if (old == null) { list.AppendChild(copy); added = true; } else list.ReplaceChild(copy, old);
                Set(ss, "TotalDiskSpaceLimit", GetTotalDiskSpaceLimit(ss));
                return true;
            })) return;
            if (added && name == "NetworkDrive") Fire("NetDrive", ssgId, ssId, keyValue);
            Fire("Config", ssgId, ssId, VCM_UpdateType.StorageServerConfig);
            Fire("Config", ssgId, ssId, VCM_UpdateType.UpdateType_SSSettingsChanged);
        }

        /// <summary>Mirror recording (two copies) or one copy per recording (DiskManagement/MirrorRecordingMode).</summary>
        public void SetDiskManagementOption(string ssgId, bool mirror)
        {
            if (MayChange(ssgId, "DiskManagement") && Change(ssgId, c =>
            {
                XmlNode ssg = c.SelectSingleNode("StorageServerGroupObject");
                return Set(ssg.SelectSingleNode("DiskManagement") ?? ssg.AppendChild(c.OwnerDocument.CreateElement("DiskManagement")), "MirrorRecordingMode", mirror ? "true" : "false");
            }))
                Fire("AdvSsg", ssgId, true);
        }

        // ---- backup (StorageServerGroupObject/BackupSettings holds BackupEnabled{BackupSchedule, NetworkPath, ...} or
        // BackupDisabled; BackupStatus tells whether a backup runs) ----

        public bool EnableBackup(string ssgId, XmlNode backupEnabled)
        {
            if (backupEnabled == null || !HasPermission(ssgId, VCM_PermissionType.BackupSchedules)) return false;
            bool ok = Change(ssgId, c => SetBackup(c, c.OwnerDocument.ImportNode(backupEnabled, true)));
            if (ok) Fire("Backup", ssgId, false);
            return ok;
        }

        public bool DisableBackup(string ssgId)
        {
            if (!HasPermission(ssgId, VCM_PermissionType.BackupSchedules)) return false;
            bool ok = Change(ssgId, c => SetBackup(c, c.OwnerDocument.CreateElement("BackupDisabled")));
            if (ok) Fire("Backup", ssgId, false);
            return ok;
        }

        /// <summary>Stops a running backup; false when none runs.</summary>
        public bool StopBackup(string ssgId)
        {
            if (Text(ConfigOf(ssgId), "StorageServerGroupObject/BackupStatus") != "Running") return false;
            bool ok = Change(ssgId, c => Set(c.SelectSingleNode("StorageServerGroupObject"), "BackupStatus", "Stopped"));
            if (ok) Fire("Backup", ssgId, false);
            return ok;
        }

        private static bool SetBackup(XmlElement cfg, XmlNode setting)
        {
            XmlNode ssg = cfg.SelectSingleNode("StorageServerGroupObject");
            XmlNode settings = ssg.SelectSingleNode("BackupSettings") ?? ssg.AppendChild(cfg.OwnerDocument.CreateElement("BackupSettings"));
            settings.RemoveAll();
            settings.AppendChild(setting);
            return true;
        }

        /// <summary>Passwords travel to the group as base 64 of their UTF-8 text.</summary>
        public string EncodePassword(string password) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(password ?? string.Empty)); }

        public string DecodePassword(string encoded)
        {
            try { return Encoding.UTF8.GetString(Convert.FromBase64String(encoded ?? string.Empty)); }
            catch (FormatException) { return encoded; }
        }

        /// <summary>Writes the group's backup of a camera for a time span into the folder: one file holding the camera, the span
        /// and the camera's events recorded in it.</summary>
        public void ExtractFromBackup(string ssgId, string camId, string startUtc, string duration, int fileSplitOption, string folder)
        {
            DateTime start = XmlConvert.ToDateTime(startUtc, XmlDateTimeSerializationMode.Utc);
            DateTime end = start + XmlConvert.ToTimeSpan(duration);
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Backup");
            doc.AppendChild(root);
            root.SetAttribute("group", GetSsgName(ssgId));
            root.SetAttribute("camera", GetCameraName(ssgId, camId));
            root.SetAttribute("cameraId", camId);
            root.SetAttribute("start", startUtc);
            root.SetAttribute("duration", duration);
            root.SetAttribute("split", fileSplitOption.ToString());
            XmlElement events = StandInServer.EventsElement(ssgId);
            if (events != null)
                foreach (XmlElement e in events.SelectNodes("Event[@camera='" + camId + "']"))
                {
                    DateTime? t = StandInServer.EventUtc(e, DateTime.UtcNow);
                    if (t >= start && t <= end) root.AppendChild(doc.ImportNode(e, true));
                }
            string name = string.Concat((GetCameraName(ssgId, camId) + "_" + start.ToString("yyyyMMdd_HHmmss")).Select(ch => Path.GetInvalidFileNameChars().Contains(ch) ? '_' : ch));
            doc.Save(Path.Combine(folder, name + ".bkp"));
        }
    }
}
