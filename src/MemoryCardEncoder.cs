using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Encore.BL.DeviceDefinition.Parser;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.Exception;
using Encore.Logger;
using Encore.MediaController.Common;
using Encore.Utilities;
using Zentevik.Obtedex.TherapyDataContainers;
namespace Encore.BL.Encoder
{
    /// <summary>
    /// The class responsible for encoding the settings written to the SD Card.
    /// </summary>
    internal class MemoryCardEncoder : IEncoder
    {
        #region UDF Packet Constants

        // CRC Length
        private const int UDF_V2_CRC_LENGTH = 2;
        /// <summary>
        /// Written to byte 0 of every packet this class builds.
        /// </summary>
        private const int UDF_VERSION = 2;

        /// <summary>
        /// Packet type byte for a set-configuration request, written at offset 3.
        /// </summary>
        private const int UDF_PACKET_TYPE_SET_CONFIG_REQUEST = 5;

        // The base minimum length for a valid UDF packet.
        private const int UDF_V2_MASKREMINDER_BASE_PACKET_LENGTH = 14;
        /// <summary>
        /// Fixed bytes around the text: an 8-byte header, a 1-byte length, a 2-byte CRC, for 11 in
        /// all. The mask reminder adds Action and a 2-byte Period, giving 14.
        /// </summary>
        private const int UDF_V2_INSTANTMESSAGE_BASE_PACKET_LENGTH = 11;
        /// <summary>
        /// Matches the alarm offsets 8 to 10 plus a 2-byte CRC, for 13 bytes.
        /// </summary>
        private const int UDF_V2_PATIENTALARMS_LENGTH = 13;
        private const string SETTINGS_ATTRIBUTE_PATIENTID = "PatientID";
        private const string SETTINGS_ATTRIBUTE_INSTANT_MESSAGE_TEXT = "InstantMessageText";

        private const string CONFIG_PARAMETER_MASK_REMINDER = "MaskReminderText";
        private const string CONFIG_PARAMETER_INSTANT_MESSAGE = "InstantMessage";

        /// <summary>
        /// Specifies the offsets to the Packet Data Header used for all packets
        /// </summary>
        public struct CommonPacketOffsets
        {
            /// <summary>
            /// Protocol version number
            /// </summary>
            public const int UdfVersion = 0;

            /// <summary>
            /// Length of packet
            /// </summary>
            public const int Length = 1;

            /// <summary>
            /// Type of packet
            /// </summary>
            public const int PacketType = 3;

            /// <summary>
            /// Family version in MSNibble and Configuration Parameter type in LSNibble
            /// </summary>
            public const int FamilyVersion = 4;

            /// <summary>
            /// FamilyContentVersion in MSNibble and LSNibble is reserved.
            /// </summary>
            public const int FamilyContentVersion = 5;

            /// <summary>
            /// XOR checksum of the header bytes
            /// </summary>
            public const int BCC = 6;

            /// <summary>
            /// Configuration Parameter Type (UDF v2 only)
            /// </summary>
            public const int ConfigurationParameterType = 7;

            /// <summary>
            /// Start of the data field
            /// </summary>
            public const int DataFieldStart = 8;
        }

        /// <summary>
        /// Byte index constants for the Patient Alarm packet
        /// </summary>
        private struct PatientAlarmByteOffsets
        {
            /// <summary>
            /// Represents the Apnea Alarm setting.
            /// </summary>
            public const int ApneaAlarm = 8;

            /// <summary>
            /// Represents the Low Minute Ventilation Alarm setting.
            /// </summary>
            public const int LowMinuteVentilation = 9;

            /// <summary>
            /// Represents the Patient Disconnect Alarm setting
            /// </summary>
            public const int PatientDisconnect = 10;
        }

        /// <summary>
        /// Byte offsets inside the instant message packet. The text follows its length byte
        /// directly.
        /// </summary>
        private struct InstantMessageByteOffsets
        {
            public const int LengthOfText = 8;
            public const int Text = 9;
        }

        /// <summary>
        /// Specifies the offsets to the Packet Data Header used for all packets
        /// </summary>
        private struct MaskReminderMessageByteOffsets
        {
            public const int Action = 8;
            public const int Period = 9;
            /// <summary>
            /// Period takes two bytes, 9 and 10, low byte first, so the text length sits at 11.
            /// </summary>
            public const int LengthOfText = 11;
            public const int Text = 12;
        }

