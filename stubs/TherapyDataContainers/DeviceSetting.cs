// Stand-in for the outside therapy data containers library, which cannot be had (see README.md).
namespace Zentevik.Obtedex.TherapyDataContainers
{
    /// <summary>
    /// A device setting value and the format it is given in.
    /// </summary>
    public class DeviceSetting
    {
        /// <summary>
        /// The format of the value.
        /// </summary>
        public ValueFormatTypes ValueFormatType { get; set; }

        /// <summary>
        /// The value.
        /// </summary>
        public object Value { get; set; }
    }
}
