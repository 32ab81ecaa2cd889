/*
 * Decodes a length-prefixed data block, section 4 of a BUFR message, from an open file stream,
 * writing each decoded value into static fields and into the shared log buffer
 * clsBUFRControl.BUFRLOG_DATA. Read_Section4 picks a layout from clsBUFRDataType.SECTION4_CASE and
 * hands the stream to Read_Section4_A. That method reads a 4-byte header, loads the rest of the
 * section as text with one '0' or '1' character per bit, and walks it with a single bit cursor
 * through three nested levels: stations, X entries and Y entries. The station count and every log
 * label come from BUFRSection3 fields, so those must be set before the call. After a complete walk
 * it builds the observation time from the last X entry, shifts it to Japan time and publishes its
 * parts to clsBUFRCore; Output_Section4_A_LogFile later re-logs the stored values without touching
 * the stream.
 */
using System;
using System.Management;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BUFRTools
{
    /// <summary>
    /// Every decoded value lives in static state, so each call overwrites what the previous call
    /// left, and Output_Section4_A_LogFile always reports whatever the latest read stored.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    internal class BUFRSection4
    {
        #region <<< SESSION 4 >>>

        /// <summary>節の長さ(バイト数)</summary>
        public static Int32 DATA_1_3;
        /// <summary>（予備）</summary>
        public static Int32 DATA_4;

        /// <summary>機器のタイプ</summary>
        public static string DATA001;
        /// <summary>資料観測種別</summary>
        public static string DATA002;
        /// <summary>
        /// Station-level values read right after the observation type, 15, 16, 15 and 4 bits wide
        /// in that order, each stored as a decimal string.
        /// </summary>
        public static string DATA003;
        public static string DATA004;
        public static string DATA005;
        public static string DATA006;

        /// <summary>資料内容数</summary>
        public static string DATA008;
        /// <summary>年</summary>
        public static string DATA009;
        /// <summary>月</summary>
        public static string DATA010;
        /// <summary>日</summary>
        public static string DATA011;
        /// <summary>時</summary>
        public static string DATA012;
        /// <summary>分</summary>
        public static string DATA013;
        /// <summary>
        /// The two X-entry fields read after the minute, 5 and 12 bits wide, stored as decimal
        /// strings.
        /// </summary>
        public static string DATA014;
        public static string DATA015;
        /// <summary>資料ブロック数               上空風情報数</summary>
        public static string DATA017;
        /// <summary>資料ブロック識別</summary>
        public static string DATA018;
        /// <summary>観測地点番号</summary>
        public static string DATA020;
        /// <summary>高度</summary>
        public static string DATA021;
        /// <summary>方位</summary>
        public static string DATA022;
        /// <summary>速度</summary>
        public static string DATA023;
        /// <summary>
        /// Last field of a Y entry, 8 bits wide; the all-ones value is kept as its bit string
        /// instead of a number.
        /// </summary>
        public static string DATA024;

        /// <summary>
        /// 第4節を読み込む
        /// </summary>
        /// <param name="raf"></param>
        /// <returns></returns>
        public static Boolean Read_Section4(System.IO.FileStream raf)
        {
            Boolean lWorkBol = false;
            // Only layout "A" is decoded; any other value, null included, lands in default, logs
            // the value and returns false without reading from the stream.
            switch (clsBUFRDataType.SECTION4_CASE)
            {
                case "A":
                    lWorkBol = Read_Section4_A(raf);
                    break;
                default:
                    clsBUFRControl.BUFRLOG_DATA.Append("[ SECTION 4 ] CASE ERROR :" + clsBUFRDataType.SECTION4_CASE);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    break;
            }
            return lWorkBol;
        }

        /// <summary>
        /// 第4節（分類記号A）を読み込み、各資料をログに出力する。
        /// </summary>
        /// <param name="raf"></param>
        /// <returns></returns>
        public static Boolean Read_Section4_A(System.IO.FileStream raf)
        {
            Boolean lWorkBol = false;
            string lWorkStr;

            // Reset before any read, so even a call that fails on its length check leaves the
            // count at 0, and a message without X entries finds no time from an earlier one.
            DUMP_MAXCOUNTS = 0;
            DATA009 = DATA010 = DATA011 = DATA012 = DATA013 = null;
            clsBUFRControl.BUFRLOG_DATA.Append("[ SECTION 4 ]");
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            // DataMaxCnt below subtracts 4 from this value, so the length counts itself and the
            // single byte read next as part of the section.
            DATA_1_3 = BUFRNumbers.int3(raf);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("   1 --   3: {0}", DATA_1_3);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            DATA_4 = BUFRNumbers.int1(raf);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("      4    : {0}", DATA_4);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            int lCnt;

            // The outer loop runs once per station, and its count comes from section 3 rather than
            // from this section, so a mismatch with the actual data is caught only by the bit
            // checks inside the loop.
            Int32 lBitsMax = BUFRSection3.DATA_5_6;
            DataMaxCnt = DATA_1_3 - 4;

            // Rejects a declared length under 4 and a body longer than the bytes left in the file.
            // Example: DATA_1_3 = 100 gives a 96-byte body, which must not exceed Length -
            // Position now that the 4 header bytes are consumed.
            if (DataMaxCnt < 0 || DataMaxCnt > raf.Length - raf.Position)
            {
                clsBUFRControl.BUFRLOG_DATA.Append("[ SECTION 4 ] LENGTH ERROR :" + DATA_1_3);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                // Returning here leaves every decoded field as the previous call left it, apart
                // from the count and the time parts reset above.
                return lWorkBol;
            }

            string lBitsStr = "";
            // The body comes back as text with one character per bit, so l below is a bit count
            // and i a bit offset into it.
            lBitsStr = BUFRNumbers.ReadBits(raf, DataMaxCnt);

            int l = lBitsStr.Length;
            int LPos;

            // i is the one bit cursor shared by all three loop levels; it only ever moves forward
            // by each field's width, so the order of reads below must match the data layout
            // exactly.
            for (Int32 i = 0, lLoop = 0; lLoop < lBitsMax; lLoop++)
            {
                // 75 is the sum of the station field widths (7+10+15+16+15+4+8); checking once up
                // front keeps every Substring call below inside the string.
                if (!Check_Bits(i, 75, l))
                {
                    // Stopping here returns false, with the fields decoded so far already
                    // overwritten and logged.
                    return lWorkBol;
                }
                clsBUFRControl.BUFRLOG_DATA.AppendFormat("DATA STATIONS : {0}", (lLoop + 1));
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                //機器のタイプ
                LPos = 7;
                // Zero prefixes only pad a field to a byte-multiple width and never change the
                // parsed value: "0" + "1111111" still parses as 127.
                lWorkStr = "0" + lBitsStr.Substring(i, LPos);
                lCnt = Convert.ToInt32(lWorkStr, 2);
                DATA001 = lCnt.ToString();
                i += LPos;
                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_8_9 + " : " + DATA001);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                //資料観測種別
                LPos = 10;
                lWorkStr = "000000" + lBitsStr.Substring(i, LPos);
                lCnt = Convert.ToInt32(lWorkStr, 2);
                DATA002 = lCnt.ToString();
                i += LPos;
                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_10_11 + " : " + DATA002);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                LPos = 15;
                lWorkStr = "0" + lBitsStr.Substring(i, LPos);
                lCnt = Convert.ToInt32(lWorkStr, 2);
                DATA003 = lCnt.ToString();
                i += LPos;
                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_12_13 + " : " + DATA003);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                LPos = 16;
                lWorkStr = lBitsStr.Substring(i, LPos);
                lCnt = Convert.ToInt32(lWorkStr, 2);
                DATA004 = lCnt.ToString();
                i += LPos;
                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_14_15 + " : " + DATA004);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                LPos = 15;
                lWorkStr = "0" + lBitsStr.Substring(i, LPos);
                lCnt = Convert.ToInt32(lWorkStr, 2);
                DATA005 = lCnt.ToString();
                i += LPos;
                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_16_17 + " : " + DATA005);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                LPos = 4;
                lWorkStr = "0000" + lBitsStr.Substring(i, LPos);
                lCnt = Convert.ToInt32(lWorkStr, 2);
                DATA006 = lCnt.ToString();
                i += LPos;
                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_18_19 + " : " + DATA006);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);

                // 資料内容数
                LPos = 8;
                // 8-bit fields need no padding; their decimal range is 0 to 255.
                lWorkStr = lBitsStr.Substring(i, LPos);
                lCnt = Convert.ToInt32(lWorkStr, 2);
                DATA008 = lCnt.ToString();
                i += LPos;
                // This count decides how many X entries follow for this station and is overwritten
                // per station, so after the read it holds only the last station's count.
                DataXLoopMax = lCnt;

                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_22_23 + " : " + DATA008);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                for (Int32 k = 0; k < DataXLoopMax; k++)
                {
                    // 58 = 12+4+6+5+6+5+12+8, the widths of one X entry up to and including its Y
                    // count.
                    if (!Check_Bits(i, 58, l))
                    {
                        return lWorkBol;
                    }
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat("DATA SUBSET X : {0}", (k + 1));
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    //　●Ｙ１
                    LPos = 12;
                    // 12-bit year, 0 to 4095; together with the month, day, hour and minute read
                    // below it feeds the DateTime built after the loops.
                    lWorkStr = "0000" + lBitsStr.Substring(i, LPos);
                    lCnt = Convert.ToInt32(lWorkStr, 2);
                    DATA009 = lCnt.ToString();
                    i += LPos;
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_24_25 + " : " + DATA009);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    //　●Ｙ２
                    LPos = 4;
                    lWorkStr = lBitsStr.Substring(i, LPos);
                    lCnt = Convert.ToInt32(lWorkStr, 2);
                    DATA010 = lCnt.ToString();
                    i += LPos;
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_26_27 + " : " + DATA010);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    //　●Ｙ３
                    LPos = 6;
                    lWorkStr = "00" + lBitsStr.Substring(i, LPos);
                    lCnt = Convert.ToInt32(lWorkStr, 2);
                    DATA011 = lCnt.ToString();
                    i += LPos;
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_28_29 + " : " + DATA011);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    //　●Ｙ４
                    LPos = 5;
                    lWorkStr = "000" + lBitsStr.Substring(i, LPos);
                    lCnt = Convert.ToInt32(lWorkStr, 2);
                    DATA012 = lCnt.ToString();
                    i += LPos;
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_30_31 + " : " + DATA012);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    //　●Ｙ５
                    LPos = 6;
                    lWorkStr = "00" + lBitsStr.Substring(i, LPos);
                    lCnt = Convert.ToInt32(lWorkStr, 2);
                    DATA013 = lCnt.ToString();
                    i += LPos;
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_32_33 + " : " + DATA013);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    //　●Ｙ６
                    LPos = 5;
                    lWorkStr = "000" + lBitsStr.Substring(i, LPos);
                    lCnt = Convert.ToInt32(lWorkStr, 2);
                    DATA014 = lCnt.ToString();
                    i += LPos;
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_34_35 + " : " + DATA014);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    //　●Ｙ７
                    LPos = 12;
                    lWorkStr = "0000" + lBitsStr.Substring(i, LPos);
                    lCnt = Convert.ToInt32(lWorkStr, 2);
                    DATA015 = lCnt.ToString();
                    i += LPos;
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_36_37 + " : " + DATA015);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);

                    // 資料内容数
                    LPos = 8;
                    lWorkStr = lBitsStr.Substring(i, LPos); 
                    lCnt = Convert.ToInt32(lWorkStr, 2);
                    DATA017 = lCnt.ToString();
                    i += LPos;
                    // Number of Y entries under this X entry; like DataXLoopMax it keeps only the
                    // last value read.
                    DataYLoopMax = lCnt;
              
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_40_41 + " : " + DATA017);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    for (Int32 m = 0; m < DataYLoopMax; m++)
                    {
                        // 70 = 15+8+13+13+13+8, the widths of one Y entry.
                        if (!Check_Bits(i, 70, l))
                        {
                            return lWorkBol;
                        }
                        clsBUFRControl.BUFRLOG_DATA.AppendFormat("DATA SUBSET Y : {0}", (m + 1));
                        clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);

                        //　資料ブロック識別
                        LPos = 15;
                        lWorkStr = "0" + lBitsStr.Substring(i, LPos);
                        lCnt = Convert.ToInt32(lWorkStr, 2);
                        DATA018 = lCnt.ToString();
                        i += LPos;
                        clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_42_43 + " : " + DATA018);
                        clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                        //  観測地点番号
                        LPos = 8;
                        lWorkStr = lBitsStr.Substring(i, LPos);
                        lCnt = Convert.ToInt32(lWorkStr, 2);
                        // Stored as its raw 8-character bit string, for example "00000101", not as
                        // the decimal 5 that the other fields receive.
                        DATA020 = lWorkStr;
                        i += LPos;
                        clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_46_47 + " : " + DATA020);
                        clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                        //  高度
                        LPos = 13;
                        lWorkStr = lBitsStr.Substring(i, LPos);
                        // A 13-bit all-ones value is kept as the bit string itself rather than
                        // 8191, so DATA021 holds either a decimal number or "1111111111111".
                        if (lWorkStr.Trim() == "1111111111111")
                        {
                            DATA021 = lWorkStr;
                        }
                        else
                        {
                            lWorkStr = "000" + lWorkStr;
                            lCnt = Convert.ToInt32(lWorkStr, 2);
                            DATA021 = lCnt.ToString();
                        }
                        i += LPos;
                        clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_48_49 + " : " + DATA021);
                        clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                        //  方位
                        LPos = 13;
                        lWorkStr = lBitsStr.Substring(i, LPos);
                        // Same all-ones rule as the height field above.
                        if (lWorkStr.Trim() == "1111111111111")
                        {
                            DATA022 = lWorkStr;
                        }
                        else
                        {
                            lWorkStr = "000" + lWorkStr;
                            lCnt = Convert.ToInt32(lWorkStr, 2);
                            DATA022 = lCnt.ToString();
                        }
                        i += LPos;
                        clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_50_51 + " : " + DATA022);
                        clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                        //  速度
                        LPos = 13;
                        lWorkStr = lBitsStr.Substring(i, LPos);
                        if (lWorkStr.Trim() == "1111111111111")
                        {
                            DATA023 = lWorkStr;
                        }
                        else
                        {
                            // No zero padding is added here, unlike the two fields above; the
                            // parsed value is the same either way.
                            lCnt = Convert.ToInt32(lWorkStr, 2);
                            DATA023 = lCnt.ToString();
                        }
                        i += LPos;
                        clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_52_53 + " : " + DATA023);
                        clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);

                        LPos = 8;
                        lWorkStr = lBitsStr.Substring(i, LPos);
                        lCnt = Convert.ToInt32(lWorkStr, 2);
                        // An 8-bit all-ones value (255) is kept as "11111111"; any other value is
                        // stored in decimal.
                        if (lWorkStr.Trim() == "11111111")
                        {
                            DATA024 = lWorkStr;
                        }
                        else
                        {
                            DATA024 = lCnt.ToString();
                        }
                        i += LPos;
                        clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_54_55 + " : " + DATA024);
                        clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);

		                // Counts Y entries across all stations and X entries of this call; for
		                // example, two X entries with 3 and 1 Y entries give 4.
		                DUMP_MAXCOUNTS++;
                    }
                }
            }

            // The time fields come from the last X entry read, so with several X entries the
            // earlier times are overwritten. A message without any X entry has no time and
            // returns false.
            if (DATA009 == null)
            {
                return lWorkBol;
            }
            // The decoded parts must form a valid date, because this DateTime constructor throws
            // ArgumentOutOfRangeException for values such as month 0 or 13; seconds and
            // milliseconds are fixed at 0.
            DATA_BASE_TIME = new DateTime(Int32.Parse(DATA009), Int32.Parse(DATA010), Int32.Parse(DATA011),Int32.Parse(DATA012), Int32.Parse(DATA013),0,0, DateTimeKind.Utc);
            // In this custom format, '/' and ':' stand for the current culture's date and time
            // separators, so the text can differ between machines.
            DATA_BASE_TIMESTR = DATA_BASE_TIME.ToString("yyyy/MM/dd HH:mm:ss");
            // The decoded fields are built as UTC, then shifted to Japan time (UTC+9, no summer
            // time), whatever the running machine's time zone.
            DATA_JAPAN_TIME = DATA_BASE_TIME.AddHours(9);
            // Adding 9 hours rolls the date when needed: 23:30 UTC becomes 08:30 on the next day,
            // and the year, month and day parts below follow the shifted date.
            DATA_JAPAN_TIMESTR = DATA_JAPAN_TIME.ToString("yyyy/MM/dd HH:mm:ss");
			// Zero-padded parts of the Japan time, two digits each and four for the year, go to
			// clsBUFRCore for use elsewhere in the program.
			clsBUFRCore.gBUFR_DateYYYY = DATA_JAPAN_TIME.ToString("yyyy");
            clsBUFRCore.gBUFR_DateMMMM = DATA_JAPAN_TIME.ToString("MM");
            clsBUFRCore.gBUFR_DateDDDD = DATA_JAPAN_TIME.ToString("dd");
            clsBUFRCore.gBUFR_DateHHHH = DATA_JAPAN_TIME.ToString("HH");
            clsBUFRCore.gBUFR_Datemmmm = DATA_JAPAN_TIME.ToString("mm");
		    clsBUFRCore.gBUFR_DateTime = DATA_JAPAN_TIMESTR;

            // True comes only after every station, X and Y entry has been read and the time built.
            lWorkBol = true;
            return lWorkBol;

        }
        /// <summary>
        /// 第4節（分類記号A）の内容をログに出力する
        /// </summary>
        public static void Output_Section4_A_LogFile()
        {
            // Writes no section header and reads nothing from the stream; it only formats the
            // static fields, so it mirrors the latest Read_Section4_A call, including one that
            // stopped early.
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("   1 --   3: {0}", DATA_1_3);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat("      4    : {0}", DATA_4);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            // Each X and Y block repeats the last parsed values rather than the values for each
            // entry.
            clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_8_9 + " : {0}", DATA001);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_10_11 + " : {0}", DATA002);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_12_13 + " : {0}", DATA003);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_14_15 + " : {0}", DATA004);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_16_17 + " : {0}", DATA005);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_18_19 + " : {0}", DATA006);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_22_23 + " : {0}", DATA008);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            // The loops use the last DataXLoopMax and DataYLoopMax read, so the Y blocks printed
            // number their product and can differ from DUMP_MAXCOUNTS: an X count of 2 whose
            // entries had Y counts 3 then 1 prints 2 × 1 = 2 Y blocks, while the read logged 4.
            for (Int32 k = 0; k < DataXLoopMax; k++)
            {
                clsBUFRControl.BUFRLOG_DATA.AppendFormat("DATA SUBSET X : {0}", (k + 1));
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_24_25 + " : {0}", DATA009);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_26_27 + " : {0}", DATA010);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_28_29 + " : {0}", DATA011);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_30_31 + " : {0}", DATA012);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_32_33 + " : {0}", DATA013);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_34_35 + " : {0}", DATA014);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_36_37 + " : {0}", DATA015);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_40_41 + " : {0}", DATA017);
                clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                for (Int32 m = 0; m < DataYLoopMax; m++)
                {
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat("DATA SUBSET Y : {0}", (m + 1));
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_42_43 + " : {0}", DATA018);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    // Prints the bit string stored by the read, not a decimal value.
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_46_47 + " : {0}", DATA020);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_48_49 + " : {0}", DATA021);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_50_51 + " : {0}", DATA022);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_52_53 + " : {0}", DATA023);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
                    clsBUFRControl.BUFRLOG_DATA.AppendFormat(BUFRSection3.DATA_54_55 + " : {0}", DATA024);
                    clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);

                }
            }
        }
        #endregion

        /// <summary>
        /// 品質管理情報のビット列を文字列に変換する
        /// </summary>
        /// <param name="aBitsStr"></param>
        /// <returns></returns>
        private static string Get_KANRI_String(string aBitsStr)
        {
            string lWorkStr = "";
            // Matches the whole string: each label stands for exactly one set flag bit, and
            // "11111111" for missing data; combined flags, strings of another length and null all
            // fall to default and give an empty string.
            switch (aBitsStr)
            {
                case "10000000":
                    lWorkStr = "品質良好";
                    break;
                case "01000000":
                    lWorkStr = "時空間チェック（二次曲面チェック）による品質不良";
                    break;
                case "00100000":
                    lWorkStr = "鉛直シアーチェックによる品質不良";
                    break;
                case "00010000":
                    lWorkStr = "空間比較チェックによる品質不良";
                    break;
                case "00001000":
                    lWorkStr = "取得率チェックによる品質不良";
                    break;
                case "00000100":
                    lWorkStr = "資料不足によるによる品質不良";
                    break;
                case "00000010":
                    lWorkStr = "その他の理由による品質不良";
                    break;
                case "11111111":
                    lWorkStr = "欠測";
                    break;
                default:
                    lWorkStr = "";
                    break;
            }
            return lWorkStr;
        }

        /// <summary>
        /// 指定位置から必要なビット数が残っているか確認する
        /// </summary>
        private static Boolean Check_Bits(Int32 aPos, Int32 aBits, Int32 aMax)
        {
            // Writing the test as aPos <= aMax - aBits avoids overflow in aPos + aBits; with aMax
            // = 80 and aBits = 75 it passes for aPos 0 to 5 and fails from 6. The logged number is
            // the total bit count, not the position.
            if (aPos >= 0 && aPos <= aMax - aBits)
            {
                return true;
            }
            clsBUFRControl.BUFRLOG_DATA.Append("[ SECTION 4 ] DATA LENGTH ERROR :" + aMax);
            clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
            return false;
        }

        public static int DEF_SESSION = 4;
        public static int ERROR_CODE = 0;
        /// <summary>
        /// Reset to 0 at the start of each Read_Section4_A call and raised once per Y entry, so it
        /// keeps a partial count when a read stops early.
        /// </summary>
        public static Int32 DUMP_MAXCOUNTS = 0;
        /// <summary>
        /// Body size in bytes: the declared section length minus the 4 header bytes; a negative
        /// result is rejected before any bit is read.
        /// </summary>
        public static Int32 DataMaxCnt = 0;        //データ
        public static Int32 DataXLoopMax = 0;      //データ
        public static Int32 DataYLoopMax = 0;      //データ
        /// <summary>
        /// Set to the local time when the type is initialized, with Local kind, and replaced only
        /// by a successful read with a Utc value; a failed read leaves the earlier values in place.
        /// </summary>
        public static DateTime DATA_BASE_TIME = DateTime.Now;         //基準日時
        public static DateTime DATA_JAPAN_TIME = DateTime.Now;        //日本日時
        /// <summary>
        /// The text forms hold this fixed initial string until the first successful read replaces
        /// them.
        /// </summary>
        public static string DATA_BASE_TIMESTR = "2017/12/31 00:00:00";  //基準日時
        public static string DATA_JAPAN_TIMESTR = "2017/12/31 00:00:00"; //日本日時
    }
}