        #endregion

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

            // The Reserved setting type carries the instant message.
            switch (settingType)
            {
                case MediaControllerSettingType.DeviceSetting:
					encodedSetting = EncodePrescription(prescription, transportMedia);
                    break;
                case MediaControllerSettingType.MaskReminderMessage:
                    encodedSetting = EncodeMaskReminderMessage(prescription);
                    break;
                case MediaControllerSettingType.PatientID:
                    encodedSetting = EncodePatientID(prescription.DeviceRxSettings[0]);
                    break;
                case MediaControllerSettingType.Reserved:
                    encodedSetting = EncodeInstantMessage(prescription);
                    break;
				case MediaControllerSettingType.PatientAlarms:
					encodedSetting = EncodePatientAlarms(prescription, transportMedia);
					break;
                default:
                    throw new EncoreNetException("Unknown setting type, can NOT encode.");
            }

            return encodedSetting;
        }             
		#endregion

		#region Helper Methods

		/// <summary>
		/// Encodes the prescription.
		/// </summary>
		/// <param name="prescription">The prescription.</param>
		/// <param name="transportMedia">Transport media to encode for.</param>
		/// <returns></returns>
		protected Setting EncodePrescription(DeviceRxData prescription, MCTransportTypes transportMedia)
		{
			DeviceRxEncoder encoder = new DeviceRxEncoder();
			byte[] encodedData = encoder.EncodePrescription(prescription, transportMedia);
			Setting encodedSetting = new Setting();
			encodedSetting.Type = MediaControllerSettingType.DeviceSetting;
			encodedSetting.Value = encodedData;

            // The configuration parameter type byte of the packet is exposed as ConfigID, so the
            // encoded data must be at least 8 bytes long.
            encodedSetting.ConfigID = encodedData[CommonPacketOffsets.ConfigurationParameterType];
			return encodedSetting;
		}

		/// <summary>
		/// Encodes the packet checksum on an encoded setting.
		/// </summary>
		/// <param name="encodedSetting">The encoded setting.</param>
        protected static void EncodePacketChecksum(Setting encodedSetting)
        {
            // The CRC covers from the configuration parameter type byte up to, but not including,
            // the last 2 bytes. Example: a 20-byte packet gives 20 - 2 - 7 = 11 bytes, at offsets
            // 7 to 17.
            byte[] checksumBytes = new byte[encodedSetting.Value.Length - UDF_V2_CRC_LENGTH - CommonPacketOffsets.ConfigurationParameterType];
            Array.Copy(encodedSetting.Value, CommonPacketOffsets.ConfigurationParameterType, checksumBytes, 0, checksumBytes.Length);
            ushort checksum = Checksum.CRC16(checksumBytes);
            // The CRC is stored little-endian in the last two bytes.
            encodedSetting.Value[encodedSetting.Value.Length - 2] = (byte)(checksum & 0x00ff);
            encodedSetting.Value[encodedSetting.Value.Length - 1] = (byte)((checksum & 0xff00) >> 8);
        }

        /// <summary>
        /// Encodes the UDF packet header bytes.bytes
        /// </summary>
        /// <param name="encodedSetting">The encoded setting.</param>
        /// <param name="familyVersion">The family version.</param>
        /// <param name="familyContentVersion">The family content version.</param>
        protected static void EncodeSetConfigRequestPacketHeader(Setting encodedSetting, int familyVersion, int familyContentVersion)
        {
            // The length written to the header is the whole packet, CRC included, little-endian at
            // offsets 1 and 2.
            int packetLength = encodedSetting.Value.Length;
            encodedSetting.Value[CommonPacketOffsets.UdfVersion] = UDF_VERSION;
            encodedSetting.Value[CommonPacketOffsets.Length] = Convert.ToByte(packetLength & 0x00ff);
            encodedSetting.Value[CommonPacketOffsets.Length + 1] = Convert.ToByte((packetLength & 0xff00) >> 8);
            encodedSetting.Value[CommonPacketOffsets.PacketType] = UDF_PACKET_TYPE_SET_CONFIG_REQUEST;
            encodedSetting.Value[CommonPacketOffsets.FamilyVersion] = (byte)familyVersion;
            encodedSetting.Value[CommonPacketOffsets.FamilyContentVersion] = (byte)familyContentVersion;
            // Adds bytes 0 to 5 into offset 6 with byte wraparound. Offset 6 is expected to start
            // at zero, so this must run only once, on a new array.
            for (int index = 0; index < CommonPacketOffsets.DataFieldStart - 2; index++)
            {
                encodedSetting.Value[CommonPacketOffsets.BCC] += encodedSetting.Value[index];
            }
        }

