using System;
using System.Collections.Generic;

namespace Meldanix.Integrations.Fax.Interfaces
{
    /// <summary>
    /// Defines a connection to a fax server.
    /// </summary>
    public interface IFaxServer : IDisposable
    {
        /// <summary>
        /// Checks the connection to the fax server.
        /// </summary>
        ServerStatus Ping();
        /// <summary>
        /// Gets or sets the service configuration used by this server.
        /// </summary>
        FaxConnectorServiceConfiguration Configuration { get; set; }
        /// <summary>
        /// Runs the rules of the engine against the faxes on this server.
        /// </summary>
        /// <param name="engine">The rules engine.</param>
        /// <returns>The faxes that were loaded during processing.</returns>
        List<IFax> ExecuteRules(RulesEngine engine);
        /// <summary>
        /// Gets a fax by its identifier.
        /// </summary>
        IFax GetFax(object ID);
        /// <summary>
        /// Gets the type of this fax server.
        /// </summary>
        FaxServerType FaxServerType { get; }
        /// <summary>
        /// Gets the names of the fax properties.
        /// </summary>
        List<string> FaxPropertiesList { get; }
        /// <summary>
        /// Marks or unmarks the faxes with the specified handles.
        /// </summary>
        /// <returns>The number of faxes marked.</returns>
        int MarkFaxesByHandles(bool Mark, List<object> faxHandles);
        /// <summary>
        /// Marks or unmarks the faxes of a permission object within a time range.
        /// </summary>
        /// <returns>The number of faxes marked.</returns>
        int MarkFaxes(bool markFax, PermissionObject permissionObject, DateTime startTime, DateTime endTime);
        /// <summary>
        /// Gets the permission objects of this server.
        /// </summary>
        HashSet<PermissionObject> PermissionObjects { get; }
        /// <summary>
        /// Gets the users of this server.
        /// </summary>
        List<string> UserList { get; }
    }
}
