/*
 * Builds one device prescription with two settings sets, a CPAP one and an AutoCPAP one. It
 * encodes that prescription four times through Encoder.EncodeSettings, varying the setting kind
 * and the transport media, and prints each packet as dash-separated hex. Each Print call builds a
 * new prescription through CreatePrescription and CreateSettings, so each encode gets its own
 * object.
 */
using System;
using System.Collections.Generic;
using Encore.BL.Encoder;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.MediaController.Common;

namespace Encore.Example
{
    /// <summary>
    /// Encodes a two-prescription M-series prescription and prints each packet in hex.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The same name goes on the prescription and into the encode call.
        /// </summary>
        private const string DEVICE = "REMstarProMSeries";

        /// <summary>
        /// Prints the smart card, memory card and modem prescriptions and the mask reminder.
        /// </summary>
        public static void Main()
        {
            Print("Smart card prescription", MediaControllerSettingType.DeviceSetting, MCTransportTypes.SmartCard);
            Print("Memory card prescription", MediaControllerSettingType.DeviceSetting, MCTransportTypes.MemoryCard);
            Print("Modem prescription", MediaControllerSettingType.DeviceSetting, MCTransportTypes.Modem);
            // Uses the same prescription as the calls above; only the first settings set carries
            // MaskReminderText and MaskReminderPeriod.
            Print("Memory card mask reminder", MediaControllerSettingType.MaskReminderMessage, MCTransportTypes.MemoryCard);
        }

        private static void Print(string title, MediaControllerSettingType settingType, MCTransportTypes transportMedia)
        {
            Setting setting = Encoder.EncodeSettings(CreatePrescription(), DEVICE, settingType, transportMedia);
            // BitConverter.ToString writes each byte as two hex digits joined by dashes, for
            // example "0A-FF".
            Console.WriteLine(title + ": " + BitConverter.ToString(setting.Value));
        }

        private static DeviceRxData CreatePrescription()
        {
            DeviceRxData prescription = new DeviceRxData();
            prescription.Device = DEVICE;
            prescription.CircuitType = "Passive";
            // DeviceRxSettings is a list, so adding order decides which set is the first
            // prescription and which is the second.
            prescription.DeviceRxSettings.Add(CreateSettings(
                new DeviceRxSetting("Mode", typeof(string), "CPAP"),
                new DeviceRxSetting("ModeAttribute", typeof(string), "Standard"),
                new DeviceRxSetting("Pressure", typeof(decimal), 10.5m),
                new DeviceRxSetting("RampTime", typeof(int), 20),
                new DeviceRxSetting("Humidifier", typeof(string), "ON"),
                new DeviceRxSetting("MaskReminderText", typeof(string), "Replace your mask"),
                new DeviceRxSetting("MaskReminderPeriod", typeof(MaskReminderPeriodSetting), MaskReminderPeriodSetting.SixMonths)));
            // The second set has no single Pressure; it gives MinPressure and MaxPressure instead
            // and carries no mask reminder settings.
            prescription.DeviceRxSettings.Add(CreateSettings(
                new DeviceRxSetting("Mode", typeof(string), "AutoCPAP"),
                new DeviceRxSetting("ModeAttribute", typeof(string), "Flex"),
                new DeviceRxSetting("MinPressure", typeof(decimal), 6.0m),
                new DeviceRxSetting("MaxPressure", typeof(decimal), 15.5m),
                new DeviceRxSetting("RampTime", typeof(int), 10),
                new DeviceRxSetting("Humidifier", typeof(string), "OFF")));
            return prescription;
        }

        private static Dictionary<string, DeviceRxSetting> CreateSettings(params DeviceRxSetting[] settings)
        {
            Dictionary<string, DeviceRxSetting> dictionary = new Dictionary<string, DeviceRxSetting>();
            foreach (DeviceRxSetting setting in settings)
            {
                // Dictionary.Add throws ArgumentException on a repeated key, so each setting ID
                // may appear only once per set.
                dictionary.Add(setting.ID, setting);
            }
            return dictionary;
        }
    }
}
