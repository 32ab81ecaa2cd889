/*
 * Finds the start of a BUFR message in an open stream and reads its opening section into static
 * fields shared across the program. Read_Section0 dispatches on clsBUFRDataType.SECTION0_CASE to
 * Read_Section0_A, which calls Seek_Header to scan forward to the letters BUFR. It then splits any
 * fixed-width text before them and reads the length and version that follow. Every call overwrites
 * the same static fields.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace BUFRTools
{
    /// <summary>
    /// BUFR SECTION0 読み込みクラス
    /// </summary>
    [ComVisible(false)]
	public class BUFRSection0
	{
        /// <summary>
        /// セッション構築フラグ[＝０：したくない　＝１：したい]
        /// </summary>
		public static int DEF_SESSION = 0;

        /// <summary>
        /// エラー番号
        /// </summary>
		public static int ERROR_CODE = 0;

        /// <summary>
        /// リード・ポジション
        /// </summary>
		public static int DataPosition = 0;

        /// <summary>
        /// インジケータ[BUFR]
        /// </summary>
		public static string DATA_1_4 = null;

        /// <summary>
        /// メッセージ長さ
        /// </summary>
		public static int DATA_5_7 = 0;

        /// <summary>
        /// BUFRバージョン番号
        /// </summary>
		public static int DATA_8 = 0;

        /// <summary>
        /// ヘッダー
        /// </summary>
		public static string DATA_HEADER = null;

        /// <summary>
        /// 配信開始通報文
        /// </summary>
		public static string DATA_HAISHIN = null;

        /// <summary>
        /// 配信開始通報文番号
        /// </summary>
        public static string DATA_HAISHIN_NO = null;

        /// <summary>
        /// 配信開始通報文コード
        /// </summary>
        public static string DATA_HAISHIN_CODE = null;

        /// <summary>
        /// SECTION0読込処理
        /// </summary>
        /// <returns>処理成功［true：正常終了］</returns>
		public static bool Read_Section0(FileStream raf)
		{
			bool functionReturnValue = false;
			string SECTION0_CASE = clsBUFRDataType.SECTION0_CASE;
			// Only case A is handled; any other value is logged and false is returned without
			// touching the stream.
			if (SECTION0_CASE == "A")
			{
				functionReturnValue = Read_Section0_A(raf);
			}
			else
			{
				clsBUFRControl.BUFRLOG_DATA.Append("[ SECTION 0 ] CASE ERROR :" + clsBUFRDataType.SECTION0_CASE);
				clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			}
			return functionReturnValue;
		}

        /// <summary>
        /// SECTION0 ヘッダー検索処理
        /// </summary>
        private static bool Seek_Header(FileStream raf, long stop)
        {
            // offset counts how many letters of BUFR have matched in a row: a B always restarts it
            // at 1 and any other wrong letter resets it to 0, so the bytes B,U,B,U,F,R still match
            // on their last four.
            DATA_1_4 = "";
            StringBuilder data = new StringBuilder();
            int offset = 0;
            while (raf.Position < stop)
            {
                sbyte b;

                // ReadByte gives -1 at end of stream and 0-255 otherwise; the sbyte cast makes -1
                // and every byte of 128 or more negative, and these are all kept as a space.
                b = (sbyte)raf.ReadByte();
                if (b < 0)
                    b = 0x20;

                data.Append((char)b);
                if (b == 'B')
                {
                    offset = 1;
                }
                else if (b == 'U' && offset == 1)
                {
                    offset = 2;
                }
                else if (b == 'F' && offset == 2)
                {
                    offset = 3;
                }
                else if (b == 'R' && offset == 3)
                {
                    // The header is everything read since the scan began, the BUFR letters
                    // included, trimmed of surrounding whitespace; the stream now sits right after
                    // the R, where the length read starts.
                    DATA_HEADER = data.ToString().Trim();
                    return true;
                }
                else
                {
                    offset = 0;
                }
            }
            return false;
        }

        /// <summary>
        /// SECTION0 CASE-A 読み込み処理
        /// </summary>
		public static bool Read_Section0_A(FileStream raf)
		{
			bool functionReturnValue = false;

            clsBUFRControl.BUFRLOG_DATA.Append("[ SECTION 0 ]");
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            if (!Seek_Header(raf, raf.Length))
            {
                throw new ApplicationException("BUFR failed to find header[BUFR]");
            }

            // The match appends R last and Trim keeps letters, so the final four characters are
            // always BUFR.
            DATA_1_4 = DATA_HEADER.Substring(DATA_HEADER.Length - 4, 4);
            DATA_HAISHIN = "";
            DATA_HAISHIN_NO = "";
            DATA_HAISHIN_CODE = "";
            // A 22-character header is split on spaces into three fields at columns 1-6, 8-11 and
            // 13-22: ABCDEF WXYZ GHIJKLBUFR gives ABCDEF, number EF and code GHIJKL. Fewer than
            // three fields, or a first field under six characters, throws. Other lengths leave all
            // three empty.
            if (DATA_HEADER.Length == 22)
            {
                string[] lists = DATA_HEADER.Split(' ');
                DATA_HAISHIN = lists[0].Trim();
                DATA_HAISHIN_NO = DATA_HAISHIN.Substring(4, 2);
                DATA_HAISHIN_CODE = lists[2].Trim();
                DATA_HAISHIN_CODE = DATA_HAISHIN_CODE.Replace("BUFR", "").Trim();
            }

            DATA_5_7 = BUFRNumbers.uint3(raf);
            DATA_8 = BUFRNumbers.int1(raf);

            if (clsBUFRControl.BUFRLOG_FLAG)
                Output_Section0A_LogFile();
            functionReturnValue = true;
			return functionReturnValue;
		}

		/// <summary>
		/// Reads only the static fields, so it must follow Read_Section0_A. With a 22-character
		/// prefix the logged byte positions shift by 18 from 1-8 to 19-26.
		/// </summary>
		public static void Output_Section0A_LogFile()
		{
            if (DATA_HEADER.Length == 22)
            {
                clsBUFRControl.BUFRLOG_DATA.AppendFormat("   1 --   6: {0}", DATA_HAISHIN);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                clsBUFRControl.BUFRLOG_DATA.AppendFormat("   13--  18: {0}", DATA_HAISHIN_CODE);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                clsBUFRControl.BUFRLOG_DATA.AppendFormat("   19--  22: {0}", DATA_1_4);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                clsBUFRControl.BUFRLOG_DATA.AppendFormat("   23--  25: {0}", DATA_5_7);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                clsBUFRControl.BUFRLOG_DATA.AppendFormat("      26   : {0}", DATA_8);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            }
            else
            {
                clsBUFRControl.BUFRLOG_DATA.AppendFormat("   1 --   4: {0}", DATA_1_4);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                clsBUFRControl.BUFRLOG_DATA.AppendFormat("   5 --   7: {0}", DATA_5_7);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                clsBUFRControl.BUFRLOG_DATA.AppendFormat("      8    : {0}", DATA_8);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            }
		}
	}
}
