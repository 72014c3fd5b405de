using System.Runtime.Serialization;

namespace PluginCommon
{
    public enum ChangeType
    {
        Change,
        Delete
    }

    /// <summary>
    /// Tells the products that a shared resource (ResourceType "U": a user) changed or was deleted.
    /// </summary>
    [DataContract]
    public class ChangeNotification
    {
        [DataMember] public int ResourceId { get; set; }
        [DataMember] public string ResourceType { get; set; }
        [DataMember] public ChangeType ChangeType { get; set; }
        [DataMember] public object ChangedObject { get; set; }
    }
}
