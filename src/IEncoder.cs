using System.Text;

using Encore.DataContainers.Prescription;
using Encore.MediaController.Common;
using Encore.Utilities;

namespace Encore.BL.Encoder
{
    /// <summary>
    /// Encoders return a Setting for the requested type; the Trilogy memory card encoder builds
    /// only Rx, throws for Settings and Sgc, and returns an empty Setting for any other type.
    /// </summary>
    interface IEncoder
    {
        /// <summary>
        /// Encodes the Setting.
        /// </summary>
        /// <param name="deviceSettings">Device Settings</param>
        /// <param name="device">product</param>
        /// <param name="settingType">The type of Setting like Rx/ Settings/ Sgc etc</param>
        /// <param name="transportMedia">The transport media</param>
        /// <returns>Encoded Setting</returns>
        Setting EncodeSettings(DeviceRxData deviceSettings, string device, MediaControllerSettingType settingType, MCTransportTypes transportMedia);
    }
}
