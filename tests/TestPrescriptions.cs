using System.Collections.Generic;
using Encore.DataContainers.Prescription;

namespace Encore.BL.Encoder.Tests
{
    /// <summary>
    /// Builds prescriptions for the devices of the shipped definitions.
    /// </summary>
    internal static class TestPrescriptions
    {
        public const string MSeries = "REMstarProMSeries";
        public const string Trilogy = "Trilogy200";

        /// <summary>
        /// A prescription for the device with one settings dictionary per prescription.
        /// </summary>
        public static DeviceRxData Create(string device, params Dictionary<string, DeviceRxSetting>[] prescriptions)
        {
            DeviceRxData data = new DeviceRxData();
            data.Device = device;
            data.CircuitType = "Passive";
            foreach (Dictionary<string, DeviceRxSetting> settings in prescriptions)
            {
                data.DeviceRxSettings.Add(settings);
            }
            return data;
        }

        /// <summary>
        /// One prescription's settings, each typed by its value.
        /// </summary>
        public static Dictionary<string, DeviceRxSetting> Settings(params (string Id, object Value)[] settings)
        {
            Dictionary<string, DeviceRxSetting> dictionary = new Dictionary<string, DeviceRxSetting>();
            foreach ((string id, object value) in settings)
            {
                dictionary.Add(id, new DeviceRxSetting(id, value.GetType(), value));
            }
            return dictionary;
        }

        /// <summary>
        /// The M-series CPAP prescription: 10.5 cmH2O, 20 minutes of ramp, humidifier on.
        /// </summary>
        public static Dictionary<string, DeviceRxSetting> MSeriesCpap(params (string Id, object Value)[] more)
        {
            Dictionary<string, DeviceRxSetting> settings = Settings(("Mode", "CPAP"), ("ModeAttribute", "Standard"),
                ("Pressure", 10.5m), ("RampTime", 20), ("Humidifier", "ON"));
            foreach (KeyValuePair<string, DeviceRxSetting> setting in Settings(more))
            {
                settings.Add(setting.Key, setting.Value);
            }
            return settings;
        }
    }
}
