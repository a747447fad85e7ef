/*
 * Checks the bytes and setting metadata that Encoder.EncodeSettings produces for each transport
 * and setting type, with prescriptions built by TestPrescriptions for the M-series and Trilogy
 * devices. Every test goes through the Encode helper, which takes the device name from the
 * prescription, so the device passed to Create decides which definitions apply. Most expected
 * arrays are whole packets, so any change to a definition's layout, scaling or trailing bytes
 * shows up as a mismatch. The last tests pin which failures surface as EncoreNetException and
 * which as NotImplementedException.
 */
using System;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.Exception;
using Encore.MediaController.Common;
using Xunit;
using static Encore.BL.Encoder.Tests.TestPrescriptions;

namespace Encore.BL.Encoder.Tests
{
    /// <summary>
    /// The jobs of Encoder.EncodeSettings, through the shipped device definitions.
    /// </summary>
    public class EncoderTests
    {
        /// <summary>
        /// Passes prescription.Device as the device argument, so a test can't encode one device's
        /// settings against another device's definitions.
        /// </summary>
        private static Setting Encode(DeviceRxData prescription, MediaControllerSettingType settingType, MCTransportTypes transportMedia)
        {
            return Encoder.EncodeSettings(prescription, prescription.Device, settingType, transportMedia);
        }

        [Fact]
        public void SmartCardPrescriptionHoldsEachPrescriptionAfterItsLength()
        {
            // Two prescriptions: the CPAP one from MSeriesCpap and an AutoCPAP one, in that order;
            // the expected array lists their records in the same order.
            DeviceRxData prescription = Create(MSeries, MSeriesCpap(), Settings(("Mode", "AutoCPAP"), ("ModeAttribute", "Flex"),
                ("MinPressure", 6.0m), ("MaxPressure", 15.5m), ("RampTime", 10), ("Humidifier", "OFF")));
            // Erase is a prescription-level flag, yet it appears as a record inside each encoded
            // prescription below.
            prescription.EraseAfterDelivery = true;

            Setting setting = Encode(prescription, MediaControllerSettingType.DeviceSetting, MCTransportTypes.SmartCard);

            Assert.Equal(MediaControllerSettingType.DeviceSetting, setting.Type);
            // Each prescription's two length bytes read high byte first: 0x00, 0x0D is 13, the
            // bytes that follow it on the CPAP line, and 0x00, 0x10 is 16 for the AutoCPAP line.
            // Decimal pressures are written tenfold, so 10.5 becomes 105 (0x69) and 15.5 becomes
            // 155 (0x9B).
            Assert.Equal(new byte[]
            {
                0x02,
                // CPAP: mode 1, attribute 0, pressure 105, ramp 20, humidifier on, erase.
                0x00, 0x0D, 0x00, 0x01, 0x01, 0x00, 0x02, 0x00, 0x69, 0x05, 0x14, 0x06, 0x01, 0x07, 0x01,
                // AutoCPAP: mode 2, attribute 1, minimum 60, maximum 155, ramp 10, humidifier off, erase.
                0x00, 0x10, 0x00, 0x02, 0x01, 0x01, 0x03, 0x00, 0x3C, 0x04, 0x00, 0x9B, 0x05, 0x0A, 0x06, 0x00, 0x07, 0x01,
                0xB3
            }, setting.Value);
        }

        [Fact]
        public void MemoryCardPrescriptionIsAUdfPacketWithItsConfigIdAndCrc()
        {
            // The same default CPAP prescription as the modem test, so the two expected arrays can
            // be compared byte for byte.
            Setting setting = Encode(Create(MSeries, MSeriesCpap()), MediaControllerSettingType.DeviceSetting, MCTransportTypes.MemoryCard);

            // The memory card path also stamps a ConfigID on the setting; each setting type tested
            // here has its own: 1 here, 2 for the mask reminder, 3 for the instant message and 4
            // for patient alarms.
            Assert.Equal(1, setting.ConfigID);
            Assert.Equal(new byte[]
            {
                0x02, 0x15, 0x00, 0x05, 0x01, 0x00, 0x1D, 0x01, 0x01, 0x00, 0x00, 0x69,
                0x00, 0x00, 0x00, 0x00, 0x14, 0x01, 0x00, 0xE6, 0x27
            }, setting.Value);
        }

        [Fact]
        public void ModemPrescriptionSwapsThePressureBytes()
        {
            // Against the memory card array, only the two pressure bytes (0x00, 0x69 becomes 0x69,
            // 0x00) and the last two bytes differ.
            Setting setting = Encode(Create(MSeries, MSeriesCpap()), MediaControllerSettingType.DeviceSetting, MCTransportTypes.Modem);

            Assert.Equal(MediaControllerSettingType.DeviceSetting, setting.Type);
            Assert.Equal(new byte[]
            {
                0x02, 0x15, 0x00, 0x05, 0x01, 0x00, 0x1D, 0x01, 0x01, 0x00, 0x69, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x14, 0x01, 0x00, 0xAE, 0xC9
            }, setting.Value);
        }

