namespace Encore.BL.DeviceDefinition.Parser
{
    /// <summary>
    /// A configuration parameter that a device supports, with its family versions.
    /// </summary>
    public class ConfigurationParamter
    {
        /// <summary>
        /// The family version.
        /// </summary>
        public string MajorVersion { get; set; }

        /// <summary>
        /// The family content version.
        /// </summary>
        public string MinorVersion { get; set; }
    }
}
