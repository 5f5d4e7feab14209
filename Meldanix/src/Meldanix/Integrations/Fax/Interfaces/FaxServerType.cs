namespace Meldanix.Integrations.Fax.Interfaces
{
    /// <summary>
    /// The supported fax server products.
    /// </summary>
    public enum FaxServerType
    {
        Unknown = 0,
        RightFax = 1,
        /// <summary>
        /// The values are fixed numbers and 2 is unused, so stored configurations depend on these
        /// exact numbers.
        /// </summary>
        Esker = 3,
        Biscom = 4
    }
}
