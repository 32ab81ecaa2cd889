/*
 * Tests helper routines on their own: the formula evaluator, the datum shift between Tokyo and
 * world coordinates, rounding, date checks, file and folder listing, moving and deleting files,
 * ending processes, data type selection, and the trial date check on CSV files. Several helpers
 * exist in both clsCommon and clsBUFRCore, and each pair is checked on the same input. Files are
 * made in new folders, so tests do not share them. The move and data type tests depend on the
 * static state that selecting the application type and decoding the sample leave behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BUFRTools;
using Xunit;

namespace BUFRAppTools.Tests
{
    public class HelperTests
    {
        [Fact]
        public void MathCalc_FollowsPrecedenceBracketsAndFunctions()
        {
            // The second argument is the value of x: 2+3*4 = 14 because * binds before +, while
            // the brackets below give (2+3)*4 = 20.
            Assert.Equal(14, clsMathCalc.evaluacion("2+3*x", 4));
            Assert.Equal(20, clsMathCalc.evaluacion("(2+3)*x", 4));
            // ^ groups from the left here: (2^3)^2 = 64, not 2^9 = 512.
            Assert.Equal(64, clsMathCalc.evaluacion("2^3^2", 0));
            Assert.Equal(4, clsMathCalc.evaluacion("Sqrt(x)", 16));
            Assert.Equal(7, clsMathCalc.evaluacion("x", 7));
            Assert.Equal(7, clsMathCalc.evaluacion("(x)", 7));
            // A formula that cannot be parsed evaluates to 0 instead of throwing.
            Assert.Equal(0, clsMathCalc.evaluacion("2+*", 5));
        }

        [Fact]
        public void Datum_ShiftsTokyoAndComesBack()
        {
            double lat = 0, lon = 0, backLat = 0, backLon = 0;

            // 0 is the success code. At this point the shift is about +0.0032 degrees in latitude
            // and -0.0032 degrees in longitude, checked to four decimals.
            Assert.Equal(0, clsBUFRCore.Japan_To_World(35.68, 139.77, ref lat, ref lon));
            Assert.Equal(0.0032, lat - 35.68, 4);
            Assert.Equal(-0.0032, lon - 139.77, 4);

            Assert.Equal(0, clsBUFRCore.World_To_Japan(lat, lon, ref backLat, ref backLon));
            // The reverse shift lands within 1e-6 degrees of the start, so the two directions
            // agree.
            Assert.True(Math.Abs(backLat - 35.68) < 1e-6 && Math.Abs(backLon - 139.77) < 1e-6);
        }

        [Fact]
        public void Rounding_GoesHalfAwayFromZero()
        {
            // Halves go away from zero (2.5 gives 3, -2.5 gives -3), and NaN gives 0. The string
            // forms give an empty string for NaN and keep the requested decimals, so 1.5 at 2
            // decimals is "1.50".
            Assert.Equal(new double[] { 3, -3, 0, 0.13 }, new[] { clsCommon.To_Half_Adjust(2.5, 0), clsCommon.To_Half_Adjust(-2.5, 0), clsCommon.To_Half_Adjust(double.NaN, 0), clsCommon.To_Half_Adjust(0.125, 2) });
            Assert.Equal(new double[] { 3, -3, 0 }, new[] { clsBUFRCore.To_Half_Adjust(2.5, 0), clsBUFRCore.To_Half_Adjust(-2.5, 0), clsBUFRCore.To_Half_Adjust(double.NaN, 0) });
            Assert.Equal(new[] { "3", "-3", "", "1.50" }, new[] { clsCommon.To_Half_AdjustStr(2.5, 0), clsCommon.To_Half_AdjustStr(-2.5, 0), clsCommon.To_Half_AdjustStr(double.NaN, 0), clsCommon.To_Half_AdjustStr(1.5, 2) });
            Assert.Equal(new[] { "3", "-3", "" }, new[] { clsBUFRCore.To_Half_AdjustStr(2.5, 0), clsBUFRCore.To_Half_AdjustStr(-2.5, 0), clsBUFRCore.To_Half_AdjustStr(double.NaN, 0) });
        }

        [Fact]
        public void IsDate_KnowsLeapYears()
        {
            // 2016 is a leap year and 2017 is not; month 13 is refused, not rolled over.
            Assert.True(clsCommon.IsDate(2016, 2, 29));
            Assert.False(clsCommon.IsDate(2017, 2, 29));
            Assert.False(clsCommon.IsDate(2017, 13, 1));
        }

        [Fact]
        public void GetAllFiles_AddsTheMatchingFilesToTheList()
        {
            string dir = Helpers.NewFolder();
            foreach (string name in new[] { "a.send", "b.send", "c.bin", "d.txt" }) File.WriteAllText(Path.Combine(dir, name), "");
            // The list starts with one entry and a count of 1, so the search results must be added
            // after it rather than replace it.
            string[] files = { "listed" };
            int count = 1;

            clsCommon.GetAllFiles(dir, "*.send", ref files, ref count);
            clsBUFRCore.GetAllFiles(dir, "*.bin", ref files, ref count);

            // 1 + two .send files + one .bin file = 4; d.txt matches neither pattern.
            Assert.Equal(4, count);
            Assert.Equal("listed", files[0]);
            // The order within one search is not fixed, so the two names are sorted before
            // comparing.
            Assert.Equal(new[] { "a.send", "b.send" }, files.Skip(1).Take(2).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("c.bin", Path.GetFileName(files[3]));
        }

        [Fact]
        public void GetSubfolders_ListsNestedFoldersSorted()
        {
            string dir = Helpers.NewFolder();
            // "a" already exists once "a/c" is made, so the listing must reach nested folders and
            // come out sorted as a, a/c, b.
            foreach (string sub in new[] { "b", "a/c", "a" }) Directory.CreateDirectory(Path.Combine(dir, sub));
            string[] expected = new[] { "a", "a/c", "b" }.Select(s => Path.Combine(dir, s)).ToArray();
            string[] common = null, core = null;
            int commonCount = 0, coreCount = 0;

            clsCommon.GetSubfolders(dir, ref common, ref commonCount);
            clsBUFRCore.GetSubfolders(dir, ref core, ref coreCount);

            Assert.Equal(expected, common);
            Assert.Equal(expected, core);
            Assert.Equal(3, commonCount);
            Assert.Equal(3, coreCount);
        }

        [Fact]
        public void MoveFileData_MovesIntoTheDecodedDayReplacingTheOldFile()
        {
            clsBUFRDataType.Select_Application_Type(1);
            clsBUFRControl.BUFR_ReadData(Helpers.Sample);
            // The sample's 03:00 UTC is 12:00 in Japan time, and the move files the CSV under
            // yyyy/MM/dd folders for that day beneath the file's own folder.
            DateTime day = new DateTime(2017, 1, 1, 12, 0, 0);
            string dir = Helpers.NewFolder();
            string file = Path.Combine(dir, "out.CSV");
            string target = Path.Combine(dir, day.ToString("yyyy"), day.ToString("MM"), day.ToString("dd"), "out.CSV");
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            // A target with different text is placed first, to show that an older file there is
            // replaced.
            File.WriteAllText(target, "old");
            File.WriteAllText(file, "new");

            Assert.Equal(0, clsBUFRCore.Move_File_Data(file));

            Assert.False(File.Exists(file));
            Assert.Equal("new", File.ReadAllText(target));
        }

        [Fact]
        public void Deletes_RemoveTheirFiles()
        {
            string dir = Helpers.NewFolder();
            string[] files = new[] { "a.csv", "b.csv", "c.txt", "d.txt" }.Select(n => Path.Combine(dir, n)).ToArray();
            foreach (string file in files) File.WriteAllText(file, "");
            // The read-only file shows that Delete_File removes a file even with that attribute
            // set.
            File.SetAttributes(files[3], FileAttributes.ReadOnly);

            Assert.Equal(0, clsBUFRCore.FILE_DELETE(files[2]));
            // A second delete of a file that is already gone still returns 0.
            Assert.Equal(0, clsBUFRCore.FILE_DELETE(files[2]));
            clsCommon.Delete_File(files[3]);
            Assert.True(clsCommon.Delete_FileAll(dir, "*.csv"));

            Assert.Empty(Directory.GetFiles(dir));
        }

        [Fact]
        public void KillProcess_EndsOnlyTheNamedProcessItStarted()
        {
            Process sleeper = Process.Start("sleep", "60");

            // Finding no process of that name is not an error, so the call returns 0.
            Assert.Equal(0, clsCommon.Kill_ProcessName("no-such-process-name"));
            Assert.Equal(0, clsCommon.Kill_ProcessName_Id("sleep", sleeper.Id));
            Assert.True(sleeper.WaitForExit(10000));
            // The process has already exited, so killing it by id returns -1.
            Assert.Equal(-1, clsCommon.KillProcess(sleeper.Id));
        }

        [Fact]
        public void DataType_SelectsTheWindProfilerAndMarksOtherFiles()
        {
            // An unknown application type is refused and leaves -9000 as the error code.
            Assert.False(clsBUFRDataType.Select_Application_Type(9));
            Assert.Equal(-9000, clsBUFRDataType.BUFR_PROGTYPE_ERROR);

            Assert.True(clsBUFRDataType.Select_Application_Type(1));
            Assert.Equal(0, clsBUFRDataType.BUFR_PROGTYPE_ERROR);
            Assert.Equal("F212", clsBUFRDataType.RSIRIAL_GROUP);
            Assert.Equal("WINPROBUFR", clsBUFRDataType.PROGRAM_NAME);
            Assert.Equal(clsBUFRDataType.APP_NAME_01, clsBUFRDataType.APP_NAME);

            Assert.True(clsBUFRDataType.Select_BUFR_DataType(Helpers.Sample));
            Assert.Equal(0, clsBUFRDataType.BUFR_DATATYPE_ERROR);
            // A name ending in .bin is still accepted but marked with -9000, while the type number
            // and section 4 case stay those of the wind profiler.
            Assert.True(clsBUFRDataType.Select_BUFR_DataType("IUPC41_RJTD_010000_201701010300000_001.bin"));
            Assert.Equal(-9000, clsBUFRDataType.BUFR_DATATYPE_ERROR);
            Assert.Equal(1, clsBUFRDataType.BUFR_DATATYPE_NUMBER);
            Assert.Equal("A", clsBUFRDataType.SECTION4_CASE);
        }

        [Fact]
        public void CsvDemoCheck_AcceptsOnly1January()
        {
            string dir = Helpers.NewFolder();
            // Each line starts with a date and time in yyyy/MM/dd form; only the first file is of
            // 1 January.
            File.WriteAllText(Path.Combine(dir, "jan1.csv"), "2017/01/01 12:00:00,47,418\n");
            File.WriteAllText(Path.Combine(dir, "jan2.csv"), "2017/01/02 12:00:00,47,418\n");

            Assert.True(clsBUFRControl.CSV_DEMO_CHECK(Path.Combine(dir, "jan1.csv")));
            Assert.False(clsBUFRControl.CSV_DEMO_CHECK(Path.Combine(dir, "jan2.csv")));
            // A missing file counts as not of 1 January instead of throwing.
            Assert.False(clsBUFRControl.CSV_DEMO_CHECK(Path.Combine(dir, "missing.csv")));
        }
    }
}
