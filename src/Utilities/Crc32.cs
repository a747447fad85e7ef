namespace Encore.Utilities
{
    /// <summary>
    /// The standard CRC-32 of the UDF v3 packets.
    /// </summary>
    public static class Crc32
    {
        /// <summary>
        /// The CRC-32 of all the bytes.
        /// </summary>
        /// <param name="data">The bytes.</param>
        /// <returns>The CRC.</returns>
        public static uint ComputeCRC(byte[] data)
        {
            return System.IO.Hashing.Crc32.HashToUInt32(data);
        }
    }
}
