/*
 * Keeps per-item tables for the category items of a decoded message in static parallel arrays and
 * saves two of them as text files under the user's application-data folder. GET_Category_Name
 * sizes the arrays from BUFRSection3.CategorysCounts, fills codes, labels and formulas for data
 * type 1 when the table flag is on, then calls READ_Category_Data to load the output flags.
 * READ_MathFormula_Data and the two WRITE methods load and save the formula and flag files, one
 * value per line in index order. Errors are caught and returned as -1000 or -2000 rather than
 * thrown.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography;
using System.Management;
 
namespace BUFRTools
{
    /// <summary>
    /// BUFRTools地点カテゴリ処理クラス
    /// </summary>
    [ComVisible(false)]
    public static class clsParameterCategorys
    {
        /// <summary>
        /// カテゴリ出力用ファイル名[SelectCategorys.dat]
        /// </summary>
        public static string DEF_CATEGORY_FILE_NAME = "SelectCategorys.dat";

        /// <summary>
        /// 計算式出力用ファイル名[MathFormula.dat]
        /// </summary>
        public static string DEF_MATH_FORMULA_FILE_NAME = "MathFormula.dat";

        /// <summary>
        /// Parallel arrays indexed by item: SELECT_OUT holds output flags, SELECT_CODE the trimmed
        /// BUFRSection3 values, SELECT_NAME the labels and SELECT_CAL formula strings. The read
        /// methods resize SELECT_OUT and SELECT_CAL on their own, so the four lengths can differ.
        /// </summary>
        public static int[] SELECT_OUT = null;
        public static string[] SELECT_CODE = null;
        public static string[] SELECT_NAME = null;
        public static string[] SELECT_CAL = null;
        /// <summary>
        /// Number of leading items whose flag is forced to 1 on every flag read and write; both
        /// need arrays at least this long or they return -1000.
        /// </summary>
        public static int SELECT_LOCK_DATA = 17;


        /// <summary>
        /// BUFR地点データファイル読み込み処理
        /// </summary>
        /// <returns>＝０：正常終了　＜０：エラー</returns>
		public static int GET_Category_Name(int aBUFR_DATATYPE_NUMBER)
		{
			int functionReturnValue = 0;
			int i = 0;
			
			try
			{
                // With no item count from section 3 the arrays take SELECT_OUT's length (1 if it
                // was unset), so both allocation branches below are skipped.
                if (BUFRSection3.CategorysCounts < 1)
                {
                    if (SELECT_OUT == null)
                    {
                        SELECT_OUT = new int[1];
                        SELECT_OUT[0] = 1;
                    }
                    SELECT_CODE = new string[SELECT_OUT.Length];
                    SELECT_NAME = new string[SELECT_OUT.Length];
                    SELECT_CAL = new string[SELECT_OUT.Length];
                }

                // Arrays are allocated, with every flag set to 1, only when SELECT_CODE is missing
                // or empty; existing arrays are kept even if CategorysCounts has since changed.
                if (SELECT_CODE == null)
                {
                    SELECT_CODE = new string[BUFRSection3.CategorysCounts];
                    SELECT_NAME = new string[BUFRSection3.CategorysCounts];
                    SELECT_CAL = new string[BUFRSection3.CategorysCounts];
                    SELECT_OUT = new int[BUFRSection3.CategorysCounts];

                    i = 0;
                    foreach (int x in SELECT_OUT)
                    {
                        SELECT_OUT[i] = 1;
                        i++;
                    }
                }
                else if (SELECT_CODE.Length < 1)
                {
                    SELECT_CODE = new string[BUFRSection3.CategorysCounts];
                    SELECT_NAME = new string[BUFRSection3.CategorysCounts];
                    SELECT_CAL = new string[BUFRSection3.CategorysCounts];
                    SELECT_OUT = new int[BUFRSection3.CategorysCounts];

                    i = 0;
                    foreach (int x in SELECT_OUT)
                    {
                        SELECT_OUT[i] = 1;
                        i++;
                    }
                }


				if (clsBUFRControl.BUFRCATEGORY_TABLE_FLAG)
				{
					switch (aBUFR_DATATYPE_NUMBER)
					{
						case 1
						    :
                            SELECT_CODE[0] = BUFRSection3.DATA_8_9.Trim();
                            SELECT_CODE[1] = BUFRSection3.DATA_10_11.Trim();
                            SELECT_CODE[2] = BUFRSection3.DATA_12_13.Trim();
                            SELECT_CODE[3] = BUFRSection3.DATA_14_15.Trim();
                            SELECT_CODE[4] = BUFRSection3.DATA_16_17.Trim();
                            SELECT_CODE[5] = BUFRSection3.DATA_18_19.Trim();
                            SELECT_CODE[6] = BUFRSection3.DATA_20_21.Trim();
                            SELECT_CODE[7] = BUFRSection3.DATA_22_23.Trim();
                            SELECT_CODE[8] = BUFRSection3.DATA_24_25.Trim();
                            SELECT_CODE[9] = BUFRSection3.DATA_26_27.Trim();
                            SELECT_CODE[10] = BUFRSection3.DATA_28_29.Trim();
                            SELECT_CODE[11] = BUFRSection3.DATA_30_31.Trim();
                            SELECT_CODE[12] = BUFRSection3.DATA_32_33.Trim();
                            SELECT_CODE[13] = BUFRSection3.DATA_34_35.Trim();
                            SELECT_CODE[14] = BUFRSection3.DATA_36_37.Trim();
                            SELECT_CODE[15] = BUFRSection3.DATA_38_39.Trim();
                            SELECT_CODE[16] = BUFRSection3.DATA_40_41.Trim();
                            SELECT_CODE[17] = BUFRSection3.DATA_42_43.Trim();
                            SELECT_CODE[18] = BUFRSection3.DATA_44_45.Trim();
                            SELECT_CODE[19] = BUFRSection3.DATA_46_47.Trim();
                            SELECT_CODE[20] = BUFRSection3.DATA_48_49.Trim();
                            SELECT_CODE[21] = BUFRSection3.DATA_50_51.Trim();
                            SELECT_CODE[22] = BUFRSection3.DATA_52_53.Trim();
                            SELECT_CODE[23] = BUFRSection3.DATA_54_55.Trim();

                            SELECT_NAME[0] = "WMO ブロック番号";
                            SELECT_NAME[1] = "WMO 地点番号";
                            SELECT_NAME[2] = "緯度";
                            SELECT_NAME[3] = "経度";
                            SELECT_NAME[4] = "観測所の標高";
                            SELECT_NAME[5] = "使用測器";
                            SELECT_NAME[6] = "遅延反復";
                            SELECT_NAME[7] = "反復回数";
                            SELECT_NAME[8] = "年";
                            SELECT_NAME[9] = "月";
                            SELECT_NAME[10] = "日";
                            SELECT_NAME[11] = "時";
                            SELECT_NAME[12] = "分";
                            SELECT_NAME[13] = "時間の特定";
                            SELECT_NAME[14] = "期間";
                            SELECT_NAME[15] = "遅延反復";
                            SELECT_NAME[16] = "反復回数";
                            SELECT_NAME[17] = "観測点のアンテナからの高さ";
                            SELECT_NAME[18] = "ローカル記述子資料幅";
                            SELECT_NAME[19] = "品質管理情報";
                            SELECT_NAME[20] = ":風の東西成分";
                            SELECT_NAME[21] = ":風の南北成分";
                            SELECT_NAME[22] = ":風の鉛直成分";
                            SELECT_NAME[23] = ":S/N 比";

                            SELECT_CAL[0] = "";
                            SELECT_CAL[1] = "";
                            SELECT_CAL[2] = "";
                            SELECT_CAL[3] = "";
                            SELECT_CAL[4] = "";
                            SELECT_CAL[5] = "";
                            SELECT_CAL[6] = "";
                            SELECT_CAL[7] = "";
                            SELECT_CAL[8] = "";
                            SELECT_CAL[9] = "";
                            SELECT_CAL[10] = "";
                            SELECT_CAL[11] = "";
                            SELECT_CAL[12] = "";
                            SELECT_CAL[13] = "";
                            // Index 14 is the only type 1 item with a formula;
                            // READ_MathFormula_Data sets the same value when its file is missing.
                            SELECT_CAL[14] = "X-2048";
                            SELECT_CAL[15] = "";
                            SELECT_CAL[16] = "";
                            SELECT_CAL[17] = "";
                            SELECT_CAL[18] = "";
                            SELECT_CAL[19] = "";
                            SELECT_CAL[20] = "";
                            SELECT_CAL[21] = "";
                            SELECT_CAL[22] = "";
                            SELECT_CAL[23] = "";

                            break;
						// Types 2 to 5, and any number with no case, leave the tables as
						// allocated.
						case 2
						    :
							break;
						case 3
						    :
							break;
						case 4
						    :
							break;
						case 5
						    :
							break;
					}
				}
				// クラスBUFR地点データ読み込み
				functionReturnValue = READ_Category_Data(BUFRSection3.CategorysCounts);
			}
			catch (System.Exception)
			{
				// Only exceptions raised in this method give -2000; READ_Category_Data catches its
				// own and its -1000 is passed back unchanged, for example when CategorysCounts is
				// below 17.
				functionReturnValue = -2000;
			}
			
			return functionReturnValue;
		}

        /// <summary>
        /// BUFR地点データファイル読み込み処理
        /// </summary>
        /// <returns>＝０：正常終了　＜０：エラー</returns>
		public static int READ_Category_Data(int aMaxCnt)
		{
			int functionReturnValue = 0;
			
			try
			{
                string fname = clsParameterCategorys.Get_AppPath() + "\\" + clsParameterCategorys.DEF_CATEGORY_FILE_NAME;
                if (File.Exists(fname))
                {
                    System.Text.Encoding enc = System.Text.Encoding.GetEncoding(932);

                    string[] lines = File.ReadAllLines(fname, enc);

                    // Flags start at 0, so items past the end of the file stay off: with aMaxCnt
                    // 24 and a 20-line file, items 20 to 23 are 0, while the lock loop later sets
                    // items 0 to 16 to 1.
                    Array.Resize<int>(ref SELECT_OUT, aMaxCnt);
                    Array.Clear(SELECT_OUT, 0, SELECT_OUT.Length);

                    int i = 0;
                    foreach (string str in lines)
                    {
                        // A line that is not an integer, a blank one included, gives 0; any other
                        // integer, such as 2, is kept as read.
                        if (!int.TryParse(str, out SELECT_OUT[i]))
                            SELECT_OUT[i] = 0;

                        i++;
                        // Lines beyond aMaxCnt are ignored; with aMaxCnt 0 and a non-empty file
                        // the first store throws and -1000 is returned.
                        if (i >= aMaxCnt)
                        {
                            break;  // ForEachを抜ける
                        }
                    }
                }
                else
                {
                    // 出力フラグ配列をゼロリセット
                    Array.Resize<int>(ref SELECT_OUT, aMaxCnt);
                    // Without a saved file every item is output.
                    Array.Clear(SELECT_OUT, 0, SELECT_OUT.Length);

                    // 出力フラグ配列を初期化
                    int i = 0;
                    foreach (int x in SELECT_OUT)
                    {
                        SELECT_OUT[i] = 1;
                        i++;
                    }
                }

                // 出力フラグを微調整
				int l = 0;
				// The first SELECT_LOCK_DATA items are always output, whatever the file says.
				// aMaxCnt must be at least SELECT_LOCK_DATA, or this loop throws and -1000 is
				// returned.
				for (l = 0; l <= SELECT_LOCK_DATA - 1; l++)
				{
					SELECT_OUT[l] = 1;
				}

			}
			catch (System.Exception)
			{
				functionReturnValue = -1000;
			}
			
			return functionReturnValue;
		}

        /// <summary>
        /// 地点データ計算式ファイル読み込み処理
        /// </summary>
        /// <returns>＝０：正常終了　＜０：エラー</returns>
        public static int READ_MathFormula_Data(int aMaxCnt)
        {
            int functionReturnValue = 0;

            try
            {
                // Same one-entry-per-line format as the flag file, but entries are trimmed
                // strings, and entries past the end of the file stay null after the clear.
                string fname = clsParameterCategorys.Get_AppPath() + "\\" + clsParameterCategorys.DEF_MATH_FORMULA_FILE_NAME;
                if (File.Exists(fname))
                {
                    System.Text.Encoding enc = System.Text.Encoding.GetEncoding(932);

                    string[] lines = File.ReadAllLines(fname, enc);

                    Array.Resize<string>(ref SELECT_CAL, aMaxCnt);
                    Array.Clear(SELECT_CAL, 0, SELECT_CAL.Length);

                    int i = 0;
                    foreach (string str in lines)
                    {
                        SELECT_CAL[i] = str.Trim();

                        i++;
                        if (i >= aMaxCnt)
                        {
                            break;  // ForEachを抜ける
                        }
                    }
                }
                else
                {
                    // 計算式配列をゼロリセット
                    if (clsBUFRControl.BUFRCATEGORY_TABLE_FLAG)
                    {
                        // Without a file, defaults depend on clsBUFRDataType.BUFR_DATATYPE_NUMBER
                        // rather than aMaxCnt and always have 24 entries; other types, or a
                        // cleared table flag, leave SELECT_CAL as it was.
                        switch (clsBUFRDataType.BUFR_DATATYPE_NUMBER)
                        {
                            case 1:
                                Array.Resize<string>(ref SELECT_CAL, 24);
                                Array.Clear(SELECT_CAL, 0, SELECT_CAL.Length);

                                SELECT_CAL[0] = "";
                                SELECT_CAL[1] = "";
                                SELECT_CAL[2] = "";
                                SELECT_CAL[3] = "";
                                SELECT_CAL[4] = "";
                                SELECT_CAL[5] = "";
                                SELECT_CAL[6] = "";
                                SELECT_CAL[7] = "";
                                SELECT_CAL[8] = "";
                                SELECT_CAL[9] = "";
                                SELECT_CAL[10] = "";
                                SELECT_CAL[11] = "";
                                SELECT_CAL[12] = "";
                                SELECT_CAL[13] = "";
                                SELECT_CAL[14] = "X-2048";
                                SELECT_CAL[15] = "";
                                SELECT_CAL[16] = "";
                                SELECT_CAL[17] = "";
                                SELECT_CAL[18] = "";
                                SELECT_CAL[19] = "";
                                SELECT_CAL[20] = "";
                                SELECT_CAL[21] = "";
                                SELECT_CAL[22] = "";
                                SELECT_CAL[23] = "";
                                break;
                            case 2:
                                break;
                            case 3:
                                break;
                            case 4:
                                break;
                            case 5:
                                break;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // SELECT_CAL may already be resized and partly filled when an error lands here.
                functionReturnValue = -1000;
            }

            return functionReturnValue;
        }

        /// <summary>
        /// BUFR地点データファイル書き出し処理
        /// </summary>
        /// <returns>＝０：正常終了　＜０：エラー</returns>
		public static int WRITE_Category_Data(int[] aSELECT_OUT)
		{
			int functionReturnValue = 0;
			
			string fname = null;
			
			try
			{
                // The caller's array is changed in place: its first SELECT_LOCK_DATA entries
                // become 1, and an array shorter than that throws before the file is opened,
                // returning -1000.
                int l = 0;
                //プログラム固定の地点データは常に出力
                for (l = 0; l <= SELECT_LOCK_DATA - 1; l++)
                {
                    aSELECT_OUT[l] = 1;
                }

                fname = clsParameterCategorys.Get_AppPath() + "\\" + clsParameterCategorys.DEF_CATEGORY_FILE_NAME;
                // The file is overwritten with one integer per line in index order, the layout
                // READ_Category_Data parses back; ASCII digits read back the same under code page
                // 932.
                using (StreamWriter sw = new StreamWriter(fname, false, Encoding.Default))
                {
                    foreach (int x in aSELECT_OUT)
                    {
                        sw.WriteLine(x.ToString().Trim());
                    }
                    sw.Close();
                    sw.Dispose();
                }
			}
			catch (System.Exception)
			{
				functionReturnValue = -1000;
			}

			return functionReturnValue;
		}


        /// <summary>
        /// BUFR地点データ計算式ファイル書き出し処理
        /// </summary>
        /// <returns>＝０：正常終了　＜０：エラー</returns>
        public static int WRITE_MathFormula_Data(string[] aSELECT_CAL)
        {
            int functionReturnValue = 0;

            string fname = null;

            try
            {
                fname = clsParameterCategorys.Get_AppPath() + "\\" + clsParameterCategorys.DEF_MATH_FORMULA_FILE_NAME;
                // Every entry must be non-null: a null one throws after the file has been
                // truncated, leaving only the lines before it and returning -1000. Arrays from
                // READ_MathFormula_Data hold nulls when its file had fewer lines than aMaxCnt.
                using (StreamWriter sw = new StreamWriter(fname, false, Encoding.Default))
                {
                    foreach (string x in aSELECT_CAL)
                    {
                        sw.WriteLine(x.Trim());
                    }
                    sw.Close();
                    sw.Dispose();
                }
            }
            catch (System.Exception)
            {
                functionReturnValue = -1000;
            }
            return functionReturnValue;
        }


        private static string Get_AppPath()
        {
            // The folder sits under the roaming application-data folder and is created on first
            // use; if creating it fails, the exception reaches the caller's catch, which returns
            // -1000.
            String dirPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                            @"\MISSION\" + clsBUFRDataType.PROGRAM_NAME;
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            return dirPath;
        }
    }
}
