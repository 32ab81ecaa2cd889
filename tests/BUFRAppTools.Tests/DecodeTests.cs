/*
 * Tests the decoder that clsBUFRControl.BUFR_ReadData drives, which fills static fields of the
 * section classes and writes a text log. The sample wind profiler message is checked section by
 * section. Altered copies of the sample are written under its own file name to new folders, to
 * test an optional section 2, a padding octet, and input that must fail. The number readers are
 * checked on hand-made bytes.
 */
using System;
using System.IO;
using System.Linq;
using BUFRTools;
using Xunit;

namespace BUFRAppTools.Tests
{
    public class DecodeTests
    {
        /// <summary>
        /// The 24 descriptors of the sample's section 3, in order; "0 31 001" appears twice, so the
        /// comparison is by position.
        /// </summary>
        static readonly string[] Codes =
        {
            "0 01 001", "0 01 002", "0 05 002", "0 06 002", "0 07 001", "0 02 003", "1 01 000", "0 31 001",
            "0 04 001", "0 04 002", "0 04 003", "0 04 004", "0 04 005", "0 08 021", "0 04 025", "1 05 000",
            "0 31 001", "0 07 006", "2 04 008", "0 31 021", "0 11 003", "0 11 004", "0 11 006", "0 21 030",
        };

        /// <summary>
        /// Gathers each two-octet descriptor field of section 3, named by its octets 8 to 55, as
        /// the decoder stored it.
        /// </summary>
        static string[] Section3Codes()
        {
            return new[]
            {
                BUFRSection3.DATA_8_9, BUFRSection3.DATA_10_11, BUFRSection3.DATA_12_13, BUFRSection3.DATA_14_15,
                BUFRSection3.DATA_16_17, BUFRSection3.DATA_18_19, BUFRSection3.DATA_20_21, BUFRSection3.DATA_22_23,
                BUFRSection3.DATA_24_25, BUFRSection3.DATA_26_27, BUFRSection3.DATA_28_29, BUFRSection3.DATA_30_31,
                BUFRSection3.DATA_32_33, BUFRSection3.DATA_34_35, BUFRSection3.DATA_36_37, BUFRSection3.DATA_38_39,
                BUFRSection3.DATA_40_41, BUFRSection3.DATA_42_43, BUFRSection3.DATA_44_45, BUFRSection3.DATA_46_47,
                BUFRSection3.DATA_48_49, BUFRSection3.DATA_50_51, BUFRSection3.DATA_52_53, BUFRSection3.DATA_54_55,
            };
        }

        static string WriteFile(byte[] data)
        {
            // Each call writes into a new folder, so the altered files of different tests never
            // meet.
            string file = Path.Combine(Helpers.NewFolder(), "IUPC41_RJTD_010000_201701010300000_001.send");
            File.WriteAllBytes(file, data);
            return file;
        }

        [Fact]
        public void ReadData_DecodesEverySectionOfTheSample()
        {
            clsBUFRDataType.Select_Application_Type(1);

            Assert.True(clsBUFRControl.BUFR_ReadData(Helpers.Sample));

            Assert.Equal("IUPC41", BUFRSection0.DATA_HAISHIN);
            Assert.Equal("010000", BUFRSection0.DATA_HAISHIN_CODE);
            Assert.Equal("BUFR", BUFRSection0.DATA_1_4);
            // The 18-character heading before the message is not counted in section 0's length.
            Assert.Equal(new FileInfo(Helpers.Sample).Length - 18, BUFRSection0.DATA_5_7);
            Assert.Equal(4, BUFRSection0.DATA_8);
            Assert.Equal(new DateTime(2017, 1, 1, 3, 0, 0, DateTimeKind.Utc), BUFRSection1.DATA_BASE_TIME);
            Assert.Equal(Codes, Section3Codes());
            Assert.Equal(24, BUFRSection3.CategorysCounts);

            string log = clsBUFRControl.BUFRLOG_DATA.ToString();
            string[] lines = log.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Contains("0 01 002 : 580", lines);
            Assert.Contains("0 04 025 : 2038", lines);
            Assert.Contains("0 31 021 : 10000000", lines);
            Assert.Contains("0 11 006 : 1111111111111", lines);
            // Six 0 21 030 values, matching DUMP_MAXCOUNTS, one per row of the dump.
            Assert.Equal(6, lines.Count(l => l.StartsWith("0 21 030 : ")));
            Assert.Equal(6, BUFRSection4.DUMP_MAXCOUNTS);
            // The log lists octets 1 to 4 of section 5, the end marker.
            Assert.Contains("   1 --   4: 7777", lines);

            clsBUFRControl.BUFRLOG_DATA.Clear();
            // The log is cleared first, so the assert can only match what this call writes.
            BUFRSection4.Output_Section4_A_LogFile();
            Assert.Contains("0 01 002 : 580" + Environment.NewLine, clsBUFRControl.BUFRLOG_DATA.ToString());
        }

