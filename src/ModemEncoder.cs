/*
 * Encodes modem-bound settings after checking that the device definition for the prescription's
 * device, circuit type, mode and mode attribute lists a "Modem" encoding. Device settings go
 * through DeviceRxEncoder and come back as raw packet bytes. Mask reminders for a fixed set of
 * device names are built as a UDF version 1 payload, then wrapped in a version 1 set-config
 * request packet. Mask reminders for other devices, and every remaining setting type, are handed
 * to MemoryCardEncoder, so those use its UDF version 2 packets.
 */
using System;
using System.Collections.Generic;
using Encore.BL.DeviceDefinition.Parser;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.Exception;
using Encore.MediaController.Common;
using Encore.Utilities;
namespace Encore.BL.Encoder
{
    /// <summary>
    /// The class responsible for encoding the settings sent through the modem.
    /// </summary>
    internal class ModemEncoder : IEncoder
    {
        #region Implementation of IEncoder

        /// <summary>
        /// Encodes the given setting packet based upon type.
        /// </summary>
        /// <param name="prescription">The prescription.</param>
        /// <param name="device">The device.</param>
        /// <param name="settingType">Type of the setting to encode.</param>
		/// <param name="transportMedia">Transport media to encode for.</param>
        /// <returns></returns>
		public Setting EncodeSettings(DeviceRxData prescription, string device, MediaControllerSettingType settingType, MCTransportTypes transportMedia)
        {
            Setting encodedSetting = null;

            // get the encodings supported by the device and code to pick from the families as required
            string deviceMake = prescription.Device;
            string circuitType = prescription.CircuitType;
            // Mode and mode attribute come only from the first settings dictionary, so
            // DeviceRxSettings must hold at least one entry with both keys.
            string mode = (string)prescription.DeviceRxSettings[0]["Mode"].CurrentValue;
            string modeAttribute = (string)prescription.DeviceRxSettings[0]["ModeAttribute"].CurrentValue;
            IDictionary<string, KeyValuePair<string, string>> supportedEncodings = DeviceDefinitionUtilities.GetSupportedEncodings(deviceMake, circuitType, mode, modeAttribute);
            // The check runs before the setting type is looked at, so even types later delegated
            // to MemoryCardEncoder fail here when the device lacks modem support.
            if ( supportedEncodings.ContainsKey("Modem") == false )
            {
                throw new EncoreNetException( "Device has not the required support for modem encoding: " + deviceMake + "/" + circuitType + "/" + mode + "/" + modeAttribute );
            }

            switch (settingType)
            {
                case MediaControllerSettingType.DeviceSetting:
                    DeviceRxEncoder encoder = new DeviceRxEncoder();
                    // With transportMedia set to Modem, DeviceRxEncoder maps it to the "Modem"
                    // encoding mode and returns the bytes of its "Output" container.
                    byte[] encodedData = encoder.EncodePrescription(prescription, transportMedia);
                    encodedSetting = new Setting();
                    encodedSetting.Type = MediaControllerSettingType.DeviceSetting;
                    // ConfigID is left at its default here, while MemoryCardEncoder reads it from
                    // offset 7 of the packet.
                    encodedSetting.Value = encodedData;
                    break;
                case MediaControllerSettingType.MaskReminderMessage:
                    switch (device)
                    {
                        case "REMstarPlusMSeries":
                        case "REMstarProMSeries":
                        case "REMstarAutoMSeries":
                        case "BiPAPAutoMSeries":
                        case "BiPAPPlusMSeries":
                        case "REMstarMSeries":
                        case "REMstarPhonixMSeries":
                        case "REMstarSomniaMSeries":
                        case "REMstarProEMSeries":
                            encodedSetting = EncodeUDFv1MaskReminderMessage(prescription.DeviceRxSettings[0]);
                            // The bare payload is replaced by the full packet, so Value grows by
                            // 10 bytes: 8 of header and 2 of CRC.
                            encodedSetting.Value = EncodeUDFv1SetConfigRequestPacket(encodedSetting.Value, settingType);
                            break;
                        default:
                            {
                            MemoryCardEncoder sdCardEncoder = new MemoryCardEncoder();
							// The device name passed on is prescription.Device, not the device
							// parameter that chose this branch.
							encodedSetting = sdCardEncoder.EncodeSettings(prescription, prescription.Device, settingType, transportMedia);
                            break;
                            }
                    }
                    break;
                default:
                    {
                        MemoryCardEncoder sdCardEncoder = new MemoryCardEncoder();
						encodedSetting = sdCardEncoder.EncodeSettings(prescription, prescription.Device, settingType, transportMedia);
                        break;
                    }
            }

            return encodedSetting;
        }
        #endregion

