namespace Encore.MediaController.Common
{
    /// <summary>
    /// An encoded setting: the bytes that go to the device.
    /// </summary>
    public class Setting
    {
        /// <summary>
        /// The kind of setting.
        /// </summary>
        public MediaControllerSettingType Type { get; set; }

        /// <summary>
        /// The encoded bytes.
        /// </summary>
        public byte[] Value { get; set; }

        /// <summary>
        /// Whether the device uses the setting only once.
        /// </summary>
        public bool UseOnce { get; set; }

        /// <summary>
        /// The configuration parameter type of the packet.
        /// </summary>
        public byte ConfigID { get; set; }
    }
}
