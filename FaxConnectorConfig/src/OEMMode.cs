namespace FaxConnectorConfig {
    /// <summary>
    /// Determines how the proxy will communicate with the service
    /// </summary>
    public enum OEMMode 
    {
        /// <summary>
        /// Value 0, so an unset OEMMode means Meldanix; reordering changes that.
        /// </summary>
        Meldanix,
        OEM_QuarevoTorsavel,
        OEM_QuarevoIti,
        OEM_MiroRioECM,
    }
}