        [Fact]
        public void PatientAlarmsCarryTheAlarmsAndTheEraseRequest()
        {
            // Alarm settings ride on the CPAP prescription; the numeric value 20 appears as 0x14
            // in the packet.
            DeviceRxData prescription = Create(MSeries, MSeriesCpap(("ApneaAlarm", 20), ("LowMinuteVentilationAlarm", "OFF"), ("PatientDisconnectAlarm", "ON")));
            prescription.EraseAfterDelivery = true;

            Setting setting = Encode(prescription, MediaControllerSettingType.PatientAlarms, MCTransportTypes.MemoryCard);

            Assert.Equal(MediaControllerSettingType.PatientAlarms, setting.Type);
            Assert.Equal(4, setting.ConfigID);
            // ErasePrescription is the low nibble of byte 5: 1 asks for the erase.
            Assert.Equal(new byte[] { 0x02, 0x0D, 0x00, 0x05, 0x00, 0x21, 0x35, 0x04, 0x14, 0x00, 0x01, 0xB3, 0xC1 }, setting.Value);
        }

        [Fact]
        public void MemoryCardMaskReminderWritesOneMonthAsThirtyDays()
        {
            // OneMonth is an enum member, yet the packet holds a day count instead of the enum
            // value.
            DeviceRxData prescription = Create(MSeries, MSeriesCpap(("MaskReminderText", "New mask"), ("MaskReminderPeriod", MaskReminderPeriodSetting.OneMonth)));

            Setting setting = Encode(prescription, MediaControllerSettingType.MaskReminderMessage, MCTransportTypes.MemoryCard);

            Assert.True(setting.UseOnce);
            Assert.Equal(2, setting.ConfigID);
            // 0x1E is 30, the days written for one month, with the high byte at index 10 zero.
            Assert.Equal(0x1E, setting.Value[9]);
            Assert.Equal(0x00, setting.Value[10]);
            // Byte 8 here is 0x80, so bit 0x40 is clear while bit 7 is set.
            Assert.Equal(0, setting.Value[8] & 0x40);
            Assert.Equal(new byte[]
            {
                0x02, 0x16, 0x00, 0x05, 0x05, 0x00, 0x22, 0x02, 0x80, 0x1E, 0x00, 0x08,
                0x4E, 0x65, 0x77, 0x20, 0x6D, 0x61, 0x73, 0x6B, 0x0E, 0x4C
            }, setting.Value);
        }

        [Fact]
        public void InstantMessageIsAUdfPacketOfTheText()
        {
            // The instant message is requested with the Reserved setting type; the text "Hi" shows
            // as 0x48, 0x69 after its length byte 0x02.
            Setting setting = Encode(Create(MSeries, MSeriesCpap(("InstantMessageText", "Hi"))), MediaControllerSettingType.Reserved, MCTransportTypes.MemoryCard);

            Assert.True(setting.UseOnce);
            Assert.Equal(3, setting.ConfigID);
            Assert.Equal(new byte[] { 0x02, 0x0D, 0x00, 0x05, 0x01, 0x02, 0x17, 0x03, 0x02, 0x48, 0x69, 0x96, 0x08 }, setting.Value);
        }

        [Fact]
        public void PatientIdIsItsTextOnSmartAndMemoryCard()
        {
            // The smart card path writes the Guid in its default lowercase hyphenated form, and
            // the memory card path writes the int 4217 as decimal text, both as UTF-8 bytes with
            // no packet around them.
            Guid patientId = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");

            Setting smartCard = Encode(Create(MSeries, MSeriesCpap(("PatientID", patientId))), MediaControllerSettingType.PatientID, MCTransportTypes.SmartCard);
            Setting memoryCard = Encode(Create(MSeries, MSeriesCpap(("PatientID", 4217))), MediaControllerSettingType.PatientID, MCTransportTypes.MemoryCard);

            Assert.Equal("0f8fad5b-d9cb-469f-a165-70867728950e"u8.ToArray(), smartCard.Value);
            Assert.Equal("4217"u8.ToArray(), memoryCard.Value);
        }

        [Fact]
        public void SmartCardMaskReminderIsItsText()
        {
            // On a smart card the mask reminder is its bare UTF-8 text; the period setting is
            // neither given nor written.
            Setting setting = Encode(Create(MSeries, MSeriesCpap(("MaskReminderText", "New mask"))), MediaControllerSettingType.MaskReminderMessage, MCTransportTypes.SmartCard);

            Assert.Equal(MediaControllerSettingType.MaskReminderMessage, setting.Type);
            Assert.Equal("New mask"u8.ToArray(), setting.Value);
        }

