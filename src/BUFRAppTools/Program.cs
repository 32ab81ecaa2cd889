/*
 * Converts every BUFR file found in an input folder to CSV, after one dialog where the user picks
 * the items to write. The arguments set clsCommon fields. The first file found is decoded to learn
 * its items, and their names and formulas are then loaded for the dialog. Only when the dialog
 * ends through Go are the formula and append flags handed to clsBUFRCore, and each file is passed
 * to the converter for the chosen output type, with one OK or NG line per file. The exit code is 1
 * when no file is found or the first file fails to decode, and 0 otherwise.
 */
using System;
using System.IO;
using System.Windows.Forms;

using BUFRTools;

namespace BUFRAppTools
{
    /// <summary>
    /// Start of the program. The arguments, each optional, are the input folder, the output
    /// folder, the output type 0 to 3, the formula flag 0/1 and the append flag 0/1; a missing one
    /// keeps the default of its clsCommon field.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms needs the single-threaded apartment for the dialog that Application.Run
        /// shows below.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // ウィンドプロファイラ
            clsBUFRDataType.Select_Application_Type(1);

            // The converters run with the working directory set to the program's folder, so the
            // folders given are made absolute first.
            if (args.Length > 0) clsCommon.DEF_INPUT_DIR = Path.GetFullPath(args[0]);
            if (args.Length > 1) clsCommon.DEF_OUTPUT_DIR = Path.GetFullPath(args[1]);
            // int.Parse throws on an argument that is not a whole number, so a bad type or flag
            // ends the program before any file is read.
            if (args.Length > 2) clsCommon.gCSV_FileType = int.Parse(args[2]);
            if (args.Length > 3) clsCommon.gDATA_MATH_CAL_FLAG = int.Parse(args[3]);
            if (args.Length > 4) clsCommon.gVIEW_AppendData = int.Parse(args[4]);

            //	入力ファイルの一覧
            string[] files = new string[0];
            int fileCount = 0;
            if (Directory.Exists(clsCommon.DEF_INPUT_DIR))
            {
                // Files of every extension in DEF_FILE_TYPE are appended to the same list, each
                // found through a lower-case pattern. A missing input folder leaves the count at
                // 0.
                foreach (string fileType in clsBUFRDataType.DEF_FILE_TYPE)
                {
                    clsCommon.GetAllFiles(clsCommon.DEF_INPUT_DIR, "*." + fileType.ToLower(), ref files, ref fileCount);
                }
            }
            if (fileCount < 1)
            {
                Console.WriteLine("No BUFR file in {0}", clsCommon.DEF_INPUT_DIR);
                return 1;
            }

            //	最初のファイルから変換項目を読み込む
            try
            {
                // Only the first file is decoded here; the section 3 items it yields are what the
                // dialog offers, and the choices made there are used for every file.
                clsBUFRControl.BUFR_ReadData(files[0]);
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} : {1}", clsCommon.Get_File_Name(files[0]), ex.Message);
                return 1;
            }
            // Both calls rely on the decode above, which sets the data type number and the item
            // count.
            clsParameterCategorys.GET_Category_Name(clsBUFRDataType.BUFR_DATATYPE_NUMBER);
            clsParameterCategorys.READ_MathFormula_Data(BUFRSection3.CategorysCounts);

            // Run blocks until the dialog closes; gOk_CancelFlag then tells whether it was closed
            // through Go.
            Application.Run(new frm006_SelectOut());
            if (!clsCommon.gOk_CancelFlag)
            {
                Console.WriteLine("Cancelled.");
                return 0;
            }

            clsBUFRCore.DATA_MATH_CAL_FLAG = clsCommon.gDATA_MATH_CAL_FLAG;
            clsBUFRCore.FILE_WRITE_APPEND_FLAG = clsCommon.gVIEW_AppendData;

            // The converters take only the folder of this path.
            string outFile = clsCommon.DEF_OUTPUT_DIR + "\\" + clsBUFRCore.gBUFR_JAPAN_FILE_DATETIME_STR;
            foreach (string file in files)
            {
                string fileName = clsCommon.Get_File_Name(file);
                //	お試し版は1月1日のデータのみ変換する
                if (clsCommon.gVersion_Demo)
                {
                    try
                    {
                        if (!clsBUFRControl.BUFR_DEMO_CHECK(file))
                        {
                            Console.WriteLine("{0} : skipped, the trial version converts only data of 1 January", fileName);
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("{0} : {1}", fileName, ex.Message);
                        continue;
                    }
                }

                // Reset before each file, so an error code left by an earlier file cannot mark
                // this one NG.
                clsBUFRCore.ERROR_CODE = 0;
                // Types 1 to 3 each choose their own converter; 0 and any other number fall to the
                // A converter.
                switch (clsCommon.gCSV_FileType)
                {
                    case 1:
                        clsBUFRCore.Core_BUFR_DataDumpTM1(file, outFile, false);
                        break;
                    case 2:
                        clsBUFRCore.Core_BUFR_DataDumpTM2(file, outFile, false);
                        break;
                    case 3:
                        clsBUFRCore.Core_BUFR_DataDumpTM3(file, outFile, false);
                        break;
                    default:
                        clsBUFRCore.Core_BUFR_DataDumpA(file, outFile, false);
                        break;
                }
                // A failed file is only reported: the loop goes on, and the exit code stays 0.
                if (clsBUFRCore.ERROR_CODE == 0)
                    Console.WriteLine("{0} : OK", fileName);
                else
                    Console.WriteLine("{0} : NG {1}", fileName, clsBUFRCore.ERROR_CODE);
            }
            return 0;
        }
    }
}
