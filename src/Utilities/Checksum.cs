namespace Encore.Utilities
{
    /// <summary>
    /// The checksums of the device packets.
    /// </summary>
    public static class Checksum
    {
        /// <summary>
        /// The byte sum, wrapping at 256, of the first count bytes.
        /// </summary>
        /// <param name="data">The bytes.</param>
        /// <param name="count">How many bytes, from the first, are added.</param>
        /// <returns>The sum.</returns>
        public static byte Sum(byte[] data, int count)
        {
            byte sum = 0;
            for (int index = 0; index < count; index++)
            {
                sum += data[index];
            }
            return sum;
        }

        /// <summary>
        /// The CRC-16/CCITT (polynomial 0x1021, initial value 0xFFFF) of all the bytes.
        /// </summary>
        /// <param name="data">The bytes.</param>
        /// <returns>The CRC.</returns>
        public static ushort CRC16(byte[] data)
        {
            return CRC16(data, 0, data.Length);
        }

        /// <summary>
        /// The CRC-16/CCITT (polynomial 0x1021, initial value 0xFFFF) of count bytes from offset.
        /// </summary>
        /// <param name="data">The bytes.</param>
        /// <param name="offset">The first byte.</param>
        /// <param name="count">How many bytes.</param>
        /// <returns>The CRC.</returns>
        public static ushort CRC16(byte[] data, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (int index = offset; index < offset + count; index++)
            {
                crc ^= (ushort)(data[index] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }
    }
}
