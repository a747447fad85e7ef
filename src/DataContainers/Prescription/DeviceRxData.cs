using System.Collections.Generic;

namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A device's prescription: the device it is for and one set of settings per prescription.
    /// </summary>
    public class DeviceRxData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceRxData"/> class with no prescriptions.
        /// </summary>
        public DeviceRxData()
        {
            DeviceRxSettings = new List<Dictionary<string, DeviceRxSetting>>();
        }

        /// <summary>
        /// The device name, as the device definitions name it.
        /// </summary>
        public string Device { get; set; }

        /// <summary>
        /// The circuit type, as the device definitions name it.
        /// </summary>
        public string CircuitType { get; set; }

        /// <summary>
        /// Whether the device erases the prescription once it has been delivered.
        /// </summary>
        public bool EraseAfterDelivery { get; set; }

        /// <summary>
        /// One dictionary of settings, keyed by setting ID, per prescription.
        /// </summary>
        public IList<Dictionary<string, DeviceRxSetting>> DeviceRxSettings { get; set; }
    }
}