        /// <summary>
        /// Encodes the pressure setting value into the appropriate TAU.
        /// </summary>
        /// <param name="currentSetting">the current setting structure.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        protected static byte EncodePressureSettingValue(DeviceSetting currentSetting)
        {
            byte encodedValue = 0;
            if (currentSetting.ValueFormatType == ValueFormatTypes.Float)
            {
                // Values are sent in tenths. Example: 12.5 becomes 125. Anything over 25.5
                // overflows a byte and Convert throws.
                double tmpValue = (Convert.ToDouble(currentSetting.Value)) * 10.0;
                encodedValue = Convert.ToByte(tmpValue);
            }
            else if (currentSetting.ValueFormatType == ValueFormatTypes.Integer)
            {
                int tmpValue = Convert.ToInt32(currentSetting.Value) * 10;
                encodedValue = Convert.ToByte(tmpValue);
            }
            else
            {
                throw new EncoreNetException("Invalid pressure setting type");
            }

            return encodedValue;
        }

        /// <summary>
        /// Encodes the pressure setting value into the appropriate TAU.
        /// </summary>
        /// <param name="currentSetting">the current setting structure.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        protected static ushort Encode2BytePressureSettingValue(DeviceSetting currentSetting)
        {
            ushort encodedValue = 0;
            if (currentSetting.ValueFormatType == ValueFormatTypes.Float)
            {
                // Same tenths scaling as the one-byte form, but allows up to 6553.5 before
                // Convert.ToUInt16 throws.
                double tmpValue = (Convert.ToDouble(currentSetting.Value)) * 10.0;
                encodedValue = Convert.ToUInt16(tmpValue);
            }
            else if (currentSetting.ValueFormatType == ValueFormatTypes.Integer)
            {
                int tmpValue = Convert.ToInt32(currentSetting.Value) * 10;
                encodedValue = Convert.ToUInt16(tmpValue);
            }
            else
            {
                throw new EncoreNetException("Invalid pressure setting type");
            }

            return encodedValue;
        }


        #endregion

        #region UDFv2 Helper Methods

        /// <summary>
        /// Encodes the set patient ID request packet.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        private static Setting EncodePatientID(IDictionary<string, DeviceRxSetting> deviceSettings)
        {
            Setting encodedSetting = new Setting();

            encodedSetting.Type = MediaControllerSettingType.PatientID;

            string patientID = deviceSettings[SETTINGS_ATTRIBUTE_PATIENTID].CurrentValue.ToString();
            // The ID text is sent as plain ASCII with no packet header or CRC.
            encodedSetting.Value = Encoding.ASCII.GetBytes(patientID);

            return encodedSetting;
        }

