using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BUFRTools
{
    /// <summary>
    /// Reads the optional section 2. Its layout (TYPE_BYTES01[2]) is empty, so its content is
    /// skipped.
    /// </summary>
    [ComVisible(false)]
    public class BUFRSection2
    {
        public static int DEF_SESSION = 2;
        public static int ERROR_CODE = 0;

        /// <summary>
        /// Only case "A" is handled. Any other value is logged and returns false without reading
        /// the stream.
        /// </summary>
        public static bool Read_Section2(FileStream raf)
        {
            bool Check = false;
            switch (clsBUFRDataType.SECTION2_CASE)
            {
                case "A":
                    Check = Read_Section2_A(raf);
                    break;
                default:
                    clsBUFRControl.BUFRLOG_DATA.Append("[ SECTION 2 ] CASE ERROR :" + clsBUFRDataType.SECTION2_CASE);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    break;
            }

            return Check;
        }

        /// <summary>
        /// Section 2 follows only when octet 10 of section 1 has its top bit (0x80) set; then its
        /// 3-byte length is read and the rest of it skipped.
        /// </summary>
        public static bool Read_Section2_A(FileStream raf)
        {
            clsBUFRControl.BUFRLOG_DATA.Append("[ SECTION 2 ]");
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);

            if ((BUFRSection1.DATA_10 & 0x80) != 0)
            {
                int length = BUFRNumbers.uint3(raf);
                raf.Seek(length - 3, SeekOrigin.Current);
            }
            return true;
        }
    }
}
