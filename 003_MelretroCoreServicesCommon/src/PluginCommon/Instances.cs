using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PluginCommon
{
    /// <summary>
    /// A monitored server instance, discovered or managed by one or more products, with its tags.
    /// </summary>
    [DataContract]
    public class ProductInstance
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Owner { get; set; }
        [DataMember] public string Location { get; set; }
        [DataMember] public bool IsManaged { get; set; }
        [DataMember] public Tags Tags { get; set; } = new Tags();
    }

    [CollectionDataContract]
    public class ProductInstances : List<ProductInstance>
    {
    }

    /// <summary>
    /// An instance to add (POST /Instances); an existing instance of the same name is updated instead.
    /// </summary>
    [DataContract]
    public class CreateInstance
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Owner { get; set; }
        [DataMember] public string Location { get; set; }
        [DataMember] public bool IsManaged { get; set; }
        [DataMember] public Tags Tags { get; set; } = new Tags();
    }

    [CollectionDataContract]
    public class CreateInstances : List<CreateInstance>
    {
    }

    /// <summary>
    /// The outcome for one CreateInstance: the instance as stored and what was done (or the error message).
    /// </summary>
    [DataContract]
    public class CreateInstanceResult
    {
        [DataMember] public ProductInstance Instance { get; set; }
        [DataMember] public string Action { get; set; }
    }

    [CollectionDataContract]
    public class CreateInstanceResults : List<CreateInstanceResult>
    {
    }

    /// <summary>
    /// The ids of the instances a product manages (POST /Products/{id}/RegisterInstances).
    /// </summary>
    [CollectionDataContract]
    public class RegisterProductInstances : List<int>
    {
    }

    /// <summary>
    /// The ids of the instances to set on a tag.
    /// </summary>
    [CollectionDataContract]
    public class SetInstances : List<int>
    {
    }

    /// <summary>
    /// Tag names.
    /// </summary>
    [CollectionDataContract]
    public class Tags : List<string>
    {
    }

    /// <summary>
    /// A list of ids (e.g. the users to delete).
    /// </summary>
    [CollectionDataContract]
    public class IntIds : List<int>
    {
    }
}