        /// <summary>
        /// Encodes the instant message setting into an UDF V2 packet.
        /// </summary>
        /// <param name="deviceRxData">The device Rx data.</param>
        private static Setting EncodeInstantMessage(DeviceRxData deviceRxData)
        {
			Setting instantMessageSetting = new Setting();
            instantMessageSetting.Type = MediaControllerSettingType.Reserved;
            instantMessageSetting.UseOnce = true;

			String instantMessageText = deviceRxData.DeviceRxSettings[0][SETTINGS_ATTRIBUTE_INSTANT_MESSAGE_TEXT].CurrentValue as string;
			// Missing text is treated as empty, which gives the 11-byte base packet.
			if( instantMessageText == null ) instantMessageText = String.Empty;
			int packetLength = UDF_V2_INSTANTMESSAGE_BASE_PACKET_LENGTH + instantMessageText.Length;
            
			// The length must fit the single length byte at offset 8.
			if (instantMessageText.Length <= 255)
            {
                instantMessageSetting.Value = new byte[packetLength];
            }
            else
            {
                throw new EncoreNetException("Instant message text length is too big.  Valid range is 0 to 255.");
            }

            int configurationFamilyVersion;
            int configurationFamilyContentVersion;
            // The family versions come from the device definition, with a fallback default when
            // the parameter is not listed.
            FindFamilyInformation(deviceRxData, CONFIG_PARAMETER_INSTANT_MESSAGE, out configurationFamilyVersion, out configurationFamilyContentVersion);

            // The header has to be written before the type byte at offset 7, since the BCC covers
            // only bytes 0 to 5.
            EncodeSetConfigRequestPacketHeader(instantMessageSetting, configurationFamilyVersion, configurationFamilyContentVersion);

            //Config Parameter Type
            instantMessageSetting.Value[CommonPacketOffsets.ConfigurationParameterType] = 3;

			instantMessageSetting.ConfigID = instantMessageSetting.Value[CommonPacketOffsets.ConfigurationParameterType];

            // Length of the data bytes
            instantMessageSetting.Value[InstantMessageByteOffsets.LengthOfText] = Convert.ToByte(instantMessageText.Length);

            // Write the data 
            Encoding.ASCII.GetBytes(instantMessageText).CopyTo(instantMessageSetting.Value, InstantMessageByteOffsets.Text);

            // Finally calculate the packet checksum before returning the final encoded packet.
            EncodePacketChecksum(instantMessageSetting);

            return instantMessageSetting;
        }

		/// <summary>
		/// Encodes the prescription.
		/// </summary>
		/// <param name="prescription">The prescription.</param>
		/// <param name="transportMedia">Transport media to encode for.</param>
		/// <returns></returns>
		private static Setting EncodePatientAlarms(DeviceRxData prescription, MCTransportTypes transportMedia)
		{
			DeviceRxAlarmEncoder encoder = new DeviceRxAlarmEncoder();
			byte[] encodedData = encoder.EncodeRxAlarms(prescription, transportMedia);
			Setting encodedSetting = new Setting();
			encodedSetting.Type = MediaControllerSettingType.PatientAlarms;
			encodedSetting.Value = encodedData;

            encodedSetting.ConfigID = encodedData[CommonPacketOffsets.ConfigurationParameterType];

			return encodedSetting;
		}

        #endregion

        #region UDFv2 Helper Methods

        /// <summary>
        /// Encode a mask reminder message packet
        /// </summary>
        /// <param name="deviceRxData">The device rx data.</param>
        /// <returns></returns>
        private static Setting EncodeMaskReminderMessage(DeviceRxData deviceRxData)
        {
            Setting maskReminderSetting = new Setting();
            maskReminderSetting.Type = MediaControllerSettingType.MaskReminderMessage;
            maskReminderSetting.UseOnce = true;

            string maskReminderText = deviceRxData.DeviceRxSettings[0][CONFIG_PARAMETER_MASK_REMINDER].CurrentValue as string;
            // Unlike the instant message, null text is not replaced with empty, so a missing value
            // throws NullReferenceException here.
            int packetLength = UDF_V2_MASKREMINDER_BASE_PACKET_LENGTH + maskReminderText.Length;

            if (maskReminderText.Length <= 255)
            {
                maskReminderSetting.Value = new byte[packetLength];
            }
            else
            {
                throw new EncoreNetException("Mask reminder text length is too big or too small.  Valid range is 0 to 255.");
            }

            int configurationFamilyVersion;
            int configurationFamilyContentVersion;
            FindFamilyInformation(deviceRxData, CONFIG_PARAMETER_MASK_REMINDER, out configurationFamilyVersion, out configurationFamilyContentVersion);

            EncodeSetConfigRequestPacketHeader(maskReminderSetting, configurationFamilyVersion, configurationFamilyContentVersion);

            // Config Parameter Type
            maskReminderSetting.Value[CommonPacketOffsets.ConfigurationParameterType] = 2;

            // The default value of the action is to enable the mask reminder
            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Action] = 0xC0;
          
