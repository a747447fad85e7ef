using System;
using System.Collections.Generic;
using System.Text;
using Encore.DataContainers.Prescription;
using Encore.BL.Interface;
using Encore.Exception;
using Encore.MediaController.Common;
using Encore.Logger;
using Encore.Utilities;
using System.Reflection;
using System.Linq;

namespace Encore.BL.Encoder
{

    /// <summary>
    /// This class is called from the Rules WF instance that creates the WCF prescription using C# code to enable encoding 
    /// of the common container to the payload for the WCF prescription
    /// The WCF prescription is loaded into memory using the DataContainers.Prescription.DeviceRxData object created in the DeviceRxDecoderEncoderRuleHandler
    /// The rules for encoding are defined in the .rule file and use the call the public methods of this instance to perform the encoding
    /// </summary>
    public abstract class DeviceRxEncoderRuleHandler : IDeviceRxEncoderRuleHandler
    {
        /// <summary>
        /// The CRC length also selects the CRC width. A 2-byte CRC is written as a ushort and a
        /// 4-byte CRC as a uint (see EncodeCRCAppend).
        /// </summary>
        const int UDF_V2_CRC_LENGTH = 2;
        const int UDF_V3_CRC_LENGTH = 4;
        /// <summary>
        /// The first seven bytes of a packet are the common part, and they are left out of both CRC
        /// calculations.
        /// </summary>
        const int COMMON_PACKET_END_POS = 7;

        protected DeviceRxEncoderRuleHandler()
        {
            MaskReminder = null;
            DeviceRxData = null;
            RXByteArrays = new List<IList<byte>>();
            RXByteLists = new List<IList<byte>>();
            SettingsByteLists = new Dictionary<string, IList<byte>>();
            SettingsByteArrays = new Dictionary<string, IList<byte>>();
            TransportMedia = MCTransportTypes.None;
            this.OrdinalNumberOfRxProcessed = 0;
        }


        /// <summary>
        /// An ordinal list of the dynamic lists that contain filled settings values
        /// </summary>
        public IList<IList<byte>> RXByteLists { get; set; }

        /// <summary>
        /// An ordinal list of the dynamic arrays that contain filled settings values
        /// </summary>
        public IList<IList<byte>> RXByteArrays { get; set; }

        /// <summary>
        /// A dictionary of the dynamic lists that contain the encoded settings used to build the WCF prescription
        /// </summary>
        public Dictionary<string, IList<byte>> SettingsByteLists { get; set; }

        /// <summary>
        /// A dictionary of the dynamic arrays that contain the encoded settings used to build the WCF prescription
        /// </summary>
        public Dictionary<string, IList<byte>> SettingsByteArrays { get; set; }

        /// <summary>
        /// The current dynamic array that is having settings encoded into it
        /// </summary>
        public IList<byte> CurrentArray { get; set; }

        /// <summary>
        /// The current dynamic list that is having settings encoded into it
        /// </summary>
        public IList<byte> CurrentList { get; set; }

        /// <summary>
        /// Type of container that is active for encoding
        /// </summary>
        public string CurrentContainerType { get; set; }

        /// <summary>
        /// Prescription currently being encoded
        /// </summary>
        public int OrdinalNumberOfRxProcessed { get; set; }

        /// <summary>
        /// The source object used to encode the WCF prescription
        /// </summary>
        public DeviceRxData DeviceRxData { get; set; }
        
        public Setting MaskReminder { get; set; }

        public MCTransportTypes TransportMedia { get; set; }

        public bool EncodeToModem { get; set; }

        #region Leafnode encode methods

        /// <summary>
        /// An int is narrowed with Convert.ToByte, so a value outside 0..255 throws an
        /// OverflowException. It is rethrown wrapped with the value and the position.
        /// </summary>
        public void EncodeByteValue(int value, int position, int byteSize)
        {
            try
            {
                EncodeByteValue(Convert.ToByte(value), position, byteSize);
            }
            catch (System.Exception ex)
            {
                string message = "Error encoding the value {0} into position {1}";
                message = string.Format(message, value.ToString(), position.ToString());
                throw new EncoreNetException(message, ex);
            }
        }

