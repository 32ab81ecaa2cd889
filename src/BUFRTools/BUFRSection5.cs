/*
 * Finds the end marker of a BUFR message by reading a stream one byte at a time until four
 * consecutive bytes of value 55, the ASCII character '7', appear. It logs the outcome to
 * clsBUFRControl.BUFRLOG_DATA. Read_Section5 picks the reading routine from
 * clsBUFRDataType.SECTION5_CASE, and on success the stream is left just after the marker.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;


namespace BUFRTools
{
    /// <summary>
    /// A class to hold the data for the BUFR section 5
    /// </summary>
    [ComVisible(false)]  
    public class BUFRSection5
    {
        public static int DATA_1_4;

        // Message: section 5.1 value or expected: 7777.

        public static int DEF_SESSION = 8;

        /// <summary>
        /// Counts the bytes read by Read_Section5_A and is only ever incremented, so it keeps
        /// growing across calls and files.
        /// </summary>
        static int length = 0;
        public static int ERROR_CODE = 0;

        public static bool Read_Section5(FileStream raf)
        {
            bool aRtn = false;

            // Only case "A" is handled; any other value is logged and returns false without
            // reading the stream.
            switch (clsBUFRDataType.SECTION5_CASE)
            {
                case "A":
                    aRtn = Read_Section5_A(raf);
                    break;

                default:
                    clsBUFRControl.BUFRLOG_DATA.Append("[ SECTION 5 ] CASE ERROR :" + clsBUFRDataType.SECTION5_CASE);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    break;
            }

            return aRtn;
        }

        /// <summary>
        /// Reads up to the end marker 7777 of the record
        /// </summary>
        /// <param name="raf"></param>
        public static bool Read_Section5_A(FileStream raf)
        {
            bool lResult = false;

            clsBUFRControl.BUFRLOG_DATA.Append("[ SECTION 5 ]");
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);

            int sevenCount = 0;
            while (raf.Position < raf.Length)
            {
                int thisByte = raf.ReadByte();
                length++;



                // Any byte other than 55 resets the run, so "77x7777" succeeds only at its last
                // byte. If the stream ends first, false is returned with the position at the end.
                if (thisByte == 55)
                    sevenCount++;
                else
                {
                    {
                        sevenCount = 0;
                    }
                }

                if (sevenCount == 4)
                {
                    DATA_1_4 = 7777;

                    clsBUFRControl.BUFRLOG_DATA.AppendFormat("   1 --   4: {0}", DATA_1_4);

                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);

                    lResult = true;


                    break;

                }
            }

            return lResult;
        }
        
    }


}
