// Stand-in storage server group, configuration part (used by VCM): each group's configuration as the Viewer reads
// it is the <Config><Configuration> child of its <Group> in standin.xml; VCM_ConfigMngr changes it in memory.
using System.Xml;

namespace StandIn
{
    public partial class StandInGroup
    {
        /// <summary>The group's Configuration element (StorageServerGroupObject with its cameras, servers, users...).</summary>
        public XmlElement Configuration { get { return Element.SelectSingleNode("Config/Configuration") as XmlElement; } }

        /// <summary>The cameras the group's network answers for when the Viewer searches (Discoverable/Camera).</summary>
        public XmlNodeList DiscoverableCameras { get { return Element.SelectNodes("Discoverable/Camera"); } }
    }
}
