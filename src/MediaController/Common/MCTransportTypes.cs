namespace Encore.MediaController.Common
{
    /// <summary>
    /// The media that settings are carried to the device on.
    /// </summary>
    public enum MCTransportTypes
    {
        /// <summary>No media.</summary>
        None,
        /// <summary>Not known.</summary>
        Unknown,
        /// <summary>A direct connection to the device.</summary>
        DirectConnect,
        /// <summary>A smart card.</summary>
        SmartCard,
        /// <summary>An SD memory card.</summary>
        MemoryCard,
        /// <summary>An SD memory card written by the sleep mapper.</summary>
        SleepMapper,
        /// <summary>The device's modem.</summary>
        Modem,
        /// <summary>Simulated media.</summary>
        SimulatedMedia
    }
}
