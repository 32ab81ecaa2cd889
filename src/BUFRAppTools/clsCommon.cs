/*
 * Holds process-wide settings and flags as public static fields, plus stateless helpers for paths,
 * processes, folder and file listing, file deletion, date checks and rounding half away from zero.
 * The first use of any member runs the static initializers. Because DEF_FILE_INI_FILE calls
 * Get_AppPath, that first use also creates the per-user application-data folder. The listing
 * helpers return results through ref parameters and call Application.DoEvents inside their loops,
 * so a Windows Forms UI keeps handling messages during long scans. The process-kill helpers and
 * Delete_FileAll report errors as -1 or false, while the other helpers let exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Management;
using System.Windows.Forms;
using System.Security.Cryptography;

using BUFRTools;

namespace BUFRAppTools
{
    public class clsCommon
    {
        public static bool DEF_DEMO_DEMO_FLAG = true;
        public static bool gCPU_LICENSE_FLAG = true;
        public static bool gVersion_Demo = true;
        public static string gProtect_Flag = "NG";
        public static string gDemo_LastDate = "2017/09/03";

        /// <summary>
        /// Built from the trimmed program name with "@.ini" appended, so a program name of "ABC "
        /// gives "ABC@.ini".
        /// </summary>
        public static string DEF_CMD_INI_NAME = clsBUFRDataType.PROGRAM_NAME.Trim() + "@.ini"; 
        /// <summary>
        /// Holds a folder path, not a file: the per-user folder from Get_AppPath, which is created
        /// while the class initializes.
        /// </summary>
        public static string DEF_FILE_INI_FILE = Get_AppPath();
        public static string DEF_INPUT_DIR = "C:\\BUFR.bin";
        public static string DEF_OUTPUT_DIR = "C:\\BUFR_CSV";

        public static bool gOk_CancelFlag = false;
        public static string gNow_CSV_File = "";

        public static DateTime gDATA_DateSt;
        public static DateTime gDATA_DateEd;

        public static string glblIdoStStr = "";
        public static string glblIdoEdStr = "";
        public static string glblKeidoStStr = "";
        public static string glblKeidoEdStr = "";

        public static bool gEXEC_Stop_Flag = false;

        public static int gCSV_FileType = 0;

        public static int gVIEW_AppendData = 0;
        public static string gVIEW_DateTimeSt = "";
        public static string gVIEW_DateTimeEd = "";
        public static string gVIEW_SET_DateTime = "";

        public static double gVIEW_BoxSize = 0;

        public static int gDATA_MATH_CAL_FLAG = 0;
 
 
        #region Get_AppPath basic resig data

        /// <summary>
        /// Builds the per-user folder from the ApplicationData special folder, a fixed subfolder
        /// and the program name. It creates the folder, along with any missing parents, before
        /// returning, so callers can write into it at once.
        /// </summary>
        public static string Get_AppPath()
            {

                string pgmName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                                + (@"\" + "MISSION\\") + clsBUFRDataType.PROGRAM_NAME;

            if (!System.IO.Directory.Exists(pgmName)) System.IO.Directory.CreateDirectory(pgmName);

            return pgmName;
        }

        public static string Get_AppPath_Master()
        {
            // Returns the folder holding the running assembly, as opposed to the per-user folder
            // from Get_AppPath.
            return (System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
        }

        #endregion

        #region common dir data methods

        public static string Change_Name(string aPath, string aName)
        {
            // Replaces the extension, not the file name: ("D:\\a\\b.bin", "csv") gives
            // "D:\\a\\b.csv", and a null aName removes the extension.
            return System.IO.Path.ChangeExtension(aPath, aName);
        }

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
        #endregion


        #region pathstring simple method

        public static string Get_Path_Root(string aPath)
        {
            // For "C:\\data\\x.bin" this returns "C:\\".
            return System.IO.Path.GetPathRoot(aPath);
        }
        #endregion

        #region kill process methods

        /// <summary>
        /// Kills every process whose name matches aProcName, ignoring case and surrounding spaces;
        /// ProcessName has no ".exe" suffix, so pass "notepad". Returns 0 when every match was
        /// killed or nothing matched. Returns -1 when enumeration throws, or as soon as one kill
        /// fails, in which case later matches are left running.
        /// </summary>
        public static int Kill_ProcessName(string aProcName)
        {
            try
            {
                Process[] procs = Process.GetProcesses();

                foreach (Process proc in procs)
                {
                    if (proc.ProcessName.ToLower().Trim() == aProcName.ToLower().Trim())
                    {
                        int rtn = KillProcess(proc.Id);
                        if (rtn < 0) return -1;
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }
            return 0;

        }

        /// <summary>
        /// Uses the same name match as Kill_ProcessName but kills only the process whose Id is also
        /// aId; when nothing matches it returns 0.
        /// </summary>
        public static int Kill_ProcessName_Id(string aProcName, int aId)
        {
            try
            {
                Process[] procs = Process.GetProcesses();

                foreach (Process proc in procs)
                {
                    if (proc.ProcessName.ToLower().Trim() == aProcName.ToLower().Trim())
                    {
                        if (proc.Id == aId)
                        {
                            int rtn = KillProcess(proc.Id);
                            if (rtn < 0) return -1;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }
            return 0;

        }

        /// <summary>
        /// Returns -1 when the Id no longer exists, because GetProcessById throws, or when Kill
        /// fails, for example on access denied. A return of 0 means Kill was requested; the process
        /// may still be exiting.
        /// </summary>
        public static int KillProcess(int aProcId)
        {
            try
            {
                Process targetProcess = Process.GetProcessById(aProcId);
                targetProcess.Kill();
            }
            catch (Exception)
            {
                return -1;
            }
            return 0;
        }

        #endregion



        #region file get methods

        // Sub Folder Information
        public static void GetSubfolders(string folderName, ref string[] subFolders ,ref int aCnt)
        {
            // Lists every folder below folderName recursively; an unreadable subfolder makes this
            // call throw, so nothing is returned.
            subFolders = Directory.GetDirectories(folderName, "*", SearchOption.AllDirectories);
            List<string> aPath = new List<string>();

            for (int i = 0; i < subFolders.Length; i++)
            {
                aPath.Add(subFolders[i]);
                Application.DoEvents();
            }

            // Sorts with the default string comparer and copies the result back over the same
            // array, so subFolders ends up in sorted order and aCnt equals its length.
            aPath.Sort();

            for (int i = 0; i < aPath.Count; i++)
            {
                subFolders[i] = aPath[i];
                Application.DoEvents();
            }

            aCnt = subFolders.Length;

            aPath.Clear();
            aPath = null;
        }


        public static void GetAllFiles(string folder, string searchPattern , ref string[] files, ref int aCnt)
        {
            // The extension to keep is chosen from searchPattern: "*.bin" has "bin" at index 2,
            // giving ".BIN"; "*.send" gives ".SEND"; "*.zip" gives ".ZIP"; anything else falls
            // back to ".BIN". A match at index 0 fails the > 0 test.
            string tLocation = ".BIN";
            if (searchPattern.IndexOf("bin") > 0 || searchPattern.IndexOf("BIN") > 0) tLocation = ".BIN";
            else if (searchPattern.IndexOf("send") > 0 || searchPattern.IndexOf("SEND") > 0) tLocation = ".SEND";
            else if (searchPattern.IndexOf("zip") > 0 || searchPattern.IndexOf("ZIP") > 0) tLocation = ".ZIP";

            string[] temp = Directory.GetFiles(folder, searchPattern, SearchOption.TopDirectoryOnly);

            // With no candidates, files and aCnt are left unchanged.
            if (temp.Length < 1) return;


            int FileCount = 0;
            int i_Pos = 0;
            int rtn_Count = 0;

            // The first pass only counts paths that contain the extension in all upper case or all
            // lower case after the first character, so a path such as "x.Bin" is not counted.
            for (int j = 0; j < temp.Length; j++)
            {
                FileCount = 0;
                i_Pos = temp[j].IndexOf(tLocation);
                if (i_Pos > 0) FileCount = 1;

                i_Pos = temp[j].IndexOf(tLocation.ToLower());
                if (i_Pos > 0) FileCount = 1;

                if (FileCount == 1)
                {
                    rtn_Count++;
                }

                Application.DoEvents();
            }

            string[] list_From = new string[1];
            // The merged array holds the aCnt existing entries plus the new matches; for example,
            // aCnt 3 and 2 matches gives 5 slots.
            Array.Resize(ref list_From, aCnt + rtn_Count);

            try
            {
                // Copies the incoming files into the front of the merged array. If files is null,
                // or longer than the merged array, the exception is swallowed and the copy stays
                // partial.
                for (int i1 = 0; i1 < files.Length; i1++)
                {
                    list_From[i1] = files[i1];
                    Application.DoEvents();
                }
            }
            catch (Exception)
            {
            }


            // The second pass applies the same test and appends each match after the existing
            // entries, advancing aCnt, so both passes must stay identical for the slots to line
            // up.
            for (int j = 0; j < temp.Length; j++)
            {
                FileCount = 0;
                i_Pos = temp[j].IndexOf(tLocation);
                if (i_Pos > 0) FileCount = 1;

                i_Pos = temp[j].IndexOf(tLocation.ToLower());
                if (i_Pos > 0) FileCount = 1;

                if (FileCount == 1)
                {
                    list_From[aCnt] = temp[j].Trim();

                    aCnt = aCnt + 1;
                }

                Application.DoEvents();

            }


            // Overwrites files with the merged list and sets aCnt to its full length, so repeated
            // calls accumulate results from several folders.
            Array.Resize(ref files, list_From.Length);

            for (int i1 = 0; i1 < list_From.Length; i1++)
            {
                files[i1] = list_From[i1];
                Application.DoEvents();
            }

            aCnt = files.Length;

        }


        #endregion

        #region file delete methods

        public static void Delete_File(string stFilePath)
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(stFilePath);
            if (fi.Exists)
            {
                // Clears the read-only attribute first because FileInfo.Delete throws for
                // read-only files; setting Normal also drops every other attribute.
                if ((fi.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                {
                    // 読み取り属性を解除する
                    fi.Attributes = System.IO.FileAttributes.Normal;
                }
                fi.Delete();
            }
        }

        #endregion


        #region Date Check methods

        /// <summary>
        /// Checks that the year is 1..9999 and the month 1..12 before calling DaysInMonth, which
        /// throws outside those ranges. The day must then lie within that month, so February 29
        /// fails in a non-leap year and passes in a leap year.
        /// </summary>
        public static bool IsDate(int iYear, int iMonth, int iDay)
        {
            int lDay;

            if (DateTime.MinValue.Year > iYear || iYear > DateTime.MaxValue.Year) return false;

            if (DateTime.MinValue.Month > iMonth || iMonth > DateTime.MaxValue.Month) return false;

            lDay = System.DateTime.DaysInMonth(iYear, iMonth);

            if ((DateTime.MinValue.Day > iDay) || (iDay > lDay)) return false;

            return true;
        }

        #endregion


        #region File Delete
        /// <summary>
        /// Deletes the files directly in aFilePath that match the aFileType pattern, such as
        /// "*.csv", without touching subfolders. Any failure, including File.Delete throwing on a
        /// read-only file, returns false, and files deleted before the failure stay deleted.
        /// </summary>
        public static bool Delete_FileAll(string aFilePath, string aFileType)
        {
            try
            {
                // Delete All Files 
                string[] files = Directory.GetFiles(aFilePath.Trim(), aFileType.Trim());
                foreach (String file in files)
                {
                    // delete file
                    File.Delete(file);
                    Application.DoEvents();
                }

                
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region obserb data 値調整 
        // 値を指定桁数に丸める
        public static double To_Half_Adjust(double dValue, int iDigits)
        {
            // NaN yields 0 instead of propagating.
            if( double.IsNaN(dValue) ) return 0;
            double fac = Math.Pow(10, iDigits);
            // Rounds half away from zero: 1.25 to one digit is Floor(12.5 + 0.5) / 10 = 1.3, and
            // -1.25 is Ceiling(-12.5 - 0.5) / 10 = -1.3.
            double rtAdjust = dValue > 0 ? Math.Floor(dValue * fac + 0.5) / fac : Math.Ceiling(dValue * fac - 0.5) / fac;
            return ( rtAdjust ) ; 
        }

        // 値を指定桁数に丸める
        public static string To_Half_AdjustStr(double dValue, int iDigits)
        {
            // NaN gives an empty string, unlike the 0 returned by To_Half_Adjust.
            if( double.IsNaN(dValue) ) return "";
                double fac = Math.Pow(10, iDigits);
                double rtAdjust = dValue > 0 ? Math.Floor(dValue * fac + 0.5) / fac : Math.Ceiling(dValue * fac - 0.5) / fac;
                // The "F" format pads to iDigits decimals, so 1.2 with two digits prints "1.20".
                return ( rtAdjust ).ToString("F" + iDigits.ToString().Trim() ) ; 
        }
        #endregion

 
    }
}
