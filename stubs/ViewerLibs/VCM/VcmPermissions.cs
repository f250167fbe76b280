// Stand-in for the Viewer's missing configuration manager (VCM_ConfigMngr, see VcmConfigMngr.cs), permissions:
// a group (Configuration/GroupObject) holds Permissions/Permission{PermissionRef = the right's name (RefOf),
// KeywordRef* = tags it is limited to}; a user (UserObject) belongs to groups through
// BelongsTo/GroupObject/ID. The user of each group is the one SSC connected as (StandInGroup.UserName).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using StandIn;

namespace VCM
{
    public partial class VCM_ConfigMngr
    {
        /// <summary>Every permission a group can hold (all values but None).</summary>
        private static readonly VCM_PermissionType[] s_allPermissions =
            ((VCM_PermissionType[])Enum.GetValues(typeof(VCM_PermissionType))).Where(p => p != VCM_PermissionType.None).ToArray();

        /// <summary>The PermissionRef a right is stored and announced under: the server's names for the four camera
        /// rights, the VCM_PermissionType name for the others. A PermissionRef is returned as it is.</summary>
        private static string RefOf(string permission)
        {
            switch (permission)
            {
                case nameof(VCM_PermissionType.LiveViewing): return "ViewLiveVideo";
                case nameof(VCM_PermissionType.Control): return "ControlCameras";
                case nameof(VCM_PermissionType.PlaybackVideo): return "PlaybackRecordedVideo";
                case nameof(VCM_PermissionType.SendReceiveAudio): return "SendAndReceiveAudio";
                default: return permission;
            }
        }

        private XmlNode UserNode(string ssgId)
        {
            string user = StandInServer.FindById(ssgId)?.UserName;
            return string.IsNullOrEmpty(user) ? null : ConfigOf(ssgId)?.SelectSingleNode("UserObject[UserName='" + user.Replace("'", "") + "']");
        }

        /// <summary>The ID of the group the logged-in user belongs to.</summary>
        public string GetConnectedGrpId(string ssgId) { return Text(UserNode(ssgId), "BelongsTo/GroupObject/ID"); }

        private XmlNode PermissionNode(string ssgId, string groupId, string permission)
        {
            return ConfigOf(ssgId)?.SelectSingleNode("GroupObject[ID='" + groupId + "']/Permissions/Permission[PermissionRef='" + RefOf(permission) + "']");
        }

        public bool HasPermission(string ssgId, VCM_PermissionType permission)
        {
            string groupId = GetConnectedGrpId(ssgId);
            return groupId.Length > 0 && PermissionNode(ssgId, groupId, permission.ToString()) != null;
        }

        /// <summary>True when any of the groups grants the permission.</summary>
        public bool HasPermission(Collection<string> ssgIds, VCM_PermissionType permission)
        {
            return ssgIds != null && ssgIds.Any(id => HasPermission(id, permission));
        }

        public bool HasPermissions(Collection<string> ssgIds, VCM_PermissionType permission) { return HasPermission(ssgIds, permission); }

        /// <summary>The permission for a camera: granted to the user's group and, when it is limited to tags, the camera
        /// carries one of them.</summary>
        public bool HasPermissionForCamera(string ssgId, string camId, VCM_PermissionType permission)
        {
            if (!HasPermission(ssgId, permission) || CameraNode(ssgId, camId) == null) return false;
            return HasPermittedTags(GetTagsOfPermission(ssgId, GetConnectedGrpId(ssgId), permission), ssgId, camId);
        }

        public bool HasPermissionForGroup(string ssgId, string groupId, VCM_PermissionType permission)
        {
            return PermissionNode(ssgId, groupId, permission.ToString()) != null;
        }

        public Collection<string> GetTagsOfPermission(string ssgId, string groupId, VCM_PermissionType permission)
        {
            return GetTagsOfPermission(ssgId, groupId, permission.ToString());
        }

        /// <summary>The names of the tags a group's permission is limited to (empty: all cameras).</summary>
        public Collection<string> GetTagsOfPermission(string ssgId, string groupId, string permission)
        {
            Collection<string> tags = new Collection<string>();
            XmlNode p = PermissionNode(ssgId, groupId, permission);
            if (p != null)
                foreach (XmlNode r in p.SelectNodes("KeywordRef"))
                {
                    string name = TransformKeywordRefToName(ssgId, r.InnerText);
                    if (name.Length > 0) tags.Add(name);
                }
            return tags;
        }

        /// <summary>Tags limiting the user's live viewing (the camera permissions follow it).</summary>
        public Collection<string> GetPermittedTags(string ssgId)
        {
            return GetTagsOfPermission(ssgId, GetConnectedGrpId(ssgId), VCM_PermissionType.LiveViewing);
        }

        /// <summary>True when the tag list is empty or the camera carries one of the tags.</summary>
        public bool HasPermittedTags(Collection<string> tags, string ssgId, string camId)
        {
            if (tags == null || tags.Count == 0) return true;
            Collection<string> camTags = GetCameraTags(ssgId, camId);
            return tags.Any(t => camTags.Any(c => string.Equals(c.Trim(), t.Trim(), StringComparison.OrdinalIgnoreCase)));
        }

        public bool AreAllPermissionsEnabled(string ssgId, string groupId)
        {
            return s_allPermissions.All(p => PermissionNode(ssgId, groupId, p.ToString()) != null);
        }

