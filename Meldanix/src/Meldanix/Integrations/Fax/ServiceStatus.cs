using System.ServiceProcess;

namespace Meldanix.Integrations.Fax
{
    /// <summary>
    /// Defines a healthchecked service status
    /// </summary>
    public class ServiceStatus
    {
        /// <summary>
        /// A new status reads Stopped until it is filled in.
        /// </summary>
        public ServiceStatus()
        {
            Status = System.ServiceProcess.ServiceControllerStatus.Stopped;
        }
        /// <summary>
        /// Gets or sets the service controller status. This is the current status of the service.
        /// </summary>
        public ServiceControllerStatus Status { get; set; }
        /// <summary>
        /// Gets or sets the DMS status.
        /// </summary>
        public ServerStatus DMSStatus { get; set; }
        /// <summary>
        /// Gets or sets the fax server status.
        /// </summary>
        public ServerStatus FaxStatus { get; set; }
    }
    /// <summary>
    /// Unknown is the default value of a new ServiceStatus server field.
    /// </summary>
    public enum ServerStatus
    {
        Unknown,
        Invalid,
        Valid
    }
}