        /// <summary>
        /// Encodes the mask reminder message.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        private Setting EncodeUDFv1MaskReminderMessage(IDictionary<string, DeviceRxSetting> deviceSettings)
        {
            Setting encodedSetting = new Setting();
            encodedSetting.Type = MediaControllerSettingType.MaskReminderMessage;
            encodedSetting.UseOnce = true;

            // Reading the indexer directly means the "MaskReminderPeriod" key is required, unlike
            // the text key, which is optional.
            MaskReminderPeriodSetting maskPeriod = (MaskReminderPeriodSetting)deviceSettings["MaskReminderPeriod"].CurrentValue;
            string maskReminderText = string.Empty;

            // Check if the text is there.
            if (deviceSettings.ContainsKey("MaskReminderText") == true)
            {
                maskReminderText = (string)deviceSettings["MaskReminderText"].CurrentValue;
            }

            // The payload is one period byte, one length byte, then the text; "Hi" gives 4 bytes:
            // period, 2, 'H', 'i'.
            int packetLength = 0x02 + (maskReminderText != null ? maskReminderText.Length : 0);

            // The length must fit in one byte, so text over 255 characters throws, and so does a
            // null value stored under the text key.
            if (maskReminderText != null && maskReminderText.Length <= 255)
            {
                encodedSetting.Value = new byte[packetLength];
            }
            else
            {
                throw new EncoreNetException("Mask reminder text length is too big or too small.  Valid range is 0 to 255.");
            }

            // The enum value is stored as-is rather than converted to days, as MemoryCardEncoder
            // does for version 2.
            encodedSetting.Value[0] = (byte)maskPeriod;
            encodedSetting.Value[1] = (byte)maskReminderText.Length;

            // Finally - write the data bytes.
            Array.Copy(System.Text.Encoding.ASCII.GetBytes(maskReminderText), 0, encodedSetting.Value, 2, maskReminderText.Length);

            return encodedSetting;
        }

        /// <summary>
        /// Encode the set configuration request packet. Only use this for UDF Version 1.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="settingType">The setting type.</param>
        private byte[] EncodeUDFv1SetConfigRequestPacket(byte[] data, MediaControllerSettingType settingType)
        {
            // For a 4-byte payload the packet is 14 bytes: offsets 0 to 7 are the header, 8 to 11
            // hold the data and 12 to 13 hold the CRC.
            byte[] encodedSetting = new byte[8 + data.Length + 2];

            encodedSetting[0] = 1; // UDF Version 1

            // Packet Length
            encodedSetting[1] = (byte)(encodedSetting.Length & 0x00ff);
            // The length is stored low byte first, so 14 becomes 0x0E, 0x00.
            encodedSetting[2] = (byte)(encodedSetting.Length >> 8);

            // Packet Type
            encodedSetting[3] = 5;

            // Family version and family content version.
            encodedSetting[4] = 0;
            encodedSetting[5] = 0;
            // The result of Checksum.Sum over the header fills offset 6, so version, length, type
            // and family bytes must already be in place.
            encodedSetting[6] = Checksum.Sum(encodedSetting, 6);

            // Both supported types overwrite 0xff, and any other type throws, so 0xff is never
            // written.
            byte configParameterValue = 0xff;
            switch (settingType)
            {
                case MediaControllerSettingType.MaskReminderMessage:
                    configParameterValue = 0x00;
                    break;
                case MediaControllerSettingType.DeviceSetting:
                    configParameterValue = 0x01;
                    break;
                default:
                    throw new UdfEncodingException("Unsupported configuration parameter for UDFv1");
            }

            encodedSetting[7] = configParameterValue;
            Array.Copy(data, 0, encodedSetting, 8, data.Length);

            // The CRC starts at the config parameter byte at offset 7 and spans data.Length + 1
            // bytes, leaving out the header before it and the two CRC bytes after it. It is stored
            // low byte first.
            ushort checksum = Checksum.CRC16(encodedSetting, 7, data.Length + 1);
            encodedSetting[encodedSetting.Length - 2] = (byte)(checksum & 0x00ff);
            encodedSetting[encodedSetting.Length - 1] = (byte)((checksum & 0xff00) >> 8);


            return encodedSetting;
        }
    }
}