        public bool AreAllPermissionsNotRestricted(string ssgId, string groupId)
        {
            return ConfigOf(ssgId)?.SelectSingleNode("GroupObject[ID='" + groupId + "']/Permissions/Permission[KeywordRef]") == null;
        }

        /// <summary>Grants a permission to a group, limited to the given tags (none: all cameras).</summary>
        public bool EnablePermissionForGroup(string ssgId, VCM_PermissionType permission, string groupId, Collection<string> keywords)
        {
            if (permission == VCM_PermissionType.None) return false;
            List<string> refs = (keywords ?? new Collection<string>()).Where(k => !string.IsNullOrWhiteSpace(k)).Select(k => TransformKeywordNameToRef(ssgId, k)).Distinct().ToList();
            if (!Change(ssgId, cfg => SetPermission(cfg, groupId, permission.ToString(), refs))) return false;
            NotifyPermission(ssgId, groupId, permission.ToString(), new Collection<string>(keywords?.ToList() ?? new List<string>()), true);
            return true;
        }

        public void DisablePermissionForGroup(string ssgId, VCM_PermissionType permission, string groupId)
        {
            if (Change(ssgId, cfg =>
            {
                XmlNode p = cfg.SelectSingleNode("GroupObject[ID='" + groupId + "']/Permissions/Permission[PermissionRef='" + RefOf(permission.ToString()) + "']");
                if (p == null) return false;
                p.ParentNode.RemoveChild(p);
                return true;
            }))
                NotifyPermission(ssgId, groupId, permission.ToString(), new Collection<string>(), false);
        }

        /// <summary>Gives a group every permission, on all cameras.</summary>
        public void EnableAllPermissions(string ssgId, string groupId)
        {
            if (!Change(ssgId, cfg => s_allPermissions.Aggregate(true, (ok, p) => SetPermission(cfg, groupId, p.ToString(), new List<string>()) && ok))) return;
            foreach (VCM_PermissionType p in s_allPermissions) NotifyPermission(ssgId, groupId, p.ToString(), new Collection<string>(), true);
        }

        private static bool SetPermission(XmlElement cfg, string groupId, string permission, List<string> refs)
        {
            XmlNode group = cfg.SelectSingleNode("GroupObject[ID='" + groupId + "']");
            if (group == null) return false;
            permission = RefOf(permission);
            XmlNode list = group.SelectSingleNode("Permissions") ?? group.AppendChild(cfg.OwnerDocument.CreateElement("Permissions"));
            XmlNode p = list.SelectSingleNode("Permission[PermissionRef='" + permission + "']");
            if (p == null) { p = list.AppendChild(cfg.OwnerDocument.CreateElement("Permission")); Add(p, "PermissionRef", permission); }
            foreach (XmlNode r in p.SelectNodes("KeywordRef")) p.RemoveChild(r);
            foreach (string r in refs) Add(p, "KeywordRef", r);
            return true;
        }

        /// <summary>Tells the clients that a group's permission was granted (or changed) or taken away.</summary>
        private void NotifyPermission(string ssgId, string groupId, string permission, Collection<string> keywords, bool enabled)
        {
            permission = RefOf(permission);
            XmlDocument refs = new XmlDocument();
            XmlElement root = refs.CreateElement("Permissions");
            refs.AppendChild(root);
            Add(root, "PermissionRef", permission);
            Fire("Perm", ssgId, groupId, keywords, permission, enabled ? VCM_UpdateType.Enabled : VCM_UpdateType.Removed);
            Fire("PermSpecific", ssgId, groupId, root.SelectNodes("PermissionRef"), enabled ? VCM_UpdateType.AddedToGroup : VCM_UpdateType.CAM_GROUP_CONTROL_PERMISSION_REMOVED);
            if (groupId != GetConnectedGrpId(ssgId)) return;
            Fire("Config", ssgId, ssgId, VCM_UpdateType.StorageServerPermissionUpdate);
            Fire("Config", ssgId, ssgId, keywords.Count > 0 ? VCM_UpdateType.CameraTagsOnlyPermissionUpdate : VCM_UpdateType.GetConfigInfo);
            foreach (string camId in GetCameraIds(ssgId)) Fire("Config", ssgId, camId, VCM_UpdateType.PermissionChanged);
            Fire("Config", ssgId, ssgId, VCM_UpdateType.DataModelUpdated);
        }

        /// <summary>Re-reads the user's permissions for a group into the camera lists.</summary>
        public void UpdatePermissionTable(string ssgId)
        {
            RebuildLists();
        }

        /// <summary>True when the user belongs to the group of that name.</summary>
        public bool IsUserInSameGroup(string userName, string groupName)
        {
            foreach (XmlNode cfg in XmlConfigDOM.DocumentElement.SelectNodes("Configuration"))
            {
                XmlNode user = cfg.SelectSingleNode("UserObject[UserName='" + (userName ?? "").Replace("'", "") + "']");
                if (user == null) continue;
                foreach (XmlNode g in user.SelectNodes("BelongsTo/GroupObject/ID"))
                    if (Text(cfg, "GroupObject[ID='" + g.InnerText + "']/GroupName") == groupName) return true;
            }
            return false;
        }

        /// <summary>Whether the user may edit schedules on a connected group (the schedule editor's camera flag).</summary>
        public bool GetCameraFlagStatus
        {
            get { return XmlConfigDOM.DocumentElement.SelectNodes("Configuration/StorageServerGroupObject/ID").Cast<XmlNode>().Any(n => HasPermission(n.InnerText, VCM_PermissionType.VCM_PermissionScheduleItem)); }
        }
    }
}