        [Fact]
        public void ModemMaskReminderIsUdfV1OnTheMSeriesAndUdfV2OnTrilogy()
        {
            (string, object) text = ("MaskReminderText", "Hi");
            // Both prescriptions share the same text, so the difference between the two arrays
            // comes from the device and the period alone.
            DeviceRxData mSeries = Create(MSeries, MSeriesCpap(text, ("MaskReminderPeriod", MaskReminderPeriodSetting.SixMonths)));
            // NoReminder on the Trilogy leaves the action byte at 0x40, as the comment below notes
            // for bit 7.
            DeviceRxData trilogy = Create(Trilogy, Settings(("Mode", "CPAP"), ("ModeAttribute", "Standard"), text, ("MaskReminderPeriod", MaskReminderPeriodSetting.NoReminder)));

            Setting udfV1 = Encode(mSeries, MediaControllerSettingType.MaskReminderMessage, MCTransportTypes.Modem);
            Setting udfV2 = Encode(trilogy, MediaControllerSettingType.MaskReminderMessage, MCTransportTypes.Modem);

            // UDF v1: the period as its enum value, then the text.
            Assert.Equal(new byte[] { 0x01, 0x0E, 0x00, 0x05, 0x00, 0x00, 0x14, 0x00, 0x03, 0x02, 0x48, 0x69, 0x5A, 0x9D }, udfV1.Value);
            // UDF v2 of family 0/4: no reminder clears bit 7 of the action byte.
            Assert.Equal(new byte[] { 0x02, 0x10, 0x00, 0x05, 0x00, 0x04, 0x1B, 0x02, 0x40, 0x00, 0x00, 0x02, 0x48, 0x69, 0xB7, 0xEC }, udfV2.Value);
        }

        [Fact]
        public void TrilogyMemoryCardEncodesRxAndRefusesSettings()
        {
            // Pressures go in as decimals and come out tenfold: IPAP 15.0 as 0x96 (150) and EPAP
            // 5.0 as 0x32 (50), each followed by a zero byte.
            DeviceRxData prescription = Create(Trilogy, Settings(("Mode", "ST"), ("ModeAttribute", "Standard"),
                ("IPAP", 15.0m), ("EPAP", 5.0m), ("RampTime", 5), ("Humidifier", "ON")));

            Setting setting = Encode(prescription, MediaControllerSettingType.Rx, MCTransportTypes.MemoryCard);

            Assert.Equal(MediaControllerSettingType.Rx, setting.Type);
            Assert.Equal(new byte[]
            {
                0x03, 0x1B, 0x00, 0x05, 0x00, 0x00, 0x23, 0x01,
                // Records: mode ST and attribute, IPAP 150 and EPAP 50, ramp, humidifier and erase.
                0x01, 0x02, 0x01, 0x00, 0x03, 0x04, 0x96, 0x00, 0x32, 0x00, 0x04, 0x03, 0x05, 0x01, 0x00,
                0x34, 0xAF, 0x4F, 0x29
            }, setting.Value);
            // The same Trilogy prescription encodes as Rx but is refused as Settings on the memory
            // card.
            Assert.Throws<EncoreNetException>(() => Encode(prescription, MediaControllerSettingType.Settings, MCTransportTypes.MemoryCard));
        }

        [Fact]
        public void TransportsThatCannotBeEncodedForThrow()
        {
            DeviceRxData prescription = Create(MSeries, MSeriesCpap());

            // Unknown and SimulatedMedia fail as EncoreNetException, while DirectConnect fails as
            // NotImplementedException, so callers catching only one type see different behaviour
            // per transport.
            Assert.Throws<EncoreNetException>(() => Encode(prescription, MediaControllerSettingType.DeviceSetting, MCTransportTypes.Unknown));
            Assert.Throws<NotImplementedException>(() => Encode(prescription, MediaControllerSettingType.DeviceSetting, MCTransportTypes.DirectConnect));
            Assert.Throws<EncoreNetException>(() => Encode(prescription, MediaControllerSettingType.DeviceSetting, MCTransportTypes.SimulatedMedia));
        }

        [Fact]
        public void DeviceTheDefinitionsDoNotHoldIsRefused()
        {
            DeviceRxData prescription = Create("UnknownDevice", MSeriesCpap());

            // The smart card error names the missing device, which the test checks through the
            // message text.
            EncoreNetException smartCard = Assert.Throws<EncoreNetException>(() => Encode(prescription, MediaControllerSettingType.DeviceSetting, MCTransportTypes.SmartCard));
            Assert.Contains("UnknownDevice", smartCard.Message);
            Assert.Throws<EncoreNetException>(() => Encode(prescription, MediaControllerSettingType.DeviceSetting, MCTransportTypes.Modem));
        }

        [Fact]
        public void SmartCardMaskReminderOverThirtyTwoCharactersIsRefused()
        {
            // 33 characters, one past the 32-character smart card limit named in the test.
            DeviceRxData prescription = Create(MSeries, MSeriesCpap(("MaskReminderText", new string('x', 33))));

            Assert.Throws<EncoreNetException>(() => Encode(prescription, MediaControllerSettingType.MaskReminderMessage, MCTransportTypes.SmartCard));
        }
    }
}
