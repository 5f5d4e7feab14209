using Meldanix.Integrations.Fax.Interfaces;

namespace Meldanix.Integrations.Fax.Adapter
{
    /// <summary>
    /// Creates the fax server the service works with. The service finds this class and its method
    /// by name.
    /// </summary>
    public static class Factory
    {
        /// <summary>
        /// Creates the fax server for the configuration. It connects on first use.
        /// </summary>
        public static IFaxServer CreateFaxServer(FaxConnectorServiceConfiguration configuration)
        {
            return new ComFaxServer(configuration);
        }
    }
}
