/*
 * Turns decoded BUFR messages into CSV files, and also offers coordinate, file, folder and
 * rounding helpers. Each public Core_BUFR_DataDump* method stores its arguments in static fields
 * and passes a parameterless worker to RunBUFRCore, which runs the worker with the current
 * directory switched to the executable's folder. Each worker calls clsBUFRControl.BUFR_ReadData
 * and then a Write_ method. That method reads the text log in clsBUFRControl.BUFRLOG_DATA,
 * collects Section 4 values by matching them against the Section 3 labels, can convert them with
 * Conv_MathCal_Data, and writes rows whose columns are chosen by clsParameterCategorys.SELECT_OUT.
 * The writers share static start flags, the append and conversion switches, ERROR_CODE and date
 * strings assigned outside this class, so one dump must finish before the next one starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Runtime.InteropServices;
using System.Timers;
using System.IO.Compression;

namespace BUFRTools
{
    public static class clsBUFRCore
    {
        /// <summary>
        /// Error code left by the failing step: 9020 for a failed dump, 9320 and 9330 for the
        /// coordinate conversions, and 9340 for Move_File_Data. Nothing in this class resets it to
        /// 0, so callers must clear it before a run if they want to test it afterwards.
        /// </summary>
        public static int ERROR_CODE = 0;
        public static double gBUFR_NG_Data = -1.0;
        public static string gBUFR_MASTER_FILE_STR = "IUPC41_RJTD_010000_201701010016270_001.send";
        public static string gBUFR_JAPAN_FILE_DATETIME_STR = "BUFR_Temp.CSV";

        /// <summary>
        /// Date parts read by the writers to build output folders: YYYY, MMMM and DDDD for
        /// DataDumpA and only YYYY for the TM writers. They are assigned outside this class and
        /// must be set before a dump runs.
        /// </summary>
        public static string gBUFR_MakeDateTime = "";
        public static string gBUFR_MakeDateYYYY = "";
        public static string gBUFR_MakeDateMMMM = "";
        public static string gBUFR_MakeDateDDDD = "";
        public static string gBUFR_MakeDateHHHH = "";
        public static string gBUFR_MakeDatemmmm = "";

        /// <summary>
        /// Date parts that Move_File_Data uses to build its Y\M\D target folder.
        /// </summary>
        public static string gBUFR_DateTime = "";
        public static string gBUFR_DateYYYY = "";
        public static string gBUFR_DateMMMM = "";
        public static string gBUFR_DateDDDD = "";
        public static string gBUFR_DateHHHH = "";
        public static string gBUFR_Datemmmm = "";

        public static string gWRITE_DATETIME_A = "";
        public static string gWRITE_DATETIME_S = "";
        public static string gWRITE_DATETIME_TM = "";
        public static string gWRITE_DATETIME_TMIDO = "";
        public static string gWRITE_DATETIME_TMKEIDO = "";
        /// <summary>
        /// True until the first Write_BUFR_DataDumpA call, which opens its file in truncate mode
        /// and clears the flag, so every later call in the process appends.
        /// </summary>
        public static bool START_BUFR_FLAG = true;
        /// <summary>
        /// Same one-time switch as START_BUFR_FLAG, shared by the three TM writers, so whichever TM
        /// writer runs first consumes it.
        /// </summary>
        public static bool START_BUFRTIME_FLAG = true;

        /// <summary>
        /// When 1, the TM writers append to a key file instead of truncating it when they switch to
        /// that file, and then write no header lines.
        /// </summary>
        public static int FILE_WRITE_APPEND_FLAG = 0;

        /// <summary>
        /// When 1, Write_BUFR_DataDumpA, TM1 and TM2 pass the parsed values through
        /// Conv_MathCal_Data before writing them.
        /// </summary>
        public static int DATA_MATH_CAL_FLAG = 0;

        public static string gCSV_DATA_FILE = "";
        /// <summary>
        /// Set by Move_File_Data to the target path before the move is tried, so it holds that path
        /// even when the move itself fails.
        /// </summary>
        public static string gCSV_MOVE_FILE = "";

        /// <summary>
        /// Hand-off slots: RunBUFRCore accepts only a Func&lt;int&gt; with no parameters, so each
        /// public dump method parks its arguments here and its worker reads them back. A second
        /// dump of the same kind that starts before the first worker reads them would replace them.
        /// </summary>
        public static string Core_BUFR_DataDumpA_InFileCore = null;
        public static string Core_BUFR_DataDumpA_OutFileCore = null;
        public static bool Core__BUFR_DataDumpA_AppendFlagCore = false;

        public static string Core_BUFR_DataDumpTM1_InFileCore = null;
        public static string Core_BUFR_DataDumpTM1_OutFileCore = null;
        public static bool Core__BUFR_DataDumpTM1_AppendFlagCore = false;
        public static string Core_BUFR_DataDumpTM2_InFileCore = null;
        public static string Core_BUFR_DataDumpTM2_OutFileCore = null;
        public static bool Core__BUFR_DataDumpTM2_AppendFlagCore = false;
        public static string Core_BUFR_DataDumpTM3_InFileCore = null;
        public static string Core_BUFR_DataDumpTM3_OutFileCore = null;
        public static bool Core__BUFR_DataDumpTM3_AppendFlagCore = false;

        public static bool gEXEC_Stop_Flag = false;
        
        /// <summary>
        /// Signature shared by the Write_BUFR_DataDumpA writer; the worker invokes the writer
        /// through it and treats any nonzero return as failure.
        /// </summary>
        private delegate int BUFR_SELECT_ProcessDelegate(string aOutFile, bool aAppendFlag);
        /// <summary>
        /// Entry point for the per-message dump. It returns nothing, so success can only be judged
        /// from ERROR_CODE and the files written.
        /// </summary>
        public static void Core_BUFR_DataDumpA(string aInFile, string aOutFile, bool aAppendFlag)
        {
            Core_BUFR_DataDumpA_InFileCore = aInFile;
            Core_BUFR_DataDumpA_OutFileCore = aOutFile;
            Core__BUFR_DataDumpA_AppendFlagCore = aAppendFlag;

            RunBUFRCore(BUFR_DataDumpACore, "Core_BUFR_DataDumpA");
        }
        /// <summary>
        /// Reads the input file into the shared section data and log, builds a dated output path
        /// and calls Write_BUFR_DataDumpA. Returns 0 on success; any exception, including a nonzero
        /// writer result turned into an exception, gives -9999 and sets ERROR_CODE to 9020.
        /// </summary>
        public static int BUFR_DataDumpACore()
        {
            string aInFile = Core_BUFR_DataDumpA_InFileCore;
            string aOutFile = Core_BUFR_DataDumpA_OutFileCore;
            bool aAppendFlag = Core__BUFR_DataDumpA_AppendFlagCore;
            try
            {
                bool iBUFR_flag = clsBUFRControl.BUFR_ReadData(aInFile);

                // Only the folder of the caller's output path is kept, and year, month and day
                // subfolders taken from the gBUFR_MakeDate* strings are added below it.
                string tPathStr = Get_Directory_Name(Core_BUFR_DataDumpA_OutFileCore) + "\\" + gBUFR_MakeDateYYYY.Trim() + "\\" + gBUFR_MakeDateMMMM.Trim() + "\\" + gBUFR_MakeDateDDDD.Trim();
                // For an output path D:\out\x.csv, date parts Y, M and D, HAISHIN "AB",
                // HAISHIN_CODE "12" and a Section 1 time formatted as T, the file becomes
                // D:\out\Y\M\D\AB12_T.CSV.
                string tFileStr = BUFRSection0.DATA_HAISHIN.Trim() + BUFRSection0.DATA_HAISHIN_CODE.Trim() + "_" + BUFRSection1.DATA_JAPAN_TIME.ToString("yyyyMMdd_HHmmss");
                aOutFile = tPathStr.Trim() + "\\" + tFileStr.Trim() + ".CSV";
                if (aOutFile.Trim() != "")
                {
                    BUFR_SELECT_ProcessDelegate outputAction = Write_BUFR_DataDumpA;
                    int iWrite_flag = outputAction.Invoke(aOutFile, aAppendFlag);
                    // The writer returns -9000 on any exception; throwing here sends that case
                    // into the shared catch so it ends with the same -9999 and 9020.
                    if (iWrite_flag != 0)
                    {
                        throw new NotSupportedException("BUFR failed to find data of record");
                    }
                }
                // The return code of RunBUFRCore's action is discarded there. ERROR_CODE
                // 9020 is the only trace of a failure left for callers.
                GC.Collect();

            }
            catch (Exception)
            {
                ERROR_CODE = 9020;
                return -9999;
            }

            return 0;
        }
        /// <summary>
        /// Writes one CSV for the current message: three header lines (Section 0 fields, Section 1
        /// fields and the chosen Section 3 labels) followed by one line per complete Section 4
        /// record. Returns 0, or -9000 if any step throws; a partly written file may then remain.
        /// </summary>
        public static int Write_BUFR_DataDumpA(string aOutFile, bool aAppendFlag)
        {
            int rc = -1;
            bool aAppendFlagNow = true;
            // The flag is cleared before the try block, so a first call that fails still uses up
            // the one-time truncate.
            if (START_BUFR_FLAG == true)
            {
                aAppendFlagNow = false;
                START_BUFR_FLAG = false;
            }

            try
            {
                string tBUFR_DATA_ALL_STR = clsBUFRControl.BUFRLOG_DATA.ToString();
                // The log's line breaks (Environment.NewLine) are folded into commas so that one
                // Split gives one entry per log line. This also splits any log line that itself
                // holds a comma, so such values reach the label matching in pieces.
                tBUFR_DATA_ALL_STR = tBUFR_DATA_ALL_STR.Replace(Environment.NewLine, ",");
                string[] tSections = tBUFR_DATA_ALL_STR.Split(',');
                // First header line: the four Section 0 fields, joined by commas.
                string tHeader0 = BUFRSection0.DATA_HAISHIN + "," + BUFRSection0.DATA_HAISHIN_CODE + "," + BUFRSection0.DATA_1_4 + "," + BUFRSection0.DATA_8;

                // Second header line: the six Section 1 fields.
                string tHeader1 = BUFRSection1.DATA_16_17 + "," + BUFRSection1.DATA_18 + "," + BUFRSection1.DATA_19 + "," + BUFRSection1.DATA_20 + "," + BUFRSection1.DATA_21 + "," + BUFRSection1.DATA_22;

                string tHeader3 = "";
                // The 24 trimmed Section 3 labels. Each label's index is both the column in
                // tDataArry and the index looked up in clsParameterCategorys.SELECT_OUT, so
                // SELECT_OUT must have at least 24 entries.
                string[] tBUFRsec3Value = new string[24];
                tBUFRsec3Value[0] = BUFRSection3.DATA_8_9.Trim();
                tBUFRsec3Value[1] = BUFRSection3.DATA_10_11.Trim();
                tBUFRsec3Value[2] = BUFRSection3.DATA_12_13.Trim();
                tBUFRsec3Value[3] = BUFRSection3.DATA_14_15.Trim();
                tBUFRsec3Value[4] = BUFRSection3.DATA_16_17.Trim();
                tBUFRsec3Value[5] = BUFRSection3.DATA_18_19.Trim();
                tBUFRsec3Value[6] = BUFRSection3.DATA_20_21.Trim();
                tBUFRsec3Value[7] = BUFRSection3.DATA_22_23.Trim();
                tBUFRsec3Value[8] = BUFRSection3.DATA_24_25.Trim();
                tBUFRsec3Value[9] = BUFRSection3.DATA_26_27.Trim();
                tBUFRsec3Value[10] = BUFRSection3.DATA_28_29.Trim();
                tBUFRsec3Value[11] = BUFRSection3.DATA_30_31.Trim();
                tBUFRsec3Value[12] = BUFRSection3.DATA_32_33.Trim();
                tBUFRsec3Value[13] = BUFRSection3.DATA_34_35.Trim();
                tBUFRsec3Value[14] = BUFRSection3.DATA_36_37.Trim();
                tBUFRsec3Value[15] = BUFRSection3.DATA_38_39.Trim();
                tBUFRsec3Value[16] = BUFRSection3.DATA_40_41.Trim();
                tBUFRsec3Value[17] = BUFRSection3.DATA_42_43.Trim();
                tBUFRsec3Value[18] = BUFRSection3.DATA_44_45.Trim();
                tBUFRsec3Value[19] = BUFRSection3.DATA_46_47.Trim();
                tBUFRsec3Value[20] = BUFRSection3.DATA_48_49.Trim();
                tBUFRsec3Value[21] = BUFRSection3.DATA_50_51.Trim();
                tBUFRsec3Value[22] = BUFRSection3.DATA_52_53.Trim();
                tBUFRsec3Value[23] = BUFRSection3.DATA_54_55.Trim();

                // Column 0 is always output. Columns 1 to 23 are output only where SELECT_OUT is
                // 1, and the data rows below use the same test, so labels and values stay aligned.
                tHeader3 = tBUFRsec3Value[0];
                for (int i = 1; i < tBUFRsec3Value.Length; i++)
                {
                    if (clsParameterCategorys.SELECT_OUT[i] == 1)
                        tHeader3 += "," + tBUFRsec3Value[i];
                }

                // One row per record and one column per label. DUMP_MAXCOUNTS limits the rows, and
                // a record past that limit throws an index error that ends the method with -9000.
                string[,] tDataArry = new string[BUFRSection4.DUMP_MAXCOUNTS, 24];
                bool tSection4_start = false;
                int tSetIdx = 0;
                int tLineIdx = 0;

                // Scans the log entries in order. Nothing is collected until an entry holding the
                // Section 4 marker appears, and the scan stops after the entry holding the Section
                // 5 marker.
                foreach (string tLineStr in tSections)
                {
                    // The marker entry is itself tested against the labels in the same pass,
                    // because the start test comes before the matching block.
                    if (tLineStr.IndexOf("[ SECTION 4 ]") >= 0) tSection4_start = true;
                    if (tSection4_start == true)
                    {
                        tLineIdx = 0;
                        foreach (string tDateStr in tBUFRsec3Value)
                        {
                            // A substring test against the labels in index order. The first label
                            // found inside the entry wins, so a label that is contained in a later
                            // label takes that entry away from the later one.
                            if (tLineStr.IndexOf(tDateStr.Trim()) >= 0)
                            {
                                // The label and its " :" separator are removed and the rest is
                                // trimmed; with label L, the entry "L : 12.5" stores "12.5".
                                tDataArry[tSetIdx, tLineIdx] = tLineStr.Replace(tDateStr.Trim() + " :", "").Trim();
                                // A record is closed only when the last label (index 23) matches.
                                // A trailing run of entries that never reaches it is not counted,
                                // so it is not written.
                                if (tLineIdx == tBUFRsec3Value.Length - 1) tSetIdx++;
                                break;
                            }
                            tLineIdx++;
                        }
                    }
                    // Tested after the matching step, so the Section 5 entry is matched against
                    // the labels before the scan ends.
                    if (tLineStr.IndexOf("[ SECTION 5 ]") >= 0)
                    {
                        break;
                    }
                }
                // Converts the selected columns in place for the tSetIdx finished rows only.
                if (DATA_MATH_CAL_FLAG == 1)
                    Conv_MathCal_Data(tSetIdx, tBUFRsec3Value.Length, ref tDataArry);
                StringBuilder sbResults = new StringBuilder();

                if (!Directory.Exists(Get_Directory_Name(aOutFile))) Directory.CreateDirectory(Get_Directory_Name(aOutFile));
                // Encoding.Default is the system's default code page. The file is truncated only
                // on the process's first call; after that it is opened for append.
                using (StreamWriter outfile = new StreamWriter(aOutFile, aAppendFlagNow, Encoding.Default))
                {
                    // With the caller's aAppendFlag false, the three header lines start each new
                    // or rewritten file, and a message appended to a file already begun adds none.
                    if (aAppendFlag == false && outfile.BaseStream.Length == 0)
                    {
                        outfile.WriteLine(tHeader0);
                        outfile.WriteLine(tHeader1);
                        outfile.WriteLine(tHeader3);
                    }

                    // Each row is built again with the same column filter as tHeader3; missing
                    // cells become empty strings, so a row always has as many fields as the header
                    // has labels.
                    for (int i = 0; i < tSetIdx; i++)
                    {
                        sbResults = new StringBuilder();

                        if (tDataArry[i, 0] == null) tDataArry[i, 0] = "";
                        sbResults.Append(tDataArry[i, 0].Trim());
                        for (int j = 1; j < tBUFRsec3Value.Length; j++)
                        {
                            if (tDataArry[i, j] == null) tDataArry[i, j] = "";
                            if (clsParameterCategorys.SELECT_OUT[j] == 1)
                                sbResults.Append("," + tDataArry[i, j].Trim());
                        }
                        outfile.WriteLine(sbResults.ToString());

                    }
                }

                rc = 0;
            }
            catch (Exception)
            {
                // Any exception, whether from file IO, the array bounds or a null label, is
                // reported as -9000 with nothing more.
                rc = -9000;
            }

            return rc;
        }

        /// <summary>
        /// Signature through which BUFR_DataDumpTM1Core invokes Write_BUFR_DataDumpTM1.
        /// </summary>
        private delegate int BUFR_TMTYPE1_ProcessDelegate(string aOutFile, bool aAppendFlag);
        /// <summary>
        /// Entry point for the dump that splits rows into files by the value in column 0. It stores
        /// the arguments for the worker and runs it through RunBUFRCore.
        /// </summary>
        public static void Core_BUFR_DataDumpTM1(string aInFile, string aOutFile, bool aAppendFlag)
        {
            Core_BUFR_DataDumpTM1_InFileCore = aInFile;
            Core_BUFR_DataDumpTM1_OutFileCore = aOutFile;
            Core__BUFR_DataDumpTM1_AppendFlagCore = aAppendFlag;

            RunBUFRCore(BUFR_DataDumpTM1Core, "Core_BUFR_DataDumpTM1");
        }
        /// <summary>
        /// Reads the input and calls Write_BUFR_DataDumpTM1 with the caller's output path
        /// unchanged; the writer uses only its folder. Gives the same 0, -9999 and 9020 results as
        /// BUFR_DataDumpACore.
        /// </summary>
        public static int BUFR_DataDumpTM1Core()
        {
            string aInFile = Core_BUFR_DataDumpTM1_InFileCore;
            string aOutFile = Core_BUFR_DataDumpTM1_OutFileCore;
            bool aAppendFlag = Core__BUFR_DataDumpTM1_AppendFlagCore;

            try
            {
                bool iBUFR_flag = clsBUFRControl.BUFR_ReadData(aInFile);

                // An output path that is empty after trimming skips writing and still returns 0.
                if (aOutFile.Trim() != "")
                {
                    BUFR_TMTYPE1_ProcessDelegate outputAction = Write_BUFR_DataDumpTM1;
                    int iWrite_flag = outputAction.Invoke(aOutFile, aAppendFlag);
                    if (iWrite_flag != 0)
                    {
                        throw new NotSupportedException("BUFR failed to find data of record");
                    }
                }
                GC.Collect();

            }
            catch (Exception)
            {
                ERROR_CODE = 9020;
                return -9999;
            }

            return 0;
        }
        /// <summary>
        /// Parses Section 4 in the same way as Write_BUFR_DataDumpA, then writes each record to a
        /// file named after its column 0 value under a year folder, opening the file again for
        /// every row. Returns 0, or -9000 on any exception.
        /// </summary>
        public static int Write_BUFR_DataDumpTM1(string aOutFile, bool aAppendFlag)
        {
            int rc = -1;
            bool aAppendFlagNow = true;
            // The first call truncates unless FILE_WRITE_APPEND_FLAG is 1. From then on, each new
            // key value resets the mode the same way, so a run that splits by time starts each key
            // file fresh unless append mode is set.
            if (START_BUFRTIME_FLAG == true)
            {
                aAppendFlagNow = false;
                if (FILE_WRITE_APPEND_FLAG == 1) aAppendFlagNow = true;
                START_BUFRTIME_FLAG = false;
            }

            try
            {
                string tBUFR_DATA_ALL_STR = clsBUFRControl.BUFRLOG_DATA.ToString();
                tBUFR_DATA_ALL_STR = tBUFR_DATA_ALL_STR.Replace(Environment.NewLine, ",");
                string[] tSections = tBUFR_DATA_ALL_STR.Split(',');
                string tHeader0 = BUFRSection0.DATA_HAISHIN + "," + BUFRSection0.DATA_HAISHIN_CODE + ","
                    + BUFRSection0.DATA_1_4 + "," + BUFRSection0.DATA_8;

                string tHeader1 = BUFRSection1.DATA_16_17 + "," + BUFRSection1.DATA_18 + "," + BUFRSection1.DATA_19 + "," + BUFRSection1.DATA_20 + "," + BUFRSection1.DATA_21 + "," + BUFRSection1.DATA_22;

                string tHeader3 = "";
                string[] tBUFRsec3Value = new string[24];
                tBUFRsec3Value[0] = BUFRSection3.DATA_8_9.Trim();
                tBUFRsec3Value[1] = BUFRSection3.DATA_10_11.Trim();
                tBUFRsec3Value[2] = BUFRSection3.DATA_12_13.Trim();
                tBUFRsec3Value[3] = BUFRSection3.DATA_14_15.Trim();
                tBUFRsec3Value[4] = BUFRSection3.DATA_16_17.Trim();
                tBUFRsec3Value[5] = BUFRSection3.DATA_18_19.Trim();
                tBUFRsec3Value[6] = BUFRSection3.DATA_20_21.Trim();
                tBUFRsec3Value[7] = BUFRSection3.DATA_22_23.Trim();
                tBUFRsec3Value[8] = BUFRSection3.DATA_24_25.Trim();
                tBUFRsec3Value[9] = BUFRSection3.DATA_26_27.Trim();
                tBUFRsec3Value[10] = BUFRSection3.DATA_28_29.Trim();
                tBUFRsec3Value[11] = BUFRSection3.DATA_30_31.Trim();
                tBUFRsec3Value[12] = BUFRSection3.DATA_32_33.Trim();
                tBUFRsec3Value[13] = BUFRSection3.DATA_34_35.Trim();
                tBUFRsec3Value[14] = BUFRSection3.DATA_36_37.Trim();
                tBUFRsec3Value[15] = BUFRSection3.DATA_38_39.Trim();
                tBUFRsec3Value[16] = BUFRSection3.DATA_40_41.Trim();
                tBUFRsec3Value[17] = BUFRSection3.DATA_42_43.Trim();
                tBUFRsec3Value[18] = BUFRSection3.DATA_44_45.Trim();
                tBUFRsec3Value[19] = BUFRSection3.DATA_46_47.Trim();
                tBUFRsec3Value[20] = BUFRSection3.DATA_48_49.Trim();
                tBUFRsec3Value[21] = BUFRSection3.DATA_50_51.Trim();
                tBUFRsec3Value[22] = BUFRSection3.DATA_52_53.Trim();
                tBUFRsec3Value[23] = BUFRSection3.DATA_54_55.Trim();
                tHeader3 = tBUFRsec3Value[0];
                for (int i = 1; i < tBUFRsec3Value.Length; i++)
                {
                    if (clsParameterCategorys.SELECT_OUT[i] == 1)
                        tHeader3 += "," + tBUFRsec3Value[i];
                }

                // Same label matching and record closing as in Write_BUFR_DataDumpA.
                string[,] tDataArry = new string[BUFRSection4.DUMP_MAXCOUNTS, 24];
                bool tSection4_start = false;
                int tSetIdx = 0;
                int tLineIdx = 0;

                foreach (string tLineStr in tSections)
                {
                    if (tLineStr.IndexOf("[ SECTION 4 ]") >= 0) tSection4_start = true;
                    if (tSection4_start == true)
                    {
                        tLineIdx = 0;
                        foreach (string tDateStr in tBUFRsec3Value)
                        {
                            if (tLineStr.IndexOf(tDateStr.Trim()) >= 0)
                            {
                                tDataArry[tSetIdx, tLineIdx] = tLineStr.Replace(tDateStr.Trim() + " :", "").Trim();
                                if (tLineIdx == tBUFRsec3Value.Length - 1) tSetIdx++;
                                break;
                            }
                            tLineIdx++;
                        }
                    }
                    if (tLineStr.IndexOf("[ SECTION 5 ]") >= 0)
                    {
                        break;
                    }
                }
                // Conversion runs before the keys are read, so a converted column 0 value is what
                // names the file.
                if (DATA_MATH_CAL_FLAG == 1)
                    Conv_MathCal_Data(tSetIdx, tBUFRsec3Value.Length, ref tDataArry);

                // The last key seen starts as "0000", the same key the default file name uses.
                string tTempBeforDataTime0 = "0000";
                string tTempBeforDataTime = "0000";

                // Key files go into a single year folder below the caller's output folder; month
                // and day are not used here.
                string tWritePath = Get_Directory_Name(aOutFile) + "\\" + gBUFR_MakeDateYYYY.Trim();
                string tKeyNo = BUFRSection0.DATA_HAISHIN.Trim();
                // File used by rows that come before any non-empty key.
                string tWritefileName = tWritePath.Trim() + "\\0000_" + tKeyNo.Trim() + ".CSV";
                StringBuilder sbResults = new StringBuilder();

                // Each record's column 0 value chooses the file it goes into.
                for (int i = 0; i < tSetIdx; i++)
                {
                    if (tDataArry[i, 0] == null) tDataArry[i, 0] = "";
                    tTempBeforDataTime0 = tDataArry[i, 0].Trim();

                    if (tTempBeforDataTime0.Trim() != "")
                    {
                        // A key that differs from the last one seen switches to the file
                        // <folder>\<YYYY>\<key>_<HAISHIN>.CSV and creates the folder if needed.
                        // With key K and HAISHIN "AB", that is <folder>\<YYYY>\K_AB.CSV.
                        if (tTempBeforDataTime.Trim() != tTempBeforDataTime0.Trim())
                        {
                            tTempBeforDataTime = tTempBeforDataTime0.Trim();
                            tWritefileName = tWritePath.Trim() + "\\" + tTempBeforDataTime.Trim() + "_" + tKeyNo.Trim() + ".CSV";
                            if (!Directory.Exists(Get_Directory_Name(tWritefileName))) Directory.CreateDirectory(Get_Directory_Name(tWritefileName));

                            // After a key switch, FILE_WRITE_APPEND_FLAG alone decides whether the
                            // new file is truncated or appended to.
                            aAppendFlagNow = false;
                            if (FILE_WRITE_APPEND_FLAG == 1) aAppendFlagNow = true;
                        }
                    }
                    else
                    {
                        // A row with an empty key stays in the current file, and the mode is set
                        // to append when that file already exists.
                        if (File.Exists(tWritefileName)) aAppendFlagNow = true;
                    }

                    // The file is opened and closed once per row, so each row is on disk before
                    // the next one is handled.
                    using (StreamWriter outfile = new StreamWriter(tWritefileName, aAppendFlagNow, Encoding.Default))
                    {
                        // Header lines go only into a write opened in truncate mode, so appended
                        // writes add no header.
                        if (aAppendFlagNow == false)
                        {
                            outfile.WriteLine(tHeader0);
                            outfile.WriteLine(tHeader1);
                            outfile.WriteLine(tHeader3);
                        }

                        // Row layout matches tHeader3: column 0, then the columns selected by
                        // SELECT_OUT, with missing values written as empty fields.
                        sbResults = new StringBuilder();
                        if (tDataArry[i, 0] == null) tDataArry[i, 0] = "";
                        sbResults.Append(tDataArry[i, 0].Trim());
                        for (int j = 1; j < tBUFRsec3Value.Length; j++)
                        {
                            if (tDataArry[i, j] == null) tDataArry[i, j] = "";
                            if (clsParameterCategorys.SELECT_OUT[j] == 1)
                                sbResults.Append("," + tDataArry[i, j].Trim());
                        }
                        outfile.WriteLine(sbResults.ToString());

                    }
                }
                rc = 0;
            }
            catch (Exception)
            {
                rc = -9000;
            }

            return rc;
        }

        /// <summary>
        /// Signature through which BUFR_DataDumpTM2Core invokes Write_BUFR_DataDumpTM2.
        /// </summary>
        private delegate int BUFR_TMTYPE2_ProcessDelegate(string aOutFile, bool aAppendFlag);
        /// <summary>
        /// Entry point for the dump that splits rows into files by the value in column 1. It stores
        /// the arguments and runs the worker through RunBUFRCore.
        /// </summary>
        public static void Core_BUFR_DataDumpTM2(string aInFile, string aOutFile, bool aAppendFlag)
        {
            Core_BUFR_DataDumpTM2_InFileCore = aInFile;
            Core_BUFR_DataDumpTM2_OutFileCore = aOutFile;
            Core__BUFR_DataDumpTM2_AppendFlagCore = aAppendFlag;

            RunBUFRCore(BUFR_DataDumpTM2Core, "Core_BUFR_DataDumpTM2");
        }
        /// <summary>
        /// Same flow and return codes as BUFR_DataDumpTM1Core, with Write_BUFR_DataDumpTM2 as the
        /// writer.
        /// </summary>
        public static int BUFR_DataDumpTM2Core()
        {
            string aInFile = Core_BUFR_DataDumpTM2_InFileCore;
            string aOutFile = Core_BUFR_DataDumpTM2_OutFileCore;
            bool aAppendFlag = Core__BUFR_DataDumpTM2_AppendFlagCore;

            try
            {
                bool iBUFR_flag = clsBUFRControl.BUFR_ReadData(aInFile);

                if (aOutFile.Trim() != "")
                {
                    BUFR_TMTYPE2_ProcessDelegate outputAction = Write_BUFR_DataDumpTM2;
                    int iWrite_flag = outputAction.Invoke(aOutFile, aAppendFlag);
                    if (iWrite_flag != 0)
                    {
                        throw new NotSupportedException("BUFR failed to find data of record");
                    }
                }
                GC.Collect();

            }
            catch (Exception)
            {
                ERROR_CODE = 9020;
                return -9999;
            }

            return 0;
        }
        /// <summary>
        /// Same as Write_BUFR_DataDumpTM1 except that the file key is taken from column 1; column 0
        /// still leads each written row.
        /// </summary>
        public static int Write_BUFR_DataDumpTM2(string aOutFile, bool aAppendFlag)
        {
            int rc = -1;
            bool aAppendFlagNow = true;
            if (START_BUFRTIME_FLAG == true)
            {
                aAppendFlagNow = false;
                if (FILE_WRITE_APPEND_FLAG == 1) aAppendFlagNow = true;
                START_BUFRTIME_FLAG = false;
            }

            try
            {
                string tBUFR_DATA_ALL_STR = clsBUFRControl.BUFRLOG_DATA.ToString();
                tBUFR_DATA_ALL_STR = tBUFR_DATA_ALL_STR.Replace(Environment.NewLine, ",");
                string[] tSections = tBUFR_DATA_ALL_STR.Split(',');
                string tHeader0 = BUFRSection0.DATA_HAISHIN + "," + BUFRSection0.DATA_HAISHIN_CODE + ","
                    + BUFRSection0.DATA_1_4 + "," + BUFRSection0.DATA_8;

                string tHeader1 = BUFRSection1.DATA_16_17 + "," + BUFRSection1.DATA_18 + "," + BUFRSection1.DATA_19 + "," + BUFRSection1.DATA_20 + "," + BUFRSection1.DATA_21 + "," + BUFRSection1.DATA_22;
                string tHeader3 = "";
                string[] tBUFRsec3Value = new string[24];
                tBUFRsec3Value[0] = BUFRSection3.DATA_8_9.Trim();
                tBUFRsec3Value[1] = BUFRSection3.DATA_10_11.Trim();
                tBUFRsec3Value[2] = BUFRSection3.DATA_12_13.Trim();
                tBUFRsec3Value[3] = BUFRSection3.DATA_14_15.Trim();
                tBUFRsec3Value[4] = BUFRSection3.DATA_16_17.Trim();
                tBUFRsec3Value[5] = BUFRSection3.DATA_18_19.Trim();
                tBUFRsec3Value[6] = BUFRSection3.DATA_20_21.Trim();
                tBUFRsec3Value[7] = BUFRSection3.DATA_22_23.Trim();
                tBUFRsec3Value[8] = BUFRSection3.DATA_24_25.Trim();
                tBUFRsec3Value[9] = BUFRSection3.DATA_26_27.Trim();
                tBUFRsec3Value[10] = BUFRSection3.DATA_28_29.Trim();
                tBUFRsec3Value[11] = BUFRSection3.DATA_30_31.Trim();
                tBUFRsec3Value[12] = BUFRSection3.DATA_32_33.Trim();
                tBUFRsec3Value[13] = BUFRSection3.DATA_34_35.Trim();
                tBUFRsec3Value[14] = BUFRSection3.DATA_36_37.Trim();
                tBUFRsec3Value[15] = BUFRSection3.DATA_38_39.Trim();
                tBUFRsec3Value[16] = BUFRSection3.DATA_40_41.Trim();
                tBUFRsec3Value[17] = BUFRSection3.DATA_42_43.Trim();
                tBUFRsec3Value[18] = BUFRSection3.DATA_44_45.Trim();
                tBUFRsec3Value[19] = BUFRSection3.DATA_46_47.Trim();
                tBUFRsec3Value[20] = BUFRSection3.DATA_48_49.Trim();
                tBUFRsec3Value[21] = BUFRSection3.DATA_50_51.Trim();
                tBUFRsec3Value[22] = BUFRSection3.DATA_52_53.Trim();
                tBUFRsec3Value[23] = BUFRSection3.DATA_54_55.Trim();
                tHeader3 = tBUFRsec3Value[0];
                for (int i = 1; i < tBUFRsec3Value.Length; i++)
                {
                    if (clsParameterCategorys.SELECT_OUT[i] == 1)
                        tHeader3 += "," + tBUFRsec3Value[i];
                }

                string[,] tDataArry = new string[BUFRSection4.DUMP_MAXCOUNTS, 24];
                bool tSection4_start = false;
                int tSetIdx = 0;
                int tLineIdx = 0;

                foreach (string tLineStr in tSections)
                {
                    if (tLineStr.IndexOf("[ SECTION 4 ]") >= 0) tSection4_start = true;
                    if (tSection4_start == true)
                    {
                        tLineIdx = 0;
                        foreach (string tDateStr in tBUFRsec3Value)
                        {
                            if (tLineStr.IndexOf(tDateStr.Trim()) >= 0)
                            {
                                tDataArry[tSetIdx, tLineIdx] = tLineStr.Replace(tDateStr.Trim() + " :", "").Trim();
                                if (tLineIdx == tBUFRsec3Value.Length - 1) tSetIdx++;
                                break;
                            }
                            tLineIdx++;
                        }
                    }
                    if (tLineStr.IndexOf("[ SECTION 5 ]") >= 0)
                    {
                        break;
                    }
                }
                if (DATA_MATH_CAL_FLAG == 1)
                    Conv_MathCal_Data(tSetIdx, tBUFRsec3Value.Length, ref tDataArry);

                string tTempBeforDataTime0 = "0000";
                string tTempBeforDataTime = "0000";

                // Files go under <output folder>\<YYYY>, in the same way as TM1.
                string tWritePath = Get_Directory_Name(aOutFile) + "\\" + gBUFR_MakeDateYYYY.Trim();
                string tKeyNo = BUFRSection0.DATA_HAISHIN.Trim();
                string tWritefileName = tWritePath.Trim() + "\\0000_" + tKeyNo.Trim() + ".CSV";
                StringBuilder sbResults = new StringBuilder();

                // Uses the same mode rules as TM1: a new key resets the mode from
                // FILE_WRITE_APPEND_FLAG, and an empty key appends to the current file when it
                // exists.
                for (int i = 0; i < tSetIdx; i++)
                {
                    // The key comes from column 1, after any conversion, so converting that column
                    // changes the file names.
                    if (tDataArry[i, 1] == null) tDataArry[i, 1] = "";
                    tTempBeforDataTime0 = tDataArry[i, 1].Trim();

                    if (tTempBeforDataTime0.Trim() != "")
                    {
                        if (tTempBeforDataTime.Trim() != tTempBeforDataTime0.Trim())
                        {
                            tTempBeforDataTime = tTempBeforDataTime0.Trim();
                            tWritefileName = tWritePath.Trim() + "\\" + tTempBeforDataTime0.Trim() + "_" + tKeyNo.Trim() + ".CSV";
                            if (!Directory.Exists(Get_Directory_Name(tWritefileName))) Directory.CreateDirectory(Get_Directory_Name(tWritefileName));

                            aAppendFlagNow = false;
                            if (FILE_WRITE_APPEND_FLAG == 1) aAppendFlagNow = true;
                        }
                    }
                    else
                    {
                        // An empty column 1 keeps the row in whichever file was chosen last.
                        if (File.Exists(tWritefileName)) aAppendFlagNow = true;
                    }

                    using (StreamWriter outfile = new StreamWriter(tWritefileName, aAppendFlagNow, Encoding.Default))
                    {
                        if (aAppendFlagNow == false)
                        {
                            outfile.WriteLine(tHeader0);
                            outfile.WriteLine(tHeader1);
                            outfile.WriteLine(tHeader3);
                        }

                        sbResults = new StringBuilder();

                        if (tDataArry[i, 0] == null) tDataArry[i, 0] = "";
                        sbResults.Append(tDataArry[i, 0].Trim());
                        for (int j = 1; j < tBUFRsec3Value.Length; j++)
                        {
                            if (tDataArry[i, j] == null) tDataArry[i, j] = "";
                            if (clsParameterCategorys.SELECT_OUT[j] == 1)
                                sbResults.Append("," + tDataArry[i, j].Trim());
                        }
                        outfile.WriteLine(sbResults.ToString());

                    }
                }

                rc = 0;
            }
            catch (Exception)
            {
                rc = -9000;
            }

            return rc;
        }

        private delegate int BUFR_TMTYPE3_ProcessDelegate(string aOutFile, bool aAppendFlag);
        /// <summary>
        /// Entry point for the dump that splits rows into files by the pair of values in columns 2
        /// and 3. It stores the arguments and runs the worker through RunBUFRCore.
        /// </summary>
        public static void Core_BUFR_DataDumpTM3(string aInFile, string aOutFile, bool aAppendFlag)
        {
            Core_BUFR_DataDumpTM3_InFileCore = aInFile;
            Core_BUFR_DataDumpTM3_OutFileCore = aOutFile;
            Core__BUFR_DataDumpTM3_AppendFlagCore = aAppendFlag;

            RunBUFRCore(BUFR_DataDumpTM3Core, "Core_BUFR_DataDumpTM3");
        }
        /// <summary>
        /// Same flow and return codes as the other workers, with Write_BUFR_DataDumpTM3 as the
        /// writer.
        /// </summary>
        public static int BUFR_DataDumpTM3Core()
        {
            string aInFile = Core_BUFR_DataDumpTM3_InFileCore;
            string aOutFile = Core_BUFR_DataDumpTM3_OutFileCore;
            bool aAppendFlag = Core__BUFR_DataDumpTM3_AppendFlagCore;
            try
            {
                bool iBUFR_flag = clsBUFRControl.BUFR_ReadData(aInFile);

                if (aOutFile.Trim() != "")
                {
                    BUFR_TMTYPE3_ProcessDelegate outputAction = Write_BUFR_DataDumpTM3;
                    int iWrite_flag = outputAction.Invoke(aOutFile, aAppendFlag);
                    if (iWrite_flag != 0)
                    {
                        throw new NotSupportedException("BUFR failed to find data of record");
                    }
                }
                GC.Collect();

            }
            catch (Exception)
            {
                ERROR_CODE = 9020;
                return -9999;
            }

            return 0;
        }
        /// <summary>
        /// Same parsing as the other writers, but rows go to files keyed by columns 2 and 3 joined
        /// with "_". This writer has no Conv_MathCal_Data step, so its values are written as parsed
        /// whatever DATA_MATH_CAL_FLAG holds.
        /// </summary>
        public static int Write_BUFR_DataDumpTM3(string aOutFile, bool aAppendFlag)
        {
            int rc = -1;
            bool aAppendFlagNow = true;
            if (START_BUFRTIME_FLAG == true)
            {
                aAppendFlagNow = false;
                if (FILE_WRITE_APPEND_FLAG == 1) aAppendFlagNow = true;
                START_BUFRTIME_FLAG = false;
            }

            try
            {
                string tBUFR_DATA_ALL_STR = clsBUFRControl.BUFRLOG_DATA.ToString();
                tBUFR_DATA_ALL_STR = tBUFR_DATA_ALL_STR.Replace(Environment.NewLine, ",");
                string[] tSections = tBUFR_DATA_ALL_STR.Split(',');
                string tHeader0 = BUFRSection0.DATA_HAISHIN + "," + BUFRSection0.DATA_HAISHIN_CODE + ","
                    + BUFRSection0.DATA_1_4 + "," + BUFRSection0.DATA_8;

                string tHeader1 = BUFRSection1.DATA_16_17 + "," + BUFRSection1.DATA_18 + "," + BUFRSection1.DATA_19 + "," + BUFRSection1.DATA_20 + "," + BUFRSection1.DATA_21 + "," + BUFRSection1.DATA_22;
                string tHeader3 = "";
                string[] tBUFRsec3Value = new string[24];
                tBUFRsec3Value[0] = BUFRSection3.DATA_8_9.Trim();
                tBUFRsec3Value[1] = BUFRSection3.DATA_10_11.Trim();
                tBUFRsec3Value[2] = BUFRSection3.DATA_12_13.Trim();
                tBUFRsec3Value[3] = BUFRSection3.DATA_14_15.Trim();
                tBUFRsec3Value[4] = BUFRSection3.DATA_16_17.Trim();
                tBUFRsec3Value[5] = BUFRSection3.DATA_18_19.Trim();
                tBUFRsec3Value[6] = BUFRSection3.DATA_20_21.Trim();
                tBUFRsec3Value[7] = BUFRSection3.DATA_22_23.Trim();
                tBUFRsec3Value[8] = BUFRSection3.DATA_24_25.Trim();
                tBUFRsec3Value[9] = BUFRSection3.DATA_26_27.Trim();
                tBUFRsec3Value[10] = BUFRSection3.DATA_28_29.Trim();
                tBUFRsec3Value[11] = BUFRSection3.DATA_30_31.Trim();
                tBUFRsec3Value[12] = BUFRSection3.DATA_32_33.Trim();
                tBUFRsec3Value[13] = BUFRSection3.DATA_34_35.Trim();
                tBUFRsec3Value[14] = BUFRSection3.DATA_36_37.Trim();
                tBUFRsec3Value[15] = BUFRSection3.DATA_38_39.Trim();
                tBUFRsec3Value[16] = BUFRSection3.DATA_40_41.Trim();
                tBUFRsec3Value[17] = BUFRSection3.DATA_42_43.Trim();
                tBUFRsec3Value[18] = BUFRSection3.DATA_44_45.Trim();
                tBUFRsec3Value[19] = BUFRSection3.DATA_46_47.Trim();
                tBUFRsec3Value[20] = BUFRSection3.DATA_48_49.Trim();
                tBUFRsec3Value[21] = BUFRSection3.DATA_50_51.Trim();
                tBUFRsec3Value[22] = BUFRSection3.DATA_52_53.Trim();
                tBUFRsec3Value[23] = BUFRSection3.DATA_54_55.Trim();
                tHeader3 = tBUFRsec3Value[0];
                for (int i = 1; i < tBUFRsec3Value.Length; i++)
                {
                    if (clsParameterCategorys.SELECT_OUT[i] == 1)
                        tHeader3 += "," + tBUFRsec3Value[i];
                }

                string[,] tDataArry = new string[BUFRSection4.DUMP_MAXCOUNTS, 24];
                bool tSection4_start = false;
                int tSetIdx = 0;
                int tLineIdx = 0;

                foreach (string tLineStr in tSections)
                {
                    if (tLineStr.IndexOf("[ SECTION 4 ]") >= 0) tSection4_start = true;
                    if (tSection4_start == true)
                    {
                        tLineIdx = 0;
                        foreach (string tDateStr in tBUFRsec3Value)
                        {
                            if (tLineStr.IndexOf(tDateStr.Trim()) >= 0)
                            {
                                tDataArry[tSetIdx, tLineIdx] = tLineStr.Replace(tDateStr.Trim() + " :", "").Trim();
                                if (tLineIdx == tBUFRsec3Value.Length - 1) tSetIdx++;
                                break;
                            }
                            tLineIdx++;
                        }
                    }
                    if (tLineStr.IndexOf("[ SECTION 5 ]") >= 0)
                    {
                        break;
                    }
                }
                // The last key seen starts as "00000_00000", matching the default file name below.
                string tTempBeforDataTime0 = "00000_00000";
                string tTempBeforDataTime = "00000_00000";

                string tWritePath = Get_Directory_Name(aOutFile) + "\\" + gBUFR_MakeDateYYYY.Trim();
                string tKeyNo = BUFRSection0.DATA_HAISHIN.Trim();
                string tWritefileName = tWritePath.Trim() + "\\00000_00000_" + tKeyNo.Trim() + ".CSV";
                StringBuilder sbResults = new StringBuilder();

                for (int i = 0; i < tSetIdx; i++)
                {
                    if (tDataArry[i, 2] == null) tDataArry[i, 2] = "";
                    if (tDataArry[i, 3] == null) tDataArry[i, 3] = "";
                    // With column 2 "12" and column 3 "34" the key is "12_34", and the file is
                    // <folder>\<YYYY>\12_34_<HAISHIN>.CSV.
                    tTempBeforDataTime0 = tDataArry[i, 2].Trim() + "_" + tDataArry[i, 3].Trim();

                    // Only when both parts are empty is the key exactly "_", which counts as no
                    // key. A key with one empty part, such as "12_", still names a file of its
                    // own.
                    if (tTempBeforDataTime0.Trim() != "_")
                    {
                        if (tTempBeforDataTime.Trim() != tTempBeforDataTime0.Trim())
                        {
                            tTempBeforDataTime = tTempBeforDataTime0.Trim();
                            tWritefileName = tWritePath.Trim() + "\\" + tTempBeforDataTime.Trim() + "_" + tKeyNo.Trim() + ".CSV";
                            if (!Directory.Exists(Get_Directory_Name(tWritefileName))) Directory.CreateDirectory(Get_Directory_Name(tWritefileName));

                            aAppendFlagNow = false;
                            if (FILE_WRITE_APPEND_FLAG == 1) aAppendFlagNow = true;
                        }
                    }
                    else
                    {
                        // With no key, the row joins the current file, appending to it when it
                        // already exists.
                        if (File.Exists(tWritefileName)) aAppendFlagNow = true;
                    }

                    // Opened once per row with the mode chosen above; header lines are written
                    // only when it truncates.
                    using (StreamWriter outfile = new StreamWriter(tWritefileName, aAppendFlagNow, Encoding.Default))
                    {
                        if (aAppendFlagNow == false)
                        {
                            outfile.WriteLine(tHeader0);
                            outfile.WriteLine(tHeader1);
                            outfile.WriteLine(tHeader3);
                        }

                        sbResults = new StringBuilder();

                        if (tDataArry[i, 0] == null) tDataArry[i, 0] = "";
                        sbResults.Append(tDataArry[i, 0].Trim());
                        for (int j = 1; j < tBUFRsec3Value.Length; j++)
                        {
                            if (tDataArry[i, j] == null) tDataArry[i, j] = "";
                            if (clsParameterCategorys.SELECT_OUT[j] == 1)
                                sbResults.Append("," + tDataArry[i, j].Trim());
                        }
                        outfile.WriteLine(sbResults.ToString());

                    }
                }

                rc = 0;
            }
            catch (Exception)
            {
                rc = -9000;
            }

            return rc;
        }

        /// <summary>
        /// Replaces selected cells of the first aiSetIdx rows with a formula result. Column 0 is
        /// never changed; any other column j is changed only when SELECT_OUT[j] is 1 and
        /// SELECT_CAL[j] holds a formula, and the result is rounded half away from zero to 5
        /// decimals.
        /// </summary>
        public static void Conv_MathCal_Data(int aiSetIdx, int ajSetIdx, ref string[,] aOutStr)
        {
            int conv_X;
            double conv_Y;

            // Any exception stops the pass without a report; cells already converted keep their
            // new values and the rest stay as parsed.
            try
            {
                conv_X = 0;
                conv_Y = 0;
                for (int i = 0; i < aiSetIdx; i++)
                {
                    for (int j = 1; j < ajSetIdx; j++)
                    {
                        // As a side effect, null cells in the scanned columns become empty
                        // strings.
                        if (aOutStr[i, j] == null) aOutStr[i, j] = "";
                        if (clsParameterCategorys.SELECT_OUT[j] == 1)
                        {
                            if (clsParameterCategorys.SELECT_CAL[j] != "")
                            {
                                // Empty cells and the two all-ones strings are left as they are.
                                if (aOutStr[i, j].Trim() != "" && aOutStr[i, j].Trim() != "1111111111111" && aOutStr[i, j].Trim() != "11111111")
                                {
                                    conv_X = 0;
                                    // The cell is read as an Int32. Text that does not parse as an
                                    // integer, such as "1.5", gives 0, and the formula then runs
                                    // with 0.
                                    Int32.TryParse(aOutStr[i, j], out conv_X);
                                    // The formula string for column j is evaluated by
                                    // clsMathCalc.evaluacion with the parsed integer as its input.
                                    conv_Y = clsMathCalc.evaluacion(clsParameterCategorys.SELECT_CAL[j], conv_X);
                                    // A formula result of 0.1234567 is stored as "0.12346";
                                    // ToString uses the current culture's decimal separator.
                                    aOutStr[i, j] = To_Half_Adjust(conv_Y, 5).ToString();
                                }

                            }

                        }

                    }
                }

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Runs a worker with both current-directory APIs pointed at the executable's folder, so
        /// relative paths used during the worker resolve there. The directory is set back
        /// afterwards. Exceptions are written to the console with the label and then swallowed, and
        /// the worker's return value is not passed on.
        /// </summary>
        public static void RunBUFRCore(Func<int> action, string label)
        {
            // Forces a full garbage collection before each run.
            System.GC.Collect();
            string CurrentDirectoryStr = System.Environment.CurrentDirectory;
            string GetCurrentDirectoryStr = System.IO.Directory.GetCurrentDirectory();
            // Environment.CurrentDirectory and Directory.SetCurrentDirectory change the same
            // process-wide setting, so everything else running in the process sees this folder
            // until it is restored.
            System.Environment.CurrentDirectory = Get_AppPath_Master();
            System.IO.Directory.SetCurrentDirectory(Get_AppPath_Master());

            try
            {
                action.Invoke();
            }
            catch (AggregateException exGS)
            {
                // Handle marks each inner exception handled by returning true, so nothing is
                // rethrown; the directory is restored once for each inner exception and again
                // below.
                exGS.Handle((Exception e) =>
                {
                    Console.WriteLine("  {0}: Failed with {1}", label, e.GetType().ToString());
                    System.Environment.CurrentDirectory = CurrentDirectoryStr;
                    System.IO.Directory.SetCurrentDirectory(GetCurrentDirectoryStr);

                    return true;
                });
            }
            catch (ParallelForExampleException exGP)
            {
                System.Console.WriteLine("  {0}: Failed with unaggregated {1}  ", label, exGP.GetType().ToString());
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("  {0}: Failed with unaggregated {1}  ", label, ex.GetType().ToString());
            }

            // Restore runs on every path that reaches here, including after a caught exception,
            // because every catch clause swallows its exception.
            System.Environment.CurrentDirectory = CurrentDirectoryStr;
            System.IO.Directory.SetCurrentDirectory(GetCurrentDirectoryStr);
        }
        /// <summary>
        /// Exception type with only a parameterless constructor; RunBUFRCore catches it ahead of
        /// the general clause and writes the same message.
        /// </summary>
        private class ParallelForExampleException : Exception
        {
            public ParallelForExampleException() { }
        }
        /// <summary>
        /// Applies fixed linear coefficients plus an offset to a latitude (ido) and longitude
        /// (keido) pair. For ido 35 and keido 135 the results are about 35.003216 and 134.997218.
        /// Returns 0 and writes both outputs; the catch sets ERROR_CODE 9320 and returns -1.
        /// </summary>
        public static int Japan_To_World(double aIdo, double aKeido, ref double aOutIdo, ref double aOutKeido)
        {
            double ido = aIdo;
            double keido = aKeido;

            try
            {
                // Both outputs depend on both inputs: each coordinate is corrected by a small
                // multiple of itself, a small multiple of the other coordinate and a constant.
                aOutIdo = ido - ido * 0.00010694999946281314 + keido * 0.000017464000848121941 + 0.0046017002314329147;
                aOutKeido = keido - aIdo * 0.000046037999709369615 - keido * 0.00008304299990413710 + 0.010040000081062317;
            }
            catch (Exception)
            {
                ERROR_CODE = 9320;
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Applies coefficients close to those of Japan_To_World with opposite signs, so it
        /// approximately undoes it. Feeding in about 35.003216 and 134.997218 gives back about 35
        /// and 135. The catch sets ERROR_CODE 9330.
        /// </summary>
        public static int World_To_Japan(double aIdo, double aKeido, ref double aOutIdo, ref double aOutKeido)
        {
            double ido = aIdo;
            double keido = aKeido;

            try
            {
                // Same form as Japan_To_World: each output mixes both inputs with fixed factors
                // and subtracts a constant.
                aOutIdo = ido + ido * 0.00010695999662857503 - keido * 0.000017467000361648388 - 0.0046020001173019409;
                aOutKeido = keido + aIdo * 0.000046047000068938360 + keido * 0.00008304900256916880 - 0.010041000321507454;
            }
            catch (Exception)
            {
                ERROR_CODE = 9330;
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Moves a file into a year, month and day subfolder under its own folder, with the parts
        /// taken from gBUFR_Date*. D:\in\a.CSV with parts Y, M and D goes to D:\in\Y\M\D\a.CSV.
        /// Returns 0 on success, -1 with ERROR_CODE 9340 if building the path fails, and -2 if the
        /// delete or move fails.
        /// </summary>
        public static int Move_File_Data(string aFileName)
        {
            string tCsvFile;
            string tFilePath = "";
            string tFileName = "";
            try
            {
                tFilePath = clsBUFRCore.Get_Directory_Name(aFileName);
                tFileName = clsBUFRCore.Get_File_Name(aFileName);

                // Creates the dated folder first, because File.Move needs its target folder to
                // exist.
                tFilePath = tFilePath.Trim() + "\\" + gBUFR_DateYYYY.Trim() + "\\" + gBUFR_DateMMMM.Trim() + "\\" + gBUFR_DateDDDD.Trim();
                if (!Directory.Exists(tFilePath))
                {
                    Directory.CreateDirectory(tFilePath);
                }
                tCsvFile = tFilePath.Trim() + "\\" + tFileName.Trim();
                // Published before the move is tried, so callers can read the target path whatever
                // the result.
                gCSV_MOVE_FILE = tCsvFile;
                tFilePath = null;
                tFileName = null;
            }
            catch (Exception)
            {
                ERROR_CODE = 9340;
                return -1;
            }

            try
            {
                // File.Move does not overwrite, so any file already at the target is deleted
                // first; that earlier file is lost even if the move then fails.
                if (File.Exists(tCsvFile))
                {
                    File.Delete(tCsvFile);
                }
                File.Move(aFileName, tCsvFile);
            }
            catch (Exception)
            {
                // A delete or move failure leaves ERROR_CODE unchanged; only the -2 return reports
                // it.
                return -2;
            }
            tCsvFile = null;

            return 0;
        }
        /// <summary>
        /// Deletes a file if it is present. A missing file also counts as success (0), and only an
        /// exception from the check or the delete gives -1.
        /// </summary>
        public static int FILE_DELETE(string aInputFile)
        {
            try
            {
                if (!System.IO.File.Exists(aInputFile))
                {
                    return 0;
                }

                System.IO.File.Delete(aInputFile);
            }
            catch (Exception)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Folder of the executing assembly's file; RunBUFRCore makes it the current directory
        /// while a dump runs.
        /// </summary>
        public static string Get_AppPath_Master()
        {
            return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }
        /// <summary>
        /// Per-user folder under the ApplicationData special folder, made of a fixed vendor folder
        /// and clsBUFRDataType.PROGRAM_NAME. It only builds the path and does not create the
        /// folder.
        /// </summary>
        public static string Get_UserPath()
        {
            string tPathFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ExampleVendor\\" + clsBUFRDataType.PROGRAM_NAME;
            return tPathFolder;
        }
        /// <summary>
        /// Replaces the extension of aPath with aName; ("a\b.txt", "csv") gives "a\b.csv".
        /// </summary>
        public static string Change_Name(string aPath, string aName)
        {
            return System.IO.Path.ChangeExtension(aPath, aName);
        }
        /// <summary>
        /// Returns the parent folder of aPath. The dump and move paths are built from this, so a
        /// bare file name with no folder gives a path rooted at "\".
        /// </summary>
        public static string Get_Directory_Name(string aPath)
        {
            return System.IO.Path.GetDirectoryName(aPath);
        }
        public static string Get_File_Name(string aPath)
        {
            return System.IO.Path.GetFileName(aPath);
        }
        public static string Get_File_Name_Without(string aPath)
        {
            return System.IO.Path.GetFileNameWithoutExtension(aPath);
        }
        public static string Get_Path_Root(string aPath)
        {
            return System.IO.Path.GetPathRoot(aPath);
        }
        /// <summary>
        /// Fills subFolders with every folder below folderName at any depth, sorted by List.Sort's
        /// default culture-aware string order, and sets aCnt to their number. Whatever the caller
        /// passed in subFolders is replaced.
        /// </summary>
        public static void GetSubfolders(string folderName, ref string[] subFolders, ref int aCnt)
        {
            // GetDirectories throws if folderName is missing or a subfolder cannot be read, and
            // this method does not catch that.
            subFolders = Directory.GetDirectories(folderName, "*", SearchOption.AllDirectories);

            List<string> SortFolder = new List<string>();
            for (int i = 0; i < subFolders.Length; i++)
            {
                SortFolder.Add(subFolders[i]);
            }
            // The folders are sorted through a List and copied back into the same array, so
            // subFolders ends up in sorted order.
            SortFolder.Sort();

            for (int i = 0; i < SortFolder.Count; i++)
            {
                subFolders[i] = SortFolder[i];
            }

            aCnt = subFolders.Length;
            SortFolder.Clear();
            SortFolder = null;
        }
        /// <summary>
        /// Adds to files the top-level files of folder that match searchPattern and whose path
        /// contains an extension chosen from the pattern. Entries already in files are kept in
        /// front, and aCnt becomes the new total. If nothing matches the pattern, files and aCnt
        /// are left as they were.
        /// </summary>
        public static void GetAllFiles(string folder, string searchPattern, ref string[] files, ref int aCnt)
        {
            // The extension to keep is picked by finding "send", "bin", "csv" or "zip" in
            // searchPattern at a position past 0; otherwise ".send" is used. For "*.csv" the pick
            // is ".CSV", and paths containing ".CSV" or ".csv" are kept.
            string tPattern = ".send";
            if (searchPattern.IndexOf("send") > 0 || searchPattern.IndexOf("SEND") > 0)
            {
                tPattern = ".send";
            }
            else if (searchPattern.IndexOf("bin") > 0 || searchPattern.IndexOf("BIN") > 0)
            {
                tPattern = ".BIN";
            }
            else if (searchPattern.IndexOf("csv") > 0 || searchPattern.IndexOf("CSV") > 0)
            {
                tPattern = ".CSV";
            }
            else if (searchPattern.IndexOf("zip") > 0 || searchPattern.IndexOf("ZIP") > 0)
            {
                tPattern = ".ZIP";
            }
            // Only the top folder is searched; GetFiles applies the wildcard pattern, and the
            // extension test below then filters the results further.
            string[] ts = Directory.GetFiles(folder, searchPattern, SearchOption.TopDirectoryOnly);
            if (ts.Length < 1)
            {
                return;
            }

            int tCheckStr = 0;
            int tCheckIdx = 0;
            int tAddCount = 0;

            // The first pass only counts the matches, so the merged array can be sized once before
            // it is filled.
            for (int k = 0; k < ts.Length; k++)
            {
                tCheckStr = 0;
                tCheckIdx = ts[k].IndexOf(tPattern);
                if (tCheckIdx > 0) tCheckStr = 1;
                tCheckIdx = ts[k].IndexOf(tPattern.ToLower());
                if (tCheckIdx > 0) tCheckStr = 1;
                if (tCheckStr == 1)
                {
                    tAddCount += 1;
                }
            }

            // Sized to aCnt plus the new matches, so aCnt must equal the number of entries already
            // in files, or the copy and the appended entries will not line up.
            String[] TempdataValue = { "" };
            Array.Resize<String>(ref TempdataValue, aCnt + tAddCount);
            try
            {
                // Copies the existing entries; a null files array makes this throw, and the empty
                // catch then skips the copy.
                for (int k = 0; k < files.Length; k++)
                {
                    TempdataValue[k] = files[k];
                }
            }
            catch (Exception)
            {
            }
            // New matches are appended after the existing entries; with 2 existing and 3 matches,
            // they go to indexes 2 to 4 and aCnt becomes 5.
            int TempValue_Idx = aCnt;

            for (int k = 0; k < ts.Length; k++)
            {
                tCheckStr = 0;
                tCheckIdx = ts[k].IndexOf(tPattern);
                if (tCheckIdx > 0) tCheckStr = 1;
                tCheckIdx = ts[k].IndexOf(tPattern.ToLower());
                if (tCheckIdx > 0) tCheckStr = 1;
                if (tCheckStr == 1)
                {
                    TempdataValue[TempValue_Idx] = ts[k].Trim();
                    TempValue_Idx++;
                }
            }
            // files is resized and refilled from the merged array, so the caller's reference ends
            // up holding the combined list.
            Array.Resize<String>(ref files, TempdataValue.Length);
            for (int k = 0; k < TempdataValue.Length; k++)
            {
                files[k] = TempdataValue[k];
            }
            aCnt = files.Length;
        }
        /// <summary>
        /// Rounds to iDigits decimals with halves going away from zero: 1.25 with one digit gives
        /// 12.5 + 0.5 = 13, so 1.3, and -1.25 gives -12.5 - 0.5 = -13, so -1.3. NaN gives 0.
        /// </summary>
        public static double To_Half_Adjust(double dValue, int iDigits)
        {
            if (Double.IsNaN(dValue))
                return 0;

            double scale = Math.Pow(10, iDigits);
            // Positive values use Floor after adding 0.5 and the others use Ceiling after
            // subtracting 0.5, which keeps the rounding symmetric around zero.
            return dValue > 0 ? Math.Floor((dValue * scale) + 0.5) / scale : Math.Ceiling((dValue * scale) - 0.5) / scale;
        }
        /// <summary>
        /// Same rounding as To_Half_Adjust, returned as text with exactly iDigits decimals; 1.25
        /// with one digit gives "1.3". NaN gives an empty string.
        /// </summary>
        public static string To_Half_AdjustStr(double dValue, int iDigits)
        {
            if (Double.IsNaN(dValue))
                return "";

            double scale = Math.Pow(10, iDigits);
            // The "F" format pads with trailing zeros, so 2 with two digits gives "2.00", and it
            // uses the current culture's decimal separator.
            return (dValue > 0 ? Math.Floor((dValue * scale) + 0.5) / scale : Math.Ceiling((dValue * scale) - 0.5) / scale).ToString("F" + iDigits.ToString().Trim());
        }
    }

}
