using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PluginCommon
{
    /// <summary>
    /// The state of a part the service depends on, when it keeps the service from running normally.
    /// </summary>
    [DataContract]
    public enum ServiceState
    {
        [EnumMember] Starting,
        [EnumMember] Upgrading,
        [EnumMember] LicenseExpired,
        [EnumMember] RepositoryUnavailable
    }

    [DataContract]
    public class ServiceStatus
    {
        public ServiceStatus()
        {
        }

        public ServiceStatus(ServiceState state, Exception exception)
        {
            State = state;
            Message = exception != null ? exception.Message : null;
        }

        [DataMember] public ServiceState State { get; set; }
        [DataMember] public string Message { get; set; }
    }

    /// <summary>
    /// GET /Status: the service version, whether it can run, and the problems that keep it from running.
    /// </summary>
    [DataContract]
    public class GetServiceStatusResponse
    {
        [DataMember] public string Version { get; set; }
        [DataMember] public bool CanRun { get; set; }
        [DataMember] public List<ServiceStatus> ServiceStatuses { get; set; }
    }
}
