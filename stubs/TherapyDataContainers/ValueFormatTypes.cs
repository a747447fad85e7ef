// Stand-in for the outside therapy data containers library, which cannot be had (see README.md).
namespace Zentevik.Obtedex.TherapyDataContainers
{
    /// <summary>
    /// The formats a device setting value is given in.
    /// </summary>
    public enum ValueFormatTypes
    {
        /// <summary>A whole number.</summary>
        Integer,
        /// <summary>A floating-point number.</summary>
        Float
    }
}
