using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.Exception;
using Encore.MediaController.Common;
using System;

namespace Encore.BL.Encoder
{
    /// <summary>
    /// This static class returns the encoder appropriate to the media type.
    /// </summary>
    public static class Encoder
    {
        /// <summary>
        /// Encodes settings for smart card and media card
        /// </summary>
        /// <param name="prescription">The prescription.</param>
        /// <param name="device">The device type.</param>
        /// <param name="settingType">Type of the setting to encode.</param>
		/// <param name="transportMedia">Transport media to encode for.</param>
        /// <returns></returns>
        public static Setting EncodeSettings(DeviceRxData prescription, string device, MediaControllerSettingType settingType, MCTransportTypes transportMedia)
        {
            Setting encodedSetting = new Setting();
            IEncoder encoder = null;

            // Picks the encoder for the media. Both SleepMapper and MemoryCard use the SD card
            // encoder. Unknown, DirectConnect, SimulatedMedia and unlisted values throw rather
            // than return an empty setting.
            // A Trilogy device gets the Trilogy memory card encoder.
            switch (transportMedia)
            {
                case MCTransportTypes.Unknown:
                    throw new EncoreNetException("Not valid for encoding.");
                case MCTransportTypes.DirectConnect:
                    throw new NotImplementedException("The direct connection support is not implemented yet.");
                case MCTransportTypes.SmartCard:
                    encoder = new SmartCardEncoder();
                    break;
                case MCTransportTypes.SleepMapper:
                case MCTransportTypes.MemoryCard:
                    if (device != null && device.StartsWith("Trilogy", StringComparison.Ordinal))
                    {
                        encoder = new TrilogyMemoryCardEncoder();
                    }
                    else
                    {
                        encoder = new MemoryCardEncoder();
                    }
                    break;
                case MCTransportTypes.Modem:
                    encoder = new ModemEncoder();
                    break;
                case MCTransportTypes.SimulatedMedia:
                    throw new EncoreNetException("Not valid for encoding.");
                default:
                    throw new EncoreNetException("Unknown transport media.");
            }

            // encoder is always set once the switch ends without throwing, so the empty Setting
            // created above is returned only if this check fails.
            if (encoder != null)
            {
                encodedSetting = encoder.EncodeSettings(prescription, device, settingType, transportMedia);
            }

            return encodedSetting;
        }
    }
}
