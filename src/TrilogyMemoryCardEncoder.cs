/*
 * Turns a prescription into an encoded Setting: EncodeSettings switches on the setting type, and
 * Rx goes to EncodePrescription, which puts the bytes from DeviceRxEncoder into a Setting marked
 * Rx. Settings and Sgc requests are rejected with an exception.
 */
using System;
using System.Text;

using Encore.BL.DeviceDefinition.Parser;
using Encore.DataContainers.Prescription;
using Prs = Zentevik.Obtedex.TherapyDataContainers;
using Encore.MediaController.Common;
using Encore.Utilities;

namespace Encore.BL.Encoder
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    class TrilogyMemoryCardEncoder : IEncoder
    {
        #region IEncoder Members

        public Setting EncodeSettings(DeviceRxData prescription, string device,
            MediaControllerSettingType settingType, MCTransportTypes transportMedia)
        {
            // This default-constructed Setting is returned as is for any setting type the switch
            // does not list.
            var encodedSetting = new Setting();
            switch(settingType)
            {
                case MediaControllerSettingType.Rx:
                    encodedSetting = this.EncodePrescription(prescription, transportMedia);
                    break;
                case MediaControllerSettingType.Settings:
                case MediaControllerSettingType.Sgc:
                    // Settings and Sgc share this case, and the message names the rejected type.
                    throw new Encore.Exception.EncoreNetException(
                        "Unsupported setting type for Trilogy memory card encoding: " + settingType.ToString());
            }
            return encodedSetting;
        }

        #endregion

        #region Private Methods

        private Setting EncodePrescription(DeviceRxData prescription, MCTransportTypes transportMedia)
        {
            DeviceRxEncoder encoder = new DeviceRxEncoder();
            // The transport media goes to the encoder unchanged; its byte array becomes the
            // Setting's value.
            byte[] encodedPrescription = encoder.EncodePrescription(prescription, transportMedia);
            Setting encodedSetting = new Setting();
            encodedSetting.Type = MediaControllerSettingType.Rx; //Set the Type to Rx 
            encodedSetting.Value = encodedPrescription;
            return encodedSetting;
        }

        #endregion
    }
}
