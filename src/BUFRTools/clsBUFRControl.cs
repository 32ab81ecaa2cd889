/*
 * Drives the reading of one BUFR file through a single static FileStream, raf, and a shared log
 * builder, BUFRLOG_DATA, that the section readers also write to. BUFR_Initialize opens the file
 * and selects the data type. The read methods then search for the 7777 marker, read the sections
 * in order from the same stream and close it. They report whether the base time stored in
 * BUFRSection1 formats as "01/01". Any section failure closes the file and throws
 * ApplicationException, so the bool results are not success flags.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Reflection;


using BUFRAppTools;

namespace BUFRTools
{
    public class clsBUFRControl
    {
        /// <summary>
        /// Shared open stream, one file at a time: opened by BUFR_Initialize, closed by
        /// BUFR_CloseFile, and passed as the same object to every section reader.
        /// </summary>
        public static FileStream raf = null;
        public static System.Text.StringBuilder BUFRLOG_DATA = null;
        public static bool BUFRLOG_FLAG = false;
        public static bool BUFRCATEGORY_TABLE_FLAG = true;
        public static int  SECTION4_COUNTS = 0;

        #region BUFR data read 
        /// <summary>
        /// Resets the log and the section 4 counter for a new file, opens it read-only (throwing if
        /// it is missing) and returns the data-type selection result. The stream stays open even
        /// when that result is false, so callers close it.
        /// </summary>
        public static bool BUFR_Initialize(string aFilename)
        {
            bool tRtn = false;

            clsBUFRCore.gBUFR_MASTER_FILE_STR = aFilename;

            BUFRLOG_DATA = null;
            BUFRLOG_DATA = new System.Text.StringBuilder();

            SECTION4_COUNTS = 0;


            raf = new System.IO.FileStream(aFilename, FileMode.Open , FileAccess.Read);

            tRtn = clsBUFRDataType.Select_BUFR_DataType(aFilename);

            return tRtn;
        }


        /// <summary>
        /// Closing does not clear raf, so the field still refers to the closed stream until the
        /// next BUFR_Initialize.
        /// </summary>
        public static void BUFR_CloseFile()
        {
            raf.Close();
            raf.Dispose();
        }


        public static bool BUFR_DEMO_CHECK(string aFilename)
        {
            bool tRtn = false;

            // BUFR_Initialize replaces the log again, so it starts empty for this file.
            BUFRLOG_DATA = new System.Text.StringBuilder();

            tRtn = BUFR_Initialize(aFilename);



            if (clsBUFRDataType.BUFR_DATATYPE_ERROR < 0)
            {

            }

            if (!tRtn)
            {
                BUFR_CloseFile();

                throw new ApplicationException("BUFR data type to find end of types");
            }

            if (raf == null)
            {
                throw new ApplicationException("BUFR called without file");
            }

            //---------------------------------------------------------------------------------------
            // read section 5


            bool lResults;

            // If the position after initialization is past byte 4, it is moved back four bytes and
            // the 7777 marker is searched forward from there; a position of 4 or less skips the
            // search.
            if (raf.Position > 4)
            {
                raf.Seek(raf.Position - 4, SeekOrigin.Begin);

                lResults = BUFRSection5.Read_Section5(raf);
                if (lResults == false)
                {
                    BUFR_CloseFile();

                    throw new ApplicationException("BUFR failed to find end of record");
                }
            }



            ////---------------------------------------------------------------------------------------
            // read section 0


            bool lContinue = true; ;

            // lContinue is never cleared, so the loop body runs at most once and break ends it.
            // When the stream is already at its end, the sections are skipped and the date test
            // reads whatever BUFRSection1.DATA_BASE_TIME already holds.
            while (raf.Position < raf.Length)
            {

                if (lContinue == true)
                {

                    tRtn = BUFRSection0.Read_Section0(raf);
                    if (!tRtn)
                    {
                        BUFR_CloseFile();

                        throw new ApplicationException("BUFR failed to find section 0 of record. error code : " + BUFRSection0.ERROR_CODE.ToString());
                    }

                    tRtn = BUFRSection1.Read_Section1(raf);
                    if (!tRtn)
                    {
                        BUFR_CloseFile();

                        throw new ApplicationException("BUFR failed to find section 1 of record. error code : " + BUFRSection1.ERROR_CODE.ToString());
                    }

                    break;
                }
                
            }


            // Closes the file before the date test so it is released on the normal path as well as
            // on the throwing ones.
            BUFR_CloseFile();

            tRtn = false;
           
            // Only month and day are formatted, so any year passes when they read "01/01".
            string yyMMdd = String.Format("{0:MM/dd}", BUFRSection1.DATA_BASE_TIME);

            if (yyMMdd.Trim() == "01/01")  tRtn = true;


            return tRtn;

        }


        public static bool CSV_DEMO_CHECK(string aFilename)
        {
            bool tRtn = false;


            string tStr;


            string[] Rtnis = null;

            string yyMMdd = "08/29";

            try
            {
                // Reads only the first line using code page 932 and parses its first
                // comma-separated field as a date. A missing file, an empty file (ReadLine returns
                // null) or an unparseable field ends in the catch and returns false.
                using (System.IO.StreamReader file = new System.IO.StreamReader(aFilename, System.Text.Encoding.GetEncoding(932)))
                {
                    tStr = file.ReadLine();  /////////////////////////////////////////// first Line 

                    Rtnis = tStr.Split(',');

                    yyMMdd = String.Format("{0:MM/dd}", System.DateTime.Parse(Rtnis[0].Trim())).Trim();
                }
            }
            catch (Exception ex)
            {
                string unx = ex.Message;
                return tRtn;
            }
            tStr = null;


            Rtnis = null;


            tRtn = false;

            // A first field dated January 1 of any year gives "01/01" and therefore true.
            if (yyMMdd.Trim() == "01/01") tRtn = true;

            return tRtn;
        }

        /// <summary>
        /// Full read of one message: the same setup and marker search as BUFR_DEMO_CHECK, followed
        /// by sections 0 through 5 in order.
        /// </summary>
        public static bool BUFR_ReadData(string aFilename)
        {
            bool tRtn = false;

            BUFRLOG_DATA = new System.Text.StringBuilder();

            tRtn = BUFR_Initialize(aFilename);



            if (clsBUFRDataType.BUFR_DATATYPE_ERROR < 0)
            {
            }

            if (!tRtn)
            {
                BUFR_CloseFile();

                throw new ApplicationException("BUFR data type to find end of types");
            }

            if (raf == null)
            {
                throw new ApplicationException("BUFR called without file");
            }

            //---------------------------------------------------------------------------------------
            // read section 5


            bool lResults;

            if (raf.Position > 4)
            {
                raf.Seek(raf.Position - 4, SeekOrigin.Begin);

                lResults = BUFRSection5.Read_Section5(raf);
                if (lResults == false)
                {
                    BUFR_CloseFile();

                    throw new ApplicationException("BUFR failed to find end of record");
                }
            }



            ////---------------------------------------------------------------------------------------
            // read section 0


            bool lContinue =true; ;

            while (raf.Position < raf.Length)
            {

                if (lContinue == true)
                {

                    tRtn = BUFRSection0.Read_Section0(raf);
                    if (!tRtn)
                    {
                        BUFR_CloseFile();

                        throw new ApplicationException("BUFR failed to find section 0 of record. error code : " + BUFRSection0.ERROR_CODE.ToString());
                    }

                    tRtn = BUFRSection1.Read_Section1(raf);
                    if (!tRtn)
                    {
                        BUFR_CloseFile();

                        throw new ApplicationException("BUFR failed to find section 1 of record. error code : " + BUFRSection1.ERROR_CODE.ToString());
                    }

                    // No seek occurs between the section reads, so each one starts at the stream
                    // position left by the previous one, and their order cannot change.
                    tRtn = BUFRSection2.Read_Section2(raf);
                    if (!tRtn)
                    {
                        BUFR_CloseFile();

                        throw new ApplicationException("BUFR failed to find section 2 of record. error code : " + BUFRSection2.ERROR_CODE.ToString());
                    }

                    tRtn = BUFRSection3.Read_Section3(raf);
                    if (!tRtn)
                    {
                        BUFR_CloseFile();

                        throw new ApplicationException("BUFR failed to find section 3 of record. error code : " + BUFRSection3.ERROR_CODE.ToString());
                    }

                    tRtn = BUFRSection4.Read_Section4(raf);
                    if (!tRtn)
                    {
                        BUFR_CloseFile();

                        throw new ApplicationException("BUFR failed to find section 4 of record. error code : " + BUFRSection4.ERROR_CODE.ToString());
                    }

                    // Section 5 is read again here, scanning forward from the end of section 4 for
                    // the 7777 marker.
                    tRtn = BUFRSection5.Read_Section5(raf);
                    if (!tRtn)
                    {
                        BUFR_CloseFile();

                        throw new ApplicationException("BUFR failed to find section 5 of record. error code : " + BUFRSection5.ERROR_CODE.ToString());
                    }

                    break;
                }
                
            }


            BUFR_CloseFile();

            tRtn = false;
            string yyMMdd = String.Format("{0:MM/dd}", BUFRSection1.DATA_BASE_TIME);

            // The result is the "01/01" date test, not read success; failures surface only as
            // exceptions.
            if (yyMMdd.Trim() == "01/01") tRtn = true;

            
            return tRtn;

        }
        #endregion


        #region common data change ( target comp clsCommon.cs )

        // 値を指定桁数に丸める
        public static double To_Half_Adjust(double dValue, int iDigits)
        {
            // Same half-away-from-zero rounding as clsCommon.To_Half_Adjust: 2.5 to zero digits
            // gives 3, -2.5 gives -3, and NaN gives 0.
            if (double.IsNaN(dValue)) return 0;
            double fac = Math.Pow(10, iDigits);
            double rtAdjust = dValue > 0 ? Math.Floor(dValue * fac + 0.5) / fac : Math.Ceiling(dValue * fac - 0.5) / fac;
            return (rtAdjust);
        }

        private static string Get_AppPath_Master()
        {
            // Returns the folder of the running assembly, the same value as
            // clsCommon.Get_AppPath_Master.
            return (System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
        }


        private static string Get_Directory_Name(string aPath)
        {
            return System.IO.Path.GetDirectoryName(aPath);
        }

        #endregion

 
    }
}
