/*
 * Serializable record naming a storage server group by ID and display name, plus the user name
 * used to log in to that storage server; all three properties are DataMembers.
 */
using System.Runtime.Serialization;

namespace ViewerAPI
{
    [DataContract]
    public class StorageServerGroupInfo
    {
        private string storageServerGroupId = string.Empty;
        private string storageServerGroupName = string.Empty;
        /// <summary>
        /// Empty by default, and nothing here checks that a login name is set before the object is
        /// serialized.
        /// </summary>
        private string loginUserName = string.Empty;

        [DataMember]
        public string StorageServerGroupId
        {
            get { return storageServerGroupId; }
            set { storageServerGroupId = value; }
        }

        [DataMember]
        public string StorageServerGroupName
        {
            get { return storageServerGroupName; }
            set { storageServerGroupName = value; }
        }

        /// <summary>
        /// 저장서버에 로그인 할까 사용자 ID
        /// </summary>
        [DataMember]
        public string LoginUserName
        {
            get { return loginUserName; }
            set { loginUserName = value; }
        }

    }
}
