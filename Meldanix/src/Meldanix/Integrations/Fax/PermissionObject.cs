/*
 * Holds a named permission entry that data contract serialization can carry, identified by its own
 * ID together with its parent's ID.
 */
using System.Runtime.Serialization;

namespace Meldanix.Integrations.Fax
{
    [DataContract]
    public class PermissionObject
    {
        public PermissionObject(string name, string id, string parentID)
        {
            this.Name = name;
            this.ID = id;
            this.ParentID = parentID;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public string ParentID { get; set; }

        /// <summary>
        /// Two objects are equal when both ID and ParentID match. Name is ignored, so the same
        /// entry under a different name still matches.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool isMatch = false;
            PermissionObject permObj = obj as PermissionObject;
            if ((permObj != null) && (this.ID == permObj.ID) && (this.ParentID == permObj.ParentID))
            {
                isMatch = true;
            }
            return isMatch;
        }

        public override int GetHashCode()
        {
            // The hash combines the same two fields that Equals compares, so equal objects hash
            // alike. A null field joins as empty text, so this does not throw.
            return (this.ID + "||" + this.ParentID).GetHashCode();
        }
    }
}
