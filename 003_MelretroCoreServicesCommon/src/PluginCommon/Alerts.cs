/*
 * Data contracts for the alerts products raise about their instances.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PluginCommon
{
    /// <summary>
    /// An alert raised by a product about one of its instances.
    /// </summary>
    [DataContract]
    public class Alert
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public int ProductId { get; set; }
        [DataMember] public string InstanceName { get; set; }
        [DataMember] public string Category { get; set; }
        [DataMember] public int Severity { get; set; }
        [DataMember] public string Summary { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public DateTime OccurredOn { get; set; }
    }

    /// <summary>
    /// CollectionDataContract makes Alerts serialize as a plain list of Alert items rather than an
    /// object with members.
    /// </summary>
    [CollectionDataContract]
    public class Alerts : List<Alert>
    {
    }
}