        /// <summary>
        /// The cast keeps the two's-complement bits, so -1 is written as 0xFF and does not throw.
        /// </summary>
        public void EncodeByteValue(sbyte value, int position, int byteSize)
        {
            try
            {
                EncodeByteValue((byte)value, position, byteSize);
            }
            catch (System.Exception ex)
            {
                string message = "Error encoding the value {0} into position {1}";
                message = string.Format(message, value.ToString(), position.ToString());
                throw new EncoreNetException(message, ex);
            }
        }

        /// <summary>
        /// Only single-byte values are supported. In a ByteList the value is added as a
        /// position/value pair, so position must fit in a byte. In a ByteArray the position must
        /// already exist, because the array is pre-sized and cannot grow.
        /// </summary>
        public void EncodeByteValue(byte value, int position, int byteSize)
        {
            if (byteSize == 1)
            {
                try
                {
                    if (CurrentContainerType == "ByteList")
                    {
                        this.CurrentList.Add(Convert.ToByte(position));
                        this.CurrentList.Add(value);
                    }
                    else
                    {
                        CurrentArray[position] = value;
                    }
                }
                catch (System.Exception ex)
                {
                    string message = "Error encoding the value {0} into position {1}";
                    message = string.Format(message, value.ToString(), position.ToString());
                    throw new EncoreNetException(message, ex);
                }
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Appends a TLV-style record: the rxID, then the declared size, then up to five typed
        /// values. A value whose value or type is null is skipped. The bytes written must add up to
        /// byteSize, otherwise the call throws, and the header and the values already appended stay
        /// in CurrentArray.
        /// </summary>
        public void EncodeValueAppend(int rxID, int byteSize, object value0 = null, string value0Type = null, object value1 = null, string value1Type = null, object value2 = null, string value2Type = null, object value3 = null, string value3Type = null, object value4 = null, string value4Type = null)
        {
            try
            {
                CurrentArray.Add(Convert.ToByte(rxID));
                CurrentArray.Add(Convert.ToByte(byteSize));

                int encodedBytes = 0;
                if (value0 != null && value0Type != null)
                {
                    encodedBytes += EncodeAppendValue(value0Type, value0);
                }
                if (value1 != null && value1Type != null)
                {
                    encodedBytes += EncodeAppendValue(value1Type, value1);
                }
                if (value2 != null && value2Type != null)
                {
                    encodedBytes += EncodeAppendValue(value2Type, value2);
                }
                if (value3 != null && value3Type != null)
                {
                    encodedBytes += EncodeAppendValue(value3Type, value3);
                }
                if (value4 != null && value4Type != null)
                {
                    encodedBytes += EncodeAppendValue(value4Type, value4);
                }

                if (encodedBytes != byteSize)
                {
                    throw new EncoreNetException(string.Format("Wrong number of bytes encoded, expected: {0}, actual: {1}", byteSize.ToString(), encodedBytes.ToString()));
                }
            }
            catch (System.Exception ex)
            {
                string message = "Error encoding the values RxID {0}, ByteSize: {1} Values: {2}, {3}, {4}, {5}, {6} Value Types: {7}, {8}, {9}, {10}, {11}";
                message = string.Format(message, rxID.ToString(), byteSize.ToString(), value0 != null ? value0.ToString() : "null", value1 != null ? value1.ToString() : "null", value2 != null ? value2.ToString() : "null"
                    , value3 != null ? value3.ToString() : "null", value4 != null ? value4.ToString() : "null", value0Type != null ? value0Type : "null", value1Type != null ? value1Type : "null", value2Type != null ? value2Type : "null", value3Type != null ? value3Type : "null", value4Type != null ? value4Type : "null");
                throw new EncoreNetException(message, ex);
            }
        }

        /// <summary>
        /// Unlike EncodeIntValue, multi-byte values here are appended least significant byte first.
        /// For example, uint 0x01020304 becomes 04 03 02 01 and ushort 0x0102 becomes 02 01.
        /// Returns the number of bytes added so the caller can check the declared size.
        /// </summary>
        private int EncodeAppendValue(string type, object value)
        {
            switch (type.ToLower())
            {
                case "byte":
                    CurrentArray.Add(Convert.ToByte(value));
                    return 1;
                case "uint":
                    uint valToConvert = Convert.ToUInt32(value);
                    byte[] valInBytes = new byte[4];
                    valInBytes[0] = (byte)(valToConvert >> 24);
                    valInBytes[1] = (byte)((valToConvert >> 16) & 0xFF);
                    valInBytes[2] = (byte)((valToConvert >> 8) & 0xFF);
                    valInBytes[3] = (byte)(valToConvert & 0xFF);
                    CurrentArray.Add(valInBytes[3]);
                    CurrentArray.Add(valInBytes[2]);
                    CurrentArray.Add(valInBytes[1]);
                    CurrentArray.Add(valInBytes[0]);
                    return 4;
                case "ushort":
                    // Convert.ToUInt16 throws for values outside 0..65535, so an oversized ushort
                    // fails here and is not truncated.
                    uint valToConvert2 = Convert.ToUInt16(value);
                    byte[] valInBytes2 = new byte[4];
                    valInBytes2[0] = (byte)((valToConvert2 >> 8) & 0xFF);
                    valInBytes2[1] = (byte)(valToConvert2 & 0xFF);
                    CurrentArray.Add(valInBytes2[1]);
                    CurrentArray.Add(valInBytes2[0]);
                    return 2;
                default:
                    throw new EncoreNetException("Unexpected value type: " + type);
            }
        }

        /// <summary>
        /// The CRC is appended little-endian, at the same width that was used when the settings
        /// length was computed.
        /// </summary>
        public void EncodeCRCAppend(object value, int byteSize)
        {
            // CRC Data
            if (byteSize == UDF_V2_CRC_LENGTH)
            {
                EncodeAppendValue("ushort", value);
            }
            else if (byteSize == UDF_V3_CRC_LENGTH)
            {
                EncodeAppendValue("uint", value);
            }
            else
            {
                throw new EncoreNetException("Unexpected CRC Size: " + byteSize.ToString());
            }
        }

        /// <summary>
        ///  Every 32 bit setting must be split in two and stored in two
        ///  sequential bytes for encoder to act correctly.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="position"></param>
        public void EncodeIntValue(int value, int position, int byteSize)
        {

            // Fixed-position ints are stored big-endian. For example, 0x01020304 is stored as 01
            // 02 03 04, and -1 as FF FF FF FF. In a ByteList the position byte comes first and is
            // followed by the four value bytes.
            if (byteSize == 4)
            {
                byte[] byteValue = new byte[4];

                byteValue[0] = (byte)(value >> 24);                   // most significant bits
                byteValue[1] = (byte)((value >> 16) & 0xFF);          // next significant bits
                byteValue[2] = (byte)((value >> 8) & 0xFF);           // next significant bit
                byteValue[3] = (byte)(value & 0xFF);                  // least significatnt bits

                if (CurrentContainerType == "ByteList")
                {
                    this.CurrentList.Add(Convert.ToByte(position));
                    this.CurrentList.Add(byteValue[0]);
                    this.CurrentList.Add(byteValue[1]);
                    this.CurrentList.Add(byteValue[2]);
                    this.CurrentList.Add(byteValue[3]);
                }
                else
                {
                    CurrentArray[position] = byteValue[0];      // most significant down to 
                    CurrentArray[position + 1] = byteValue[1];  // least significant bits
                    CurrentArray[position + 2] = byteValue[2];
                    CurrentArray[position + 3] = byteValue[3];
                }
            }
            else if (byteSize == 2)
            {
                // A 2-byte int keeps only the low 16 bits, so 70000 (0x11170) is written as 11 70
                // with no error.
                byte[] byteValue = new byte[2];

                byteValue[0] = (byte)((value >> 8) & 0xFF);           // next significant bit
                byteValue[1] = (byte)(value & 0xFF);                  // least significatnt bits

                if (CurrentContainerType == "ByteList")
                {
                    // A negative position in a ByteList writes the two value bytes with no
                    // position prefix, so they can follow a previously written key. This only
                    // applies to ByteLists; a negative position on a ByteArray would throw.
                    if (position >= 0)
                    {
                        this.CurrentList.Add(Convert.ToByte(position));
                    }
                    this.CurrentList.Add(byteValue[0]);
                    this.CurrentList.Add(byteValue[1]);
                }
                else
                {
                    CurrentArray[position] = byteValue[0];      // most significant down to 
                    CurrentArray[position + 1] = byteValue[1];  // least significant bits
                }
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Appends the rxID, the size and a big-endian value. This is the opposite byte order from
        /// EncodeValueAppend.
        /// </summary>
        public void EncodeIntValueAppend(int rxID, int value, int byteSize)
        {
            CurrentArray.Add(Convert.ToByte(rxID));
            CurrentArray.Add(Convert.ToByte(byteSize));


            if (byteSize == 4)
            {
                byte[] byteValue = new byte[4];

                byteValue[0] = (byte)(value >> 24);                   // most significant bits
                byteValue[1] = (byte)((value >> 16) & 0xFF);          // next significant bits
                byteValue[2] = (byte)((value >> 8) & 0xFF);           // next significant bit
                byteValue[3] = (byte)(value & 0xFF);                  // least significatnt bits

                CurrentArray.Add(byteValue[0]);      // most significant down to 
                CurrentArray.Add(byteValue[1]);  // least significant bits
                CurrentArray.Add(byteValue[2]);
                CurrentArray.Add(byteValue[3]);

            }
            else if (byteSize == 2)
            {
                byte[] byteValue = new byte[2];

                byteValue[0] = (byte)((value >> 8) & 0xFF);           // most significant bit
                byteValue[1] = (byte)(value & 0xFF);                  // least significatnt bits

                CurrentArray.Add(byteValue[0]);      // most significant down to 
                CurrentArray.Add(byteValue[1]);  // least significant bits    

            }
            else
            {
                throw new NotImplementedException("Invalid bye size: " + byteSize.ToString());
            }
        }

        /// <summary>
        ///  A bug with the modem required the LSB to be eminled as the MSB sicne
        /// customers had MMAs in the field that could not be upgraded. They have
        /// smart cards and modems, which will cause the value to be consumed incorrectly
        /// on the modem if no action is taken.
        /// </summary>
        /// <param name="value"></param>     
        /// <param name="position"></param>
        public void EncodeFloatValue(float value, int position, int byteSize, bool modemEndianSwap)
        {
            // The float is written as a tenths fixed-point value, so 12.5 becomes 125 = 00 7D.
            // Values outside about ±3276.7 make Convert.ToInt16 throw.
            if (byteSize == 2)
            {
                byte[] byteValue = CreateSmartCardFloat(value);

                if (CurrentContainerType == "ByteList")
                {
                    if (position > -1)
                    {
                        this.CurrentList.Add(Convert.ToByte(position));
                    }
                    this.CurrentList.Add(byteValue[0]);
                    this.CurrentList.Add(byteValue[1]);
                }
                else
                {
                    // On a modem transport the two bytes are always swapped. On other transports
                    // they are swapped only when the rule asks for it and EncodeToModem is set.
                    // ByteList output is never swapped.
                    if (((modemEndianSwap && EncodeToModem) || TransportMedia == MCTransportTypes.Modem))
                    {
                        CurrentArray[position] = byteValue[1];
                        CurrentArray[position + 1] = byteValue[0];
                    }
                    else
                    {
                        CurrentArray[position] = byteValue[0];
                        CurrentArray[position + 1] = byteValue[1];
                    }
                }
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Same as the float overload, but the raw ushort is written with no scaling by 10.
        /// </summary>
        public void EncodeFloatValue(ushort value, int position, int byteSize, bool modemEndianSwap)
        {
            if (byteSize == 2)
            {
                byte[] byteValue = CreateSmartCardFloat(value);

                if (CurrentContainerType == "ByteList")
                {
                    if (position > -1)
                    {
                        this.CurrentList.Add(Convert.ToByte(position));
                    }
                    this.CurrentList.Add(byteValue[0]);
                    this.CurrentList.Add(byteValue[1]);
                }
                else
                {
                    if (((modemEndianSwap && EncodeToModem) || TransportMedia == MCTransportTypes.Modem))
                    {
                        CurrentArray[position] = byteValue[1];
                        CurrentArray[position + 1] = byteValue[0];
                    }
                    else
                    {
                        CurrentArray[position] = byteValue[0];
                        CurrentArray[position + 1] = byteValue[1];
                    }
                }
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public int BitShiftRight(byte shiftMe, int positions)
        {
            return shiftMe >> positions;
        }

        public int BitShiftLeft(byte shiftMe, int positions)
        {
            return shiftMe << positions;
        }

        /// <summary>
        /// The string is always null-terminated inside the field. A string of byteSize characters
        /// or more is cut to byteSize - 1, and shorter ones are padded with zeros. Characters above
        /// 255 make Convert.ToByte throw. A null string leaves the field unchanged.
        /// </summary>
        public void EncodeStringValue(string value, int position, int byteSize)
        {
            if (value != null)
            {
                // Reduce the length of the string if it is too long 
                if (value.Length >= byteSize)
                {
                    value = value.Substring(0, byteSize - 1);
                }

                // Ensure that the padding for the string on the right hand side is null values
                value = value.PadRight(byteSize, '\0');

                char[] charValues = value.ToCharArray();
                foreach (char val in charValues)
                {
                    CurrentArray[position] = Convert.ToByte(val);
                    position++;
                }
            }
        }


        /// <summary>
        /// Writes the value into the current prescription's setting as well as into the array, so
        /// later rules read the overridden value. Returns returnValue unchanged, so the call can be
        /// used inside a rule expression.
        /// </summary>
        public int OverrideEncoding(string settingId, int value, int position, int returnValue)
        {
            DeviceRxData.DeviceRxSettings[this.OrdinalNumberOfRxProcessed][settingId].CurrentValue = value;
            CurrentArray[position] = Convert.ToByte(value);
            return returnValue;
        }

        #endregion

        #region Leafnode GET methods

        /// <summary>
        /// Calculates the BCC for the current encoded prescription packet
        /// </summary>
        /// <param name="startPos">The position in the array to start the calculation</param>
        /// <param name="numberOfBytes">The number of bytes to calculate</param>
        /// <returns></returns>
        public byte GenerateBCC(int startPos, int numberOfBytes)
        {
            // The byte sum wraps modulo 256. For example, 0xF0 + 0x20 gives 0x10.
            byte checkSum = 0;
            for (int i = startPos; i < (startPos + numberOfBytes); i++)
            {
                checkSum += CurrentArray[i];
            }

            return checkSum;
        }

        /// <summary>
        /// Gets the length of the settings bytes
        /// </summary>
        /// <param name="CRCLength">The size of the CRC value in bytes</param>
        /// <returns>The length of the array in bytes adjusted for the CRC value size</returns>
        public byte GetSettingsLength(int CRCLength)
        {
            // Convert.ToByte throws when the array plus the CRC is longer than 255 bytes.
            return Convert.ToByte(CurrentArray.Count + CRCLength);
        }

        public UInt16 GenerateCRC()
        {
            return GenerateCRC16();
        }

        /// <summary>
        /// The array must already include the 2 CRC bytes, which are excluded. With a 20-byte
        /// array, 20 - 2 - 7 = 11 bytes are checksummed, starting at index 7. An array shorter than
        /// 9 bytes makes the size negative and throws.
        /// </summary>
        public UInt16 GenerateCRC16()
        {
            // Calculate size of array to copy. All bytes from COMMON_PACKET_END_POS + 1 to the end of the array
            // excluding the CRC bytes
            byte[] arr = new byte[CurrentArray.Count - UDF_V2_CRC_LENGTH - COMMON_PACKET_END_POS];
            
            // The first 7 bytes are the common portion of the packet and do not get included in the CRC calculation
            Array.Copy(CurrentArray.ToArray<byte>(), COMMON_PACKET_END_POS, arr, 0, arr.Length);
            return Checksum.CRC16(arr);
        }

        /// <summary>
        /// Unlike CRC16, no CRC bytes are subtracted here, so this must be called before the CRC is
        /// appended. With 20 bytes, bytes 7..19 (13 bytes) are covered.
        /// </summary>
        public UInt32 GenerateCRC32()
        {
            // Calculate size of array to copy. All bytes from COMMON_PACKET_END_POS + 1 to the end of the array
            // excluding the CRC bytes
            byte[] arr = new byte[CurrentArray.Count - COMMON_PACKET_END_POS];

            // The first 7 bytes are the common portion of the packet and do not get included in the CRC calculation
            Array.Copy(CurrentArray.ToArray<byte>(), COMMON_PACKET_END_POS, arr, 0, arr.Length);
            return Crc32.ComputeCRC(arr);
        }

        #endregion

        #region Utility functions Used for calculating values
        /// <summary>
        /// substitutions has the form "(in,out),(in,out)". The two characters after each ")" (the
        /// ")" and one separator) are skipped. The input is matched without regard to case, and the
        /// result is int.Parse of the output term. Returns int.MinValue when nothing matches. For
        /// example, value "b" with "(A,1),(B,2)" returns 2.
        /// </summary>
        public int TranscodeValue(string value, string substitutions)
        {            
            int substitutionOpenLoc = 0;
            int substitutionCloseLoc = 0;
            string currentSubString = string.Empty;
            substitutionOpenLoc = substitutions.IndexOf("(");

            while (substitutionOpenLoc > -1)
            {
                substitutionCloseLoc = substitutions.IndexOf(")");
                currentSubString = substitutions.Substring(substitutionOpenLoc + 1, substitutionCloseLoc - substitutionOpenLoc - 1);
                
                // Each substitution is made up of the input value and the desired output value, split based on a list of valid chars
                string[] terms = currentSubString.Split(new char[] { ',' });
                // The output term is parsed before the comparison, so a non-numeric output in any
                // pair reached before the match throws.
                int substitution = int.Parse(terms[1]);
                if (terms[0].ToUpperInvariant() == value.ToUpperInvariant())
                {
                    return substitution;
                }
                else
                {
                   // Move along to the next substitution and continue the logic
                    if (substitutions.Length > (substitutionCloseLoc + 2))
                    {
                        substitutions = substitutions.Substring(substitutionCloseLoc + 2);
                        substitutionOpenLoc = substitutions.IndexOf("(");
                    }
                    else
                    {
                        substitutions = string.Empty;
                        substitutionOpenLoc = -1;
                    }
                }  
            }
            return int.MinValue;
        }
        #endregion

        #region Uncategorized Encodings
        /// <summary>
        ///  Gets the circuit type of the prescription, or an empty string if none is set.
        /// </summary>
        /// <returns></returns>
        public string GetCircuitType()
        {
            if (DeviceRxData.CircuitType != null)
            {
                return DeviceRxData.CircuitType;
            }
            else
            {
                return string.Empty;
            }
        }

        public string GetTherapyMode()
        {
            // This and the following getters read from the prescription selected by
            // OrdinalNumberOfRxProcessed. A missing setting gives an empty string and does not
            // throw.
            if (DeviceRxData.DeviceRxSettings[this.OrdinalNumberOfRxProcessed].ContainsKey("Mode"))
            {
                return (string)DeviceRxData.DeviceRxSettings[this.OrdinalNumberOfRxProcessed]["Mode"].CurrentValue;
            }
            else
            {
                return string.Empty;
            }
        }

        public string GetTherapyModeAttribute()
        {
            if (DeviceRxData.DeviceRxSettings[this.OrdinalNumberOfRxProcessed].ContainsKey("ModeAttribute"))
            {
                return (string)DeviceRxData.DeviceRxSettings[this.OrdinalNumberOfRxProcessed]["ModeAttribute"].CurrentValue;
            }
            else
            {
                return string.Empty;
            }
        }

        public int GetPrescriptionInUse()
        {
            return 0;
        }
        #endregion

        /// <summary>
        /// Checks whether the setting exists in this prescription
        /// </summary>
        /// <param name="settingsKey">DataContainers.Prescription.DeviceRxSetting.ID</param>
        /// <returns>boolean</returns>
        public bool SettingExists(string settingsKey)
        {
            return DeviceRxData.DeviceRxSettings[this.OrdinalNumberOfRxProcessed].ContainsKey(settingsKey);
        }

        public decimal GetDecimalValue(string key)
        {
            return GetValue<decimal>(key);
        }

        public int GetIntValue(string key)
        {
            return GetValue<int>(key);
        }

        public bool GetBooleanValue(string key)
        {
            return GetValue<bool>(key);
        }

        public string GetStringValue(string key)
        {
            return GetValue<string>(key);
        }

        public void EncodeSCMaskReminderText(string maskReminderText)
        {
            this.MaskReminder = new Setting();
            this.MaskReminder.Type = MediaControllerSettingType.String;

            // At most 32 characters are allowed. Encoding.ASCII turns non-ASCII characters into
            // '?'.
            if (maskReminderText.Length <= 32)
            {
                MaskReminder.Value = Encoding.ASCII.GetBytes(maskReminderText);
            }
            else
            {
                throw new EncoreNetException("Mask reminder text is too long!");
            }
        }

        /// <summary>
        /// Returns the block of bytes based on the key for the list and array container. 
        ///  Arrays are returned as bytes[] and lists are returned as byte[].
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public IList<byte> Block(string key)
        {
            // Arrays are returned as the live list, so writes reach the stored block. Lists are
            // returned as a copy.
            if (this.SettingsByteArrays.ContainsKey(key))
            {
                return SettingsByteArrays[key];
            }
            else if (this.SettingsByteLists.ContainsKey(key))
            {
                return SettingsByteLists[key].ToArray();
            }
            else
            {
                throw new EncoreNetException("Attempting to access an encoded list or array of bytes that does not exist");
            }
        }

        /// <summary>
        /// Replaces any existing array with a zero-filled one of newSize. Removing an id that does
        /// not exist is allowed.
        /// </summary>
        public void SizeArray(string arrayId, int newSize)
        {
            SettingsByteArrays.Remove(arrayId);
            byte[] array = new byte[newSize];
            SettingsByteArrays.Add(arrayId, array);
        }

        /// <summary>
        /// Consolidates the prescriptions into one array
        /// </summary>
        /// <param name="arrayOutput">array to write to</param>
        /// <param name="locationOfRxData">RxId of RxData container</param>
        /// <param name="prefixWithSize">whether to include the size of that particular RxData object</param>
        public void ConsolidatePrescriptions(byte[] arrayOutput, int locationOfRxData, bool prefixWithSize)
        {
            byte[] byteValue;        
            int encodeLocationModifier = 0;
            // Each prescription is optionally preceded by its 2-byte big-endian length. Two lists
            // of 10 and 5 bytes take 2+10+2+5 = 19 bytes, which matches GetSizeOfRxs(true).
            int sizeOfIntegerInBytes = prefixWithSize ? 2 : 0; 

            foreach (IList<byte> RxByteList in RXByteLists)
            {
                if (prefixWithSize) {
                    byteValue = CreateSmartCardFloat((UInt16)RxByteList.Count);
                    // Encodes the length of that particular RxData object
                    Buffer.BlockCopy(byteValue, 0, arrayOutput, locationOfRxData + encodeLocationModifier, 2);
                } 
                
                // Encodes the actual RxData object array
                Buffer.BlockCopy(RxByteList.ToArray<byte>(), 0, arrayOutput,
                                    locationOfRxData + encodeLocationModifier + sizeOfIntegerInBytes, RxByteList.Count);
                                
                encodeLocationModifier += sizeOfIntegerInBytes + RxByteList.Count;                
            }
        }

        /// <summary>
        /// Gets the number of Rxs that are in the lists
        /// </summary>
        /// <returns></returns>
        public int GetNumberOfRxs()
        {
            return this.RXByteLists.Count;
        }

        public int GetSizeOfRxs(bool prefixWithSize)
        {
            int prefixSize = prefixWithSize ? 2 : 0;
            int rxCollectionSize = 0;
            foreach (IList<byte> RxByteList in this.RXByteLists)
            {
                rxCollectionSize += RxByteList.Count;
            }
            // Includes one 2-byte prefix per prescription when prefixWithSize is set, matching the
            // layout ConsolidatePrescriptions writes.
            rxCollectionSize += this.RXByteLists.Count * prefixSize;

            return rxCollectionSize;
        }

        public void CopyValues(IList<byte> source, int sourceStartIndex, IList<byte> destination, int destinationStartIndex, int copyLength)
        {
            // Both ranges are checked before anything is copied, so a failed call leaves the
            // destination unchanged.
            if (sourceStartIndex + copyLength > source.Count)
            {
                throw new EncoreNetException("Index out of range source");
            }
            if (destinationStartIndex + copyLength > destination.Count)
            {
                throw new EncoreNetException("Index out of range destination");
            }
            
            for (int i = 0; i < copyLength; i++)
            {
                destination[destinationStartIndex + i] = source[sourceStartIndex + i];
            }            
        }


        #region private helper functions

        /// <summary>
        /// Returns default(T) when the setting is missing or conversion fails. Errors are only
        /// logged, so 0, false or null cannot be told apart from a real value.
        /// </summary>
        private T GetValue<T>(string settingPropertyName)
        {
            T value = default(T);

            DeviceRxSetting rxSetting = null;
            DeviceRxData.DeviceRxSettings[OrdinalNumberOfRxProcessed].TryGetValue(settingPropertyName, out rxSetting);

            if (rxSetting != null)
            {
                try
                {
                    object valueToConvert = rxSetting.CurrentValue;
                    if (rxSetting.ValueType == typeof(T))
                    {
                        value = (T)System.Convert.ChangeType(valueToConvert, typeof(T));
                    }
                    else if (typeof(T) == typeof(decimal))
                    {
                        decimal decimalValue = System.Convert.ToDecimal(valueToConvert);
                        object objectValue = decimalValue as object;
                        value = (T)objectValue;
                    }
                    else if (typeof(T) == typeof(bool))
                    {
                        bool boolValue = System.Convert.ToBoolean(valueToConvert);
                        object objectValue = boolValue as object;
                        value = (T)objectValue;
                    }
                    else if (typeof(T) == typeof(int))
                    {
                        if (rxSetting.ValueType == typeof(string))
                        {
                            // For int, the strings ON and YES map to 1 and OFF and NO map to 0.
                            // The match is case-sensitive. Any other text is parsed as a number,
                            // and text that cannot be parsed gives 0.
                            switch ((string)rxSetting.CurrentValue)
                            {
                                case "ON":
                                case "YES":
                                    {
                                        int retValue = 1;
                                        object objectValue = retValue as object;
                                        value = (T)objectValue;
                                        break;
                                    }

                                case "OFF":
                                case "NO":
                                    {
                                        int retValue = 0;
                                        object objectValue = retValue as object;
                                        value = (T)objectValue;
                                        break;
                                    }
                                default:
                                    {
                                        try
                                        {
                                            int retValue = System.Convert.ToInt32((string)rxSetting.CurrentValue);
                                            object objectValue = retValue as object;
                                            value = (T)objectValue;
                                            break;
                                        }
                                        catch
                                        {
                                            // eat the casting exception                                        
                                            break;
                                        } 
                                    }
                            }
                        }
                        else
                        {
                            int intValue = System.Convert.ToInt32(valueToConvert);
                            object objectValue = intValue as object;
                            value = (T)objectValue;
                        }
                    }
                    else
                    {
                        value = (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertTo(valueToConvert, typeof(T));    
                    }
                }
                catch (System.Exception ex) 
                {
                    Log.LogError(ex.Message, ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }
            }

            return value;
        }


        /// <summary>
        /// Creates a 2 byte array that can be iserted into the smart card spec float
        /// position in the output array
        /// </summary>
        /// <param name="value"></param>
        private byte[] CreateSmartCardFloat(float value)
        {
            // Stored in tenths and big-endian. Convert.ToInt16 rounds half to even, so 1.25
            // becomes 12.5, which rounds to 12.
            Int16 intValue = System.Convert.ToInt16(value * 10);
            
            byte[] byteValue = new byte[2];

            byteValue[0] = (byte)(intValue >> 8);             // most significant bits
            byteValue[1] = (byte)(intValue & 0xFF);           // least significatnt bits

            return byteValue;
        }

        /// <summary>
        /// Creates a 2 byte array that can be iserted into the smart card spec float
        /// position in the output array
        /// </summary>
        /// <param name="value"></param>
        private byte[] CreateSmartCardFloat(UInt16 value)
        {
            byte[] byteValue = new byte[2];

            byteValue[0] = (byte)(value >> 8);             // most significant bits
            byteValue[1] = (byte)(value & 0xFF);           // least significatnt bits

            return byteValue;
        }

        /// <summary>
        /// Pre-sizes the array because rules write by index and cannot grow the list.
        /// </summary>
        protected IList<byte> GetDefaultList(int length) 
        {
            IList<byte> defaultList = new List<byte>();
            for (int i = 0; i < length; i++)
            {
                defaultList.Add(0);
            }
            return defaultList;
        }
        
        #endregion
    }
}
