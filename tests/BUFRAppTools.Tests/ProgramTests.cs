/*
 * Runs the whole program through Helpers.RunMain with the five arguments of Main and a callback
 * that receives the dialog and clicks Go or Cancel, then reads the CSV files that were written.
 * The expected paths follow the layout the converters use. Type 0 writes to a year/month/day
 * folder under a name made of the heading and the time; types 1 to 3 write one file per station
 * key into a year folder. Each test writes into a fresh output folder, and the append test reuses
 * one on purpose.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BUFRAppTools.Tests
{
    public class ProgramTests
    {
        static readonly string SecondBlock = Helpers.Data("data/IUPC41_RJTD_010000_201701010300000_002.send");
        static readonly string SecondDay = Helpers.Data("data/IUPC41_RJTD_010000_201701020300000_001.send");

        /// <summary>The sample's time of 03:00 UTC in Japan time, as the program dates its output.</summary>
        static DateTime Japan(int day)
        {
            // 03:00 UTC plus nine hours is 12:00 of the same day.
            return new DateTime(2017, 1, day, 12, 0, 0);
        }

        static string MessageCsv(string outDir, int day)
        {
            DateTime t = Japan(day);
            // For day 1 this gives out/2017/01/01/IUPC41010000_20170101_120000.CSV.
            return Path.Combine(outDir, t.ToString("yyyy"), t.ToString("MM"), t.ToString("dd"), "IUPC41010000_" + t.ToString("yyyyMMdd_HHmmss") + ".CSV");
        }

        static string SplitCsv(string outDir, string key)
        {
            // For key 418 this gives out/2017/418_IUPC41.CSV.
            return Path.Combine(outDir, Japan(1).ToString("yyyy"), key + "_IUPC41.CSV");
        }

        static void Ok(frm006_SelectOut form)
        {
            form.btnGo.PerformClick();
        }

        static int Run(string inDir, string outDir, string type, string formula = "0", string append = "0")
        {
            return Helpers.RunMain(Ok, inDir, outDir, type, formula, append);
        }

        [Fact]
        public void Type0_WritesTheMessageWithTheChosenColumns()
        {
            string outDir = Helpers.NewFolder();

            int rc = Helpers.RunMain(form =>
            {
                // Row 20 is item 0 11 003, so its column is missing from the header line and from
                // every row below.
                form.DataGridView1.Rows[20].Cells[1].Value = false;
                form.btnGo.PerformClick();
            }, Helpers.InputFolder(Helpers.Sample), outDir, "0", "0", "0");

            Assert.Equal(0, rc);
            string[] lines = File.ReadAllLines(MessageCsv(outDir, 1));
            // Each station writes three rows, one per 0 21 030 entry; on the second and third
            // rows, the columns before the repeated items are left empty.
            Assert.Equal(new[]
            {
                "IUPC41,010000,BUFR,4",
                "2017,1,1,3,0,0",
                "0 01 001,0 01 002,0 05 002,0 06 002,0 07 001,0 02 003,1 01 000,0 31 001,0 04 001,0 04 002,0 04 003,0 04 004,0 04 005,0 08 021,0 04 025,1 05 000,0 31 001,0 07 006,2 04 008,0 31 021,0 11 004,0 11 006,0 21 030",
                "47,418,12500,31950,440,3,,3,2017,1,1,3,0,2,2038,,,300,,10000000,4096,4096,20",
                ",,,,,,,,,,,,,,,,,600,,10000000,4091,4097,21",
                ",,,,,,,,,,,,,,,,,900,,10000000,4086,1111111111111,22",
                "47,580,12625,32012,440,3,,3,2017,1,1,3,0,2,2038,,,301,,10000000,4096,4096,20",
                ",,,,,,,,,,,,,,,,,601,,10000000,4091,4097,21",
                ",,,,,,,,,,,,,,,,,901,,10000000,4086,1111111111111,22",
            }, lines);
        }

        [Theory]
        [InlineData("1", "47", "48")]
        [InlineData("2", "418", "580")]
        [InlineData("3", "12500_31950", "12625_32012")]
        public void SplitTypes_WriteEachStationToItsOwnFile(string type, string firstKey, string secondKey)
        {
            string outDir = Helpers.NewFolder();

            // Type 1 keys on 0 01 001, which is 47 for both stations of the sample, so that type
            // reads the second block, whose stations give 47 and 48.
            Assert.Equal(0, Run(Helpers.InputFolder(type == "1" ? SecondBlock : Helpers.Sample), outDir, type));

            string[] first = File.ReadAllLines(SplitCsv(outDir, firstKey));
            string[] second = File.ReadAllLines(SplitCsv(outDir, secondKey));
            // Each file holds three header lines and one station's three rows.
            Assert.Equal(6, first.Length);
            Assert.Equal(6, second.Length);
            Assert.StartsWith(type == "1" ? "47,418," : "47,", first[3]);
            Assert.Equal(",,,,,,,,,,,,,,,,,900,,10000000,4116,4086,1111111111111,22", first[5]);
            Assert.Equal(",,,,,,,,,,,,,,,,,901,,10000000,4117,4086,1111111111111,22", second[5]);
            // Only the two station files are in the year folder.
            Assert.Equal(2, Directory.GetFiles(Path.GetDirectoryName(SplitCsv(outDir, firstKey))).Length);
        }

        [Fact]
        public void FormulaFlag_ConvertsItem15()
        {
            string outDir = Helpers.NewFolder();

            Assert.Equal(0, Run(Helpers.InputFolder(Helpers.Sample), outDir, "0", "1"));

            // Item 15, 0 04 025, goes through its default formula X-2048: 2038 - 2048 = -10.
            Assert.Equal("47,418,12500,31950,440,3,,3,2017,1,1,3,0,2,-10,,,300,,10000000,4096,4096,4096,20",
                File.ReadAllLines(MessageCsv(outDir, 1))[3]);
        }

        [Fact]
        public void AppendFlag_KeepsTheEarlierRowsOfASplitFile()
        {
            string inDir = Helpers.InputFolder(Helpers.Sample);
            string outDir = Helpers.NewFolder();
            string csv = SplitCsv(outDir, "418");

            // Two appending runs, then one without append, all write to the same file for station
            // 418.
            Run(inDir, outDir, "2", "0", "1");
            Run(inDir, outDir, "2", "0", "1");
            string[] appended = File.ReadAllLines(csv);
            Run(inDir, outDir, "2", "0", "0");
            string[] rewritten = File.ReadAllLines(csv);

            Assert.Equal(6, appended.Length);
            // After the two appending runs the file holds the same three rows twice. The plain run
            // rewrites it into six lines that end in those rows.
            Assert.Equal(appended.Take(3), appended.Skip(3));
            Assert.Equal(6, rewritten.Length);
            Assert.Equal(appended.Take(3), rewritten.Skip(3));
        }

        [Fact]
        public void Trial_SkipsAMessageNotOf1January()
        {
            string outDir = Helpers.NewFolder();

            // The second input is of 2 January, which the trial version skips, so only the day-1
            // CSV exists.
            Assert.Equal(0, Run(Helpers.InputFolder(Helpers.Sample, SecondDay), outDir, "0"));

            Assert.Equal(new[] { MessageCsv(outDir, 1) }, Directory.GetFiles(outDir, "*.CSV", SearchOption.AllDirectories));
        }

        [Fact]
        public void CancelOrNoInput_WritesNothing()
        {
            string outDir = Helpers.NewFolder();

            // Cancel still exits with 0 but creates nothing, not even folders.
            Assert.Equal(0, Helpers.RunMain(form => form.btnCancel.PerformClick(), Helpers.InputFolder(Helpers.Sample), outDir, "0", "0", "0"));
            Assert.Empty(Directory.GetFileSystemEntries(outDir));

            // An empty input folder and a missing one both end with code 1 before the dialog is
            // shown.
            Assert.Equal(1, Helpers.RunMain(Ok, Helpers.NewFolder(), outDir, "0", "0", "0"));
            Assert.Equal(1, Helpers.RunMain(Ok, Path.Combine(outDir, "missing"), outDir, "0", "0", "0"));
        }
    }
}
