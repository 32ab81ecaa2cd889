/*
 * Decodes one fixed-layout header section from an open stream into static fields and turns its
 * date fields into UTC and Japan-time timestamps. Read_Section1 picks a reader from the shared
 * SECTION1_CASE value. Only case "A" is handled, and any other value logs an error, reads nothing
 * and returns false. Read_Section1_A reads every field in layout order, builds the timestamps and
 * publishes the Japan-time date parts to clsBUFRCore. When logging is on, it also appends the raw
 * values to the shared log buffer. All state is static, so values persist until the next read
 * overwrites them.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BUFRTools
{
	/// <summary>
	/// Reads section 1 of the file into static fields. It then derives the UTC timestamp and its
	/// Japan-time form, which the rest of the tool uses as the file's creation time.
	/// </summary>
	[ComVisible(false)]
	class BUFRSection1
	{
		public static int DEF_SESSION = 1;
		public static int ERROR_CODE = 0;

		//世界協定時
        public static DateTime DATA_BASE_TIME = DateTime.Now;
        /// <summary>
        /// DATA_JAPAN_TIME is a fixed +9 hour shift of DATA_BASE_TIME, with no daylight-saving
        /// adjustment.
        /// </summary>
        public static DateTime DATA_JAPAN_TIME = DateTime.Now;
		public static string DATA_BASE_TIMESTR = "2017/12/31 00:00:00";
		public static string DATA_JAPAN_TIMESTR = "2017/12/31 00:00:00";

		/// <summary>
		/// Read_Section1_A overwrites these in declaration order; the numbers in each name match
		/// the position labels written to the log.
		/// </summary>
		public static int DATA_1_3;					//略式なメッセージの長さ
		public static int DATA_4;					//略式版
		public static int DATA_5_6;					//標準テーブルサイズ(master)
		public static int DATA_7_8;					//追跡テーブルサイズ(local)

		public static int DATA_9;					//観測データ種別番地(master)
		public static int DATA_10;					//緯度・経度配置(master)

		public static int DATA_11;					//気象装置番地(master)
		public static int DATA_12;					//配信種別太域(local)
		public static int DATA_13;					//配信種別細域(local)
		public static int DATA_14;					//マスターテーブルバージョン番号(master)
		public static int DATA_15;					//ローカルテーブルバージョン番号(local)

		public static int DATA_16_17;				//年
		public static int DATA_18;					//月
		public static int DATA_19;					//日
		public static int DATA_20;					//時
		public static int DATA_21;					//分
		/// <summary>
		/// Read_Section1_A passes this value as the seconds of DATA_BASE_TIME.
		/// </summary>
		public static int DATA_22;					//スペア
    
    
		/// <summary>
		/// SECTION1_CASE must be set before this call; the string switch is case-sensitive, so "a"
		/// falls to the error branch.
		/// </summary>
		public static bool Read_Section1(FileStream raf)
        {
            bool Check = false;
            switch( clsBUFRDataType.SECTION1_CASE )
            {
                case "A":
                    Check = Read_Section1_A(raf);
                    break;
                default:
                    // No bytes are read on this path, so the stream position is unchanged and the
                    // caller gets false.
                    clsBUFRControl.BUFRLOG_DATA.Append("[ SECTION 1 ] CASE ERROR :" + clsBUFRDataType.SECTION1_CASE);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    break;
            }
            
            return Check;
		}

		/// <summary>
		/// Returns true whenever it reaches the end; a failure while building the date surfaces as
		/// an exception, not as false.
		/// </summary>
		public static bool Read_Section1_A(FileStream raf)
		{
            bool Check = false;

            clsBUFRControl.BUFRLOG_DATA.Append("[ SECTION 1 ]");
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);

            // Each read advances the stream, so the call order is the layout; moving or dropping
            // one shifts every later field.
            DATA_1_3 = BUFRNumbers.int3(raf);	                    //略式なメッセージの長さ
			DATA_4   = BUFRNumbers.int1(raf);	                    //略式版
			DATA_5_6 = BUFRNumbers.int2(raf);                       //標準テーブルサイズ(master)
			DATA_7_8 = BUFRNumbers.int2(raf);                       //追跡テーブルサイズ(local)
			DATA_9   = BUFRNumbers.int1(raf);	                    //観測データ種別番地(master)
			DATA_10  = BUFRNumbers.int1(raf);	                    //緯度・経度配置(master)
			DATA_11  = BUFRNumbers.int1(raf);	                    //気象装置番地(master)
			DATA_12  = BUFRNumbers.int1(raf);	                    //配信種別太域(local)
			DATA_13  = BUFRNumbers.int1(raf);	                    //配信種別細域(local)
			DATA_14  = BUFRNumbers.int1(raf);	                    //マスターテーブルバージョン番号(master)
			DATA_15  = BUFRNumbers.int1(raf);	                    //ローカルテーブルバージョン番号(local)
			DATA_16_17 = BUFRNumbers.int2(raf);	                    //年
			DATA_18  = BUFRNumbers.int1(raf);	                    //月
			DATA_19  = BUFRNumbers.int1(raf);	                    //日
			DATA_20  = BUFRNumbers.int1(raf);	                    //時
			DATA_21  = BUFRNumbers.int1(raf);	                    //分
			DATA_22  = BUFRNumbers.int1(raf);	                    //スペア

            //協定世界時
            DATA_BASE_TIME    = new DateTime(DATA_16_17, DATA_18, DATA_19, DATA_20, DATA_21, DATA_22, DateTimeKind.Utc); 
            // The constructor above throws ArgumentOutOfRangeException for a month of 0, an
            // impossible day, or an hour, minute or seconds value out of range. Nothing here
            // catches it, so it reaches the caller after the raw fields are stored but before any
            // clsBUFRCore date field changes.
            DATA_BASE_TIMESTR = DATA_BASE_TIME.ToString("yyyy/MM/dd HH:mm:ss");
            //日本時間
            DATA_JAPAN_TIME    = DATA_BASE_TIME.AddHours(9);
            // UTC 20:30 on a year's last day becomes 05:30 on the next year's first day, so the
            // published year, month and day can all differ from DATA_16_17, DATA_18 and DATA_19.
            DATA_JAPAN_TIMESTR = DATA_JAPAN_TIME.ToString("yyyy/MM/dd HH:mm:ss");

            // The shared date fields are all taken from Japan time, not from UTC. Each is
            // zero-padded: month, day, hour and minute use two digits, and the year uses four.
            clsBUFRCore.gBUFR_MakeDateTime = DATA_JAPAN_TIMESTR;
            clsBUFRCore.gBUFR_MakeDateYYYY = DATA_JAPAN_TIME.ToString("yyyy");
            clsBUFRCore.gBUFR_MakeDateMMMM = DATA_JAPAN_TIME.ToString("MM");
            clsBUFRCore.gBUFR_MakeDateDDDD = DATA_JAPAN_TIME.ToString("dd");
            clsBUFRCore.gBUFR_MakeDateHHHH = DATA_JAPAN_TIME.ToString("HH");
            clsBUFRCore.gBUFR_MakeDatemmmm = DATA_JAPAN_TIME.ToString("mm");

            // Logging runs after the date conversion, so this section's values are logged only
            // when that conversion succeeded.
            if (clsBUFRControl.BUFRLOG_FLAG) Output_Section1A_LogFile();
            Check = true;
            return Check;
		}

        public static void Output_Section1A_LogFile()
        {
            // Writes one line per field, labelled by position or range and with the value in
            // decimal; it reads the static fields, so it reports whatever the last read stored.
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("   1 --   3: {0}", DATA_1_3);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("      4    : {0}", DATA_4);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("   5 --   6: {0}", DATA_5_6);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("   7 --   8: {0}", DATA_7_8);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("      9    : {0}", DATA_9);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("     10    : {0}", DATA_10);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("     11    : {0}", DATA_11);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("     12    : {0}", DATA_12);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("     13    : {0}", DATA_13);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("     14    : {0}", DATA_14);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("     15    : {0}", DATA_15);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("  16 --  17: {0}", DATA_16_17);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("     18    : {0}", DATA_18);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("     19    : {0}", DATA_19);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("     20    : {0}", DATA_20);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("     21    : {0}", DATA_21);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("     22    : {0}", DATA_22);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
 
        }

    }
}