        [Fact]
        public void ReadData_SkipsAnOptionalSection2AndAPaddingOctet()
        {
            byte[] sample = File.ReadAllBytes(Helpers.Sample);
            // Section 1 starts after the 18-character heading and section 0's 8 octets; its
            // octet 10 flags section 2, which is put after its 22 octets.
            byte[] section2 = { 0, 0, 6, 0, 0x31, 0x32 };
            // The heading of 18 and section 0's 8 octets put section 1 at 26; 26 + 22 = 48 is
            // where section 1 ends and section 2 is spliced in. In section 2, the first three
            // octets give its length of 6.
            byte[] data = sample.Take(48).Concat(section2).Concat(sample.Skip(48)).ToArray();
            // Index 35 is octet 10 of section 1; 0x80 sets only its top bit.
            data[26 + 9] = 0x80;

            clsBUFRControl.BUFR_ReadData(WriteFile(data));

            Assert.Equal(Codes, Section3Codes());
            Assert.Equal(6, BUFRSection4.DUMP_MAXCOUNTS);

            // Section 3 of 56 octets, the last one padding.
            data = sample.Take(103).Concat(new byte[] { 0 }).Concat(sample.Skip(103)).ToArray();
            // Section 3 starts at 48, and its three-octet length ends at index 50. Its 55 octets
            // (7 header octets plus 24 descriptors of 2 each) end at 103, where the padding octet
            // is inserted, so the low octet of the length becomes 56.
            data[50] = 56;

            clsBUFRControl.BUFR_ReadData(WriteFile(data));

            Assert.Equal(6, BUFRSection4.DUMP_MAXCOUNTS);
        }

        [Fact]
        public void ReadData_ThrowsOnAFileWithoutMarkerOrWithAShortOrTimelessSection4()
        {
            string noMarker = WriteFile(System.Text.Encoding.ASCII.GetBytes("IUPC41 RJTD 010000 no message here"));
            Assert.Throws<ApplicationException>(() => clsBUFRControl.BUFR_ReadData(noMarker));

            byte[] sample = File.ReadAllBytes(Helpers.Sample);
            // Cutting 20 octets leaves less than section 4 declares; the decoder logs a length
            // error and throws.
            string shortSection4 = WriteFile(sample.Take(sample.Length - 20).ToArray());
            ApplicationException ex = Assert.Throws<ApplicationException>(() => clsBUFRControl.BUFR_ReadData(shortSection4));
            Assert.Contains("section 4", ex.Message);
            Assert.Contains("[ SECTION 4 ] LENGTH ERROR", clsBUFRControl.BUFRLOG_DATA.ToString());

            // Section 3 counts no station, so section 4 holds no time.
            byte[] noStation = sample.ToArray();
            // Indices 52 and 53 are octets 5 and 6 of section 3, the subset count.
            noStation[52] = noStation[53] = 0;
            ex = Assert.Throws<ApplicationException>(() => clsBUFRControl.BUFR_ReadData(WriteFile(noStation)));
            Assert.Contains("section 4", ex.Message);
        }

        [Fact]
        public void Numbers_ReadSignAndMagnitudeAndStopAtTheEnd()
        {
            // A two-octet read, two three-octet reads and one octet of bits use all nine bytes, so
            // the last read meets the end of the stream.
            string file = WriteFile(new byte[] { 0x80, 0x05, 0x80, 0x01, 0x00, 0x80, 0x01, 0x00, 0xA5 });
            using (FileStream raf = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                // In 0x80 0x05 the top bit is the sign and the rest the magnitude, 5, giving -5.
                // Likewise 0x80 0x01 0x00 gives -0x0100 = -256, while uint3 reads that top bit as
                // part of the value.
                Assert.Equal(-5, BUFRNumbers.int2(raf));
                Assert.Equal(-256, BUFRNumbers.int3(raf));
                Assert.Equal(0x800100, BUFRNumbers.uint3(raf));
                Assert.Equal("10100101", BUFRNumbers.ReadBits(raf, 1));
                Assert.Throws<EndOfStreamException>(() => BUFRNumbers.int1(raf));
            }
        }
    }
}