            // Check if the period has a dictionary item in the list.
            if( deviceRxData.DeviceRxSettings[0].ContainsKey("MaskReminderPeriod") == true )
            {
                MaskReminderPeriodSetting maskPeriod = (MaskReminderPeriodSetting) deviceRxData.DeviceRxSettings[0]["MaskReminderPeriod"].CurrentValue;
                switch (maskPeriod)
                {
                    // Unknown leaves the action byte at 0xC0 and the period bytes at zero.
                    case MaskReminderPeriodSetting.Unknown:
                        break;
                    case MaskReminderPeriodSetting.NoReminder:
                        // For newer devices - we turn the mask reminder off with a bit
                        // setting.
                        if( ( configurationFamilyContentVersion == 2 && configurationFamilyVersion == 0 ) || ( configurationFamilyContentVersion == 4 && configurationFamilyVersion == 0 ) )
                        {
                            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Action] &= 0x7f;
                        }
                        // For older devices, we clear the action byte
                        else if( configurationFamilyVersion == 5 )
                        {
                            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Action] = 0x00;
                        }
                        else
                        {
                            throw new EncoreNetException( "Unknown Mask Reminder Off family version." );
                        }
                        break;
                    case MaskReminderPeriodSetting.OneMonth:
                        {
                            // The period is stored as days, low byte first: 30 gives 0x1E then
                            // 0x00.
                            int days = 30;
                            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Action] &= 0xbf;
                            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Period] = Convert.ToByte(days & 0x00ff);
                            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Period + 1] = Convert.ToByte((days & 0xff00) >> 8);
                            break;
                        }
                    case MaskReminderPeriodSetting.SixMonths:
                        {
                            int days = 180;
                            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Action] &= 0xbf;
                            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Period] = Convert.ToByte(days & 0x00ff);
                            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Period + 1] = Convert.ToByte((days & 0xff00) >> 8);
                            break;
                        }
                    case MaskReminderPeriodSetting.NineMonths:
                        {
                            // Example: 270 days gives 0x0E then 0x01.
                            int days = 270;
                            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Action] &= 0xbf;
                            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Period] = Convert.ToByte(days & 0x00ff);
                            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Period + 1] = Convert.ToByte((days & 0xff00) >> 8);
                            break;
                        }
                    case MaskReminderPeriodSetting.OneYear:
                        {
                            int days = 365;
                            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Action] &= 0xbf;
                            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Period] = Convert.ToByte(days & 0x00ff);
                            maskReminderSetting.Value[MaskReminderMessageByteOffsets.Period + 1] = Convert.ToByte((days & 0xff00) >> 8);
                            break;
                        }

                    default:
                            throw new EncoreNetException("Invalid mask reminder period setting");
                }
            }

            // Length of the data bytes
            maskReminderSetting.Value[MaskReminderMessageByteOffsets.LengthOfText] = Convert.ToByte( maskReminderText.Length );

            // Finally - write the data bytes.
            Encoding.ASCII.GetBytes( maskReminderText ).CopyTo( maskReminderSetting.Value, MaskReminderMessageByteOffsets.Text );
            // ConfigID is read from the buffer after the type byte at offset 7 has been set.
            maskReminderSetting.ConfigID = maskReminderSetting.Value[CommonPacketOffsets.ConfigurationParameterType];

            EncodePacketChecksum( maskReminderSetting );

            return maskReminderSetting;
        }

        private static void FindFamilyInformation(DeviceRxData deviceRxData, string configParameter, out int familyVersion, out int familyContentVersion)
        {
            string device = deviceRxData.Device;
            string circuitType = deviceRxData.CircuitType;
            string mode = (string)deviceRxData.DeviceRxSettings[0]["Mode"].CurrentValue;
            string modeAttribute = (string)deviceRxData.DeviceRxSettings[0]["ModeAttribute"].CurrentValue;
            // Looked up by the first setting set's mode, which matches how DeviceRxEncoder chooses
            // its definition.
            IDictionary<string, ConfigurationParamter> supportedConfigurationParameters = DeviceDefinitionUtilities.GetSupportedConfigurationParameterObjects(device, circuitType, mode, modeAttribute);

            ConfigurationParamter configParameterInformation;
            if (supportedConfigurationParameters.TryGetValue(configParameter, out configParameterInformation) == true)
            {
                familyVersion = Convert.ToInt32(configParameterInformation.MajorVersion);
                familyContentVersion = Convert.ToInt32(configParameterInformation.MinorVersion);
            }
            else
            {
                // Default to known first setting family version.
                // This could be a problem if there is a newer version of the device that is
                // not handled yet. Devices this would affect are - WinterP and Bipap Synchrony
                familyContentVersion = 2;
                familyVersion = 0;
            }
        }
        
        #endregion
    }
}
