namespace Encore.MediaController.Common
{
    /// <summary>
    /// The kind of setting that is encoded.
    /// </summary>
    public enum MediaControllerSettingType
    {
        /// <summary>The prescription.</summary>
        DeviceSetting,
        /// <summary>The mask reminder message.</summary>
        MaskReminderMessage,
        /// <summary>The patient ID.</summary>
        PatientID,
        /// <summary>Reserved; carries the instant message.</summary>
        Reserved,
        /// <summary>The patient alarms.</summary>
        PatientAlarms,
        /// <summary>A string.</summary>
        String,
        /// <summary>The prescription, as the Trilogy memory card encoder names it.</summary>
        Rx,
        /// <summary>Device settings.</summary>
        Settings,
        /// <summary>Sgc settings.</summary>
        Sgc
    }
}
