namespace Encore.DataContainers
{
    /// <summary>
    /// How often the device reminds the patient to replace the mask.
    /// </summary>
    public enum MaskReminderPeriodSetting
    {
        /// <summary>Not known.</summary>
        Unknown,
        /// <summary>No reminder.</summary>
        NoReminder,
        /// <summary>Every month.</summary>
        OneMonth,
        /// <summary>Every six months.</summary>
        SixMonths,
        /// <summary>Every nine months.</summary>
        NineMonths,
        /// <summary>Every year.</summary>
        OneYear
    }
}
