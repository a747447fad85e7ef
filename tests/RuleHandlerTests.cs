/*
 * Calls the DeviceRxEncoder rule methods directly, without a device definition, to pin their edge
 * cases: range and size checks, case-insensitive matching, reading text settings, padding and copy
 * bounds. Tests that write bytes get their encoder from CreateEncoder, which sets the ByteArray
 * container and a zero-filled buffer of a chosen size; the others use a bare encoder.
 */
using System;
using System.Collections.Generic;
using Encore.Exception;
using Xunit;
using static Encore.BL.Encoder.Tests.TestPrescriptions;

namespace Encore.BL.Encoder.Tests
{
    /// <summary>
    /// The rules and faults of the rule methods that the device definitions call.
    /// </summary>
    public class RuleHandlerTests
    {
        /// <summary>
        /// The buffer is zero-filled so that positional writes land in range and untouched bytes
        /// stay 0; size 0 suits the appending tests.
        /// </summary>
        private static DeviceRxEncoder CreateEncoder(int arraySize)
        {
            DeviceRxEncoder encoder = new DeviceRxEncoder();
            encoder.CurrentContainerType = "ByteArray";
            encoder.CurrentArray = new List<byte>(new byte[arraySize]);
            return encoder;
        }

        [Fact]
        public void EncodeByteValueRefusesAnIntOutsideAByte()
        {
            DeviceRxEncoder encoder = CreateEncoder(2);

            // 300 exceeds 255, so the write fails with the OverflowException wrapped as the inner
            // exception.
            EncoreNetException error = Assert.Throws<EncoreNetException>(() => encoder.EncodeByteValue(300, 1, 1));

            Assert.IsType<OverflowException>(error.InnerException);
            // The refused value leaves the buffer as it was.
            Assert.Equal(new byte[] { 0, 0 }, encoder.CurrentArray);
        }

        [Fact]
        public void EncodeValueAppendChecksTheDeclaredSize()
        {
            DeviceRxEncoder encoder = CreateEncoder(0);

            // This call's values take 2 + 1 = 3 bytes, matching the declared 3; the next call
            // declares 3 but gives one byte, so it throws after writing.
            encoder.EncodeValueAppend(2, 3, 0x0102, "ushort", 7, "byte");
            Assert.Throws<EncoreNetException>(() => encoder.EncodeValueAppend(9, 3, 5, "byte"));

            // The ushort goes low byte first; the refused record leaves its header and value.
            Assert.Equal(new byte[] { 2, 3, 0x02, 0x01, 7, 9, 3, 5 }, encoder.CurrentArray);
        }

        [Fact]
        public void TranscodeValueMatchesWithoutCaseAndGivesMinValueForNoMatch()
        {
            DeviceRxEncoder encoder = new DeviceRxEncoder();

            // "b" matches the pair name "B" regardless of case; "C" matches no pair and yields
            // int.MinValue rather than an exception.
            Assert.Equal(2, encoder.TranscodeValue("b", "(A,1),(B,2)"));
            Assert.Equal(int.MinValue, encoder.TranscodeValue("C", "(A,1),(B,2)"));
        }

        [Fact]
        public void GetIntAndBooleanValueReadText()
        {
            DeviceRxEncoder encoder = new DeviceRxEncoder();
            // The ids name the settings read below; each value is stored as a string.
            encoder.DeviceRxData = Create(MSeries, Settings(("On", "ON"), ("No", "NO"), ("Number", "12"), ("Lower", "on"), ("True", "true")));

            Assert.True(encoder.GetBooleanValue("True"));

            Assert.Equal(1, encoder.GetIntValue("On"));
            Assert.Equal(0, encoder.GetIntValue("No"));
            Assert.Equal(12, encoder.GetIntValue("Number"));
            // Only uppercase "ON" reads as 1; lowercase "on" is not numeric either, so it gives 0.
            Assert.Equal(0, encoder.GetIntValue("Lower"));
        }

        [Fact]
        public void EncodeStringValueCutsAndPadsWithZeros()
        {
            DeviceRxEncoder encoder = CreateEncoder(8);

            // Four slots hold three characters and a zero, so "ABCDE" keeps "ABC"; "AB" at offset
            // 4 is padded with two zeros.
            encoder.EncodeStringValue("ABCDE", 0, 4);
            encoder.EncodeStringValue("AB", 4, 4);

            Assert.Equal(new byte[] { 0x41, 0x42, 0x43, 0, 0x41, 0x42, 0, 0 }, encoder.CurrentArray);
        }

        [Fact]
        public void CopyValuesChecksBothRangesBeforeCopying()
        {
            DeviceRxEncoder encoder = new DeviceRxEncoder();
            byte[] source = { 1, 2, 3 };
            byte[] destination = new byte[2];

            // Source offset 2 plus length 2 passes the source's 3 bytes; destination offset 1 plus
            // length 2 passes its 2 bytes.
            Assert.Throws<EncoreNetException>(() => encoder.CopyValues(source, 2, destination, 0, 2));
            Assert.Throws<EncoreNetException>(() => encoder.CopyValues(source, 0, destination, 1, 2));
            // Neither refused copy wrote anything, so bounds are checked before any byte moves.
            Assert.Equal(new byte[2], destination);
            encoder.CopyValues(source, 1, destination, 0, 2);
            Assert.Equal(new byte[] { 2, 3 }, destination);
        }
    }
}
