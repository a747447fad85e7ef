using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.Exception;
using Encore.MediaController.Common;
namespace Encore.BL.Encoder
{
    /// <summary>
    /// The class responsible for encoding the settings written to the SmartCard.
    /// </summary>
    internal class SmartCardEncoder : IEncoder
    {
        #region Implementation of IEncoder

        private const string SETTINGS_ATTRIBUTE_PATIENTID = "PatientID";

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartCardEncoder"/> class.
        /// </summary>
        public SmartCardEncoder() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartCardEncoder"/> class.
        /// </summary>
        /// <param name="pressureSettingEndianSwap">if set to <c>true</c> swap pressure setting endian.</param>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "pressureSettingEndianSwap")]
        public SmartCardEncoder(bool pressureSettingEndianSwap) : this() { }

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
            Setting encodedSetting = new Setting();
            // Types not listed here return an empty Setting and do not throw.
            switch (settingType)
            {
                case MediaControllerSettingType.DeviceSetting:
					encodedSetting = EncodePrescription(prescription, transportMedia);
                    break;
                case MediaControllerSettingType.MaskReminderMessage:
                    encodedSetting = EncodeMaskReminderText(prescription.DeviceRxSettings[0]);
                    break;
                case MediaControllerSettingType.PatientID:
                    encodedSetting = EncodePatientID(prescription.DeviceRxSettings[0]);
                    break;
            }

            return encodedSetting;
        }

        /// <summary>
        /// Encodes the mask reminder text.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        private Setting EncodeMaskReminderText(IDictionary<string, DeviceRxSetting> deviceSettings)
        {
            Setting encodedSetting = new Setting();
            encodedSetting.Type = MediaControllerSettingType.MaskReminderMessage;
            string maskReminderText = deviceSettings["MaskReminderText"].CurrentValue as string;

            // At most 32 characters. A missing value makes the Length check throw
            // NullReferenceException.
            if (maskReminderText.Length <= 32)
            {
                encodedSetting.Value = ASCIIEncoding.ASCII.GetBytes(maskReminderText);
            }
            else
            {
                throw new EncoreNetException("Mask reminder text is way too long!");
            }

            return encodedSetting;
        }

        /// <summary>
        /// Encodes the patient ID.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        private Setting EncodePatientID(IDictionary<string, DeviceRxSetting> deviceSettings)
        {
            Setting encodedSetting = new Setting();
            encodedSetting.Type = MediaControllerSettingType.PatientID;

            // On smart cards the patient ID must be a Guid, and it is sent as its 36-character "D"
            // text. The SD card encoder takes any value's ToString instead.
            System.Guid patientId = (System.Guid)deviceSettings[SETTINGS_ATTRIBUTE_PATIENTID].CurrentValue;
			//32 digits separated by hyphens:
			//nnnnnnnn-nnnn-nnnn-nnnn-nnnnnnnnnnnn  where n is a hexadecimal digit is used.
			string serializedPatientId = patientId.ToString("D");
            encodedSetting.Value = System.Text.ASCIIEncoding.ASCII.GetBytes(serializedPatientId);

            return encodedSetting;
        }

		/// <summary>
		/// Encodes the prescription.
		/// </summary>
		/// <param name="prescription">The prescription.</param>
		/// <param name="transportMedia">Transport media to encode for.</param>
		/// <returns></returns>
		private Setting EncodePrescription(DeviceRxData prescription, MCTransportTypes transportMedia)
		{
			DeviceRxEncoder encoder = new DeviceRxEncoder();
			byte[] encodedData = encoder.EncodePrescription(prescription, transportMedia);
			Setting encodedSetting = new Setting();
			encodedSetting.Type = MediaControllerSettingType.DeviceSetting;
			encodedSetting.Value = encodedData;

			return encodedSetting;
		}
        #endregion
    }
}
