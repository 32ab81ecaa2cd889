/*
 * Holds static settings shared across the program for one application type and one BUFR data type,
 * and two selectors fill them in. Select_Application_Type has to run first: it stores the type
 * number, clears the active fields, then copies the _01 values into them for type 1.
 * Select_BUFR_DataType reads that stored number, checks the file name, and loads the six
 * per-section tables and case strings from the type-01 arrays. Each selector returns a bool and
 * sets its own error field to -9000 on failure. Because every field is static, all callers see the
 * latest selection.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Management;

//*==========================================================================================*/
//名    称: ウィンドプロファイラデータ(BUFR)抽出変換ソフトウェア Professional
//ファイル名: modWinProBufr.cs
//機    能: WINPROBUFR共通に使用するグローバル変数の記述を行ないます。
//修 正 日: 2018/04/11 シリアルNo.をF200→F212に変更(USB)

//備    考: このソフトウェアは交換通信系に適用するもので、ほかの用途には使用しないで下さい
//*==========================================================================================*/
namespace BUFRTools
{
	// 
	// WINPROBUFRのグローバル変数
	// 
	[System.Runtime.InteropServices.ComVisible(false)]
	public class clsBUFRDataType
	{
		//
		// アプリケーションの定義 処理種別
		//
		public static int BUFR_PROGTYPE_NUMBER = 1;
		/// <summary>
		/// Stays 0 after a successful application selection and becomes -9000 when the type number
		/// is not handled.
		/// </summary>
		public static int BUFR_PROGTYPE_ERROR = 0;
		//
		// BUFRデータ種別定義
		//
		public static int BUFR_DATATYPE_NUMBER = 1;
		/// <summary>
		/// Becomes -9000 when the file name check fails or the application type is unknown, so
		/// callers read this field as well as the return value.
		/// </summary>
		public static int BUFR_DATATYPE_ERROR = 0;
		//
		// 共通宣言
		// WINBUFR用ヘッダファイル
		//
		public static string APP_NAME = "ウィンドプロファイラデータ(BUFR)抽出変換ソフトウェア Professional (USB)";
		public static string PROGRAM_NAME = "WINPROBUFR";
		/// <summary>
		/// The active fields from here on keep these initial values only until
		/// Select_Application_Type overwrites them.
		/// </summary>
		public static string RSIRIAL_GROUP = "F200";
		public static string[] DEF_FILE_TYPE = new string[] {
			"BIN",
			"SEND"
		};
		public static string[] DEF_TIMESELECT_TYPE = new string[] {
			"ブロック番号単位出力",
			"地点番号単位出力",
			"緯度経度単位出力"
		};
		public static string APP_VER = "Ver.3.02 (USB)";
		public static string APP_ETCTITLE = "Copyright 1996-2017 @ Example Co.,Ltd.";
		public static string RSIRIAL_NUMBER = "";
		public static string FILE_TYPE_NAME = "";
		/// <summary>
		/// One array per BUFR section, 0 to 5. Each stays null until Select_BUFR_DataType loads the
		/// type-01 tables.
		/// </summary>
		public static char[] SECTION0_DATA = null;
		public static char[] SECTION1_DATA = null;
		public static char[] SECTION2_DATA = null;
		public static char[] SECTION3_DATA = null;
		public static char[] SECTION4_DATA = null;
		public static char[] SECTION5_DATA = null;
		/// <summary>
		/// Each section gets one string, copied from TYPE_CASE01 at the same index.
		/// </summary>
		public static string SECTION0_CASE = "";
		public static string SECTION1_CASE = "";
		public static string SECTION2_CASE = "";
		public static string SECTION3_CASE = "";
		public static string SECTION4_CASE = "";
		public static string SECTION5_CASE = "";
		//************************************************************************************
		// アプリケーション:01 ウィンドプロファイラ
		// BUFR宣言
		public static string APP_NAME_01 = "ウィンドプロファイラデータ(BUFR)抽出変換ソフトウェア Professional (USB)";
		public static string PROGRAM_NAME_01 = "WINPROBUFR";
		public static string RSIRIALGROUP_01 = "F212";
		public static string[] DEF_FILE_TYPE_01 = new string[] {
			"BIN",
			"SEND"
		};
		public static string[] DEF_TIMESELECT_TYPE_01 = new string[] {
			"ブロック番号単位出力",
			"地点番号単位出力",
			"緯度経度単位出力"
		};
		public static string APP_VER_01 = "Ver.3.02 (USB)";
		public static string APP_ETCTITLE_01 = "Copyright 1996-2018 @ Example Co.,Ltd.";
		public static string TYPE_NAME01 = "ウィンドプロファイラ";
		/// <summary>
		/// Indexed by section number. Entry 2 is empty, so SECTION2_DATA becomes a zero-length
		/// array rather than null.
		/// </summary>
		public static string[] TYPE_BYTES01 = new string[] {
			"441",
			"31221111111211111",
			"",
			"3121222222222222222222222222",
			"412211111211411411421111114111414888",
			"4"
		};
		public static string[] TYPE_CASE01 = new string[] {
			"A",
			"A",
			"A",
			"A",
			"A",
			"A"
		};
		/// <summary>
		/// Clears the header fields before switching. RSIRIAL_GROUP goes back to "F200", and
		/// DEF_FILE_TYPE and DEF_TIMESELECT_TYPE are not reset, so an unknown type leaves them as
		/// they were.
		/// </summary>
		public static bool Select_Application_Type(int aAppType)
		{
			bool tRtn = false;
			BUFR_PROGTYPE_NUMBER = aAppType;
			BUFR_PROGTYPE_ERROR = 0;
			APP_NAME = "";
			APP_VER = "";
			APP_ETCTITLE = "";
			PROGRAM_NAME = "";
			RSIRIAL_GROUP = "F200";
			FILE_TYPE_NAME = "";
			SECTION0_DATA = null;
			SECTION1_DATA = null;
			SECTION2_DATA = null;
			SECTION3_DATA = null;
			SECTION4_DATA = null;
			SECTION5_DATA = null;
			SECTION0_CASE = "";
			SECTION1_CASE = "";
			SECTION2_CASE = "";
			SECTION3_CASE = "";
			SECTION4_CASE = "";
			SECTION5_CASE = "";

			switch(BUFR_PROGTYPE_NUMBER)
			{
				//Jpn   処理プログラム種別=ウィンドプロファイラ EL=1,
				case 1:
					APP_NAME = APP_NAME_01; // 名称 ソフトウェア名称と
					APP_VER = APP_VER_01; // バージョン情報
					APP_ETCTITLE = APP_ETCTITLE_01; // 備考 著作権等
					PROGRAM_NAME = PROGRAM_NAME_01; // プログラム名称
					RSIRIAL_GROUP = RSIRIALGROUP_01; // ライセンスグループ
					DEF_FILE_TYPE = DEF_FILE_TYPE_01; // 出力ファイル種別
					DEF_TIMESELECT_TYPE = DEF_TIMESELECT_TYPE_01;
					tRtn = true;
					break;
				default:
					// Returns early with the name and version fields left empty.
					BUFR_PROGTYPE_ERROR = -9000; //Jpn    処理プログラム番号　エラー 
					return false;
			} //(BUFR_PROGTYPE_NUMBER)

			return tRtn;

		} //(aAppType As Integer) As Boolean

		/// <summary>
		/// The result depends on BUFR_PROGTYPE_NUMBER from the last Select_Application_Type call.
		/// </summary>
		public static bool Select_BUFR_DataType(string aFilename)
		{
			bool tRtn = false;
			BUFR_DATATYPE_ERROR = 0;
			FILE_TYPE_NAME = "";
			SECTION0_DATA = null;
			SECTION1_DATA = null;
			SECTION2_DATA = null;
			SECTION3_DATA = null;
			SECTION4_DATA = null;
			SECTION5_DATA = null;
			SECTION0_CASE = "";
			SECTION1_CASE = "";
			SECTION2_CASE = "";
			SECTION3_CASE = "";
			SECTION4_CASE = "";
			SECTION5_CASE = "";

			//Jpn   処理プログラム種別=ウィンドプロファイラ EL=1,
			switch(BUFR_PROGTYPE_NUMBER)
			{
				case 1:
					BUFR_DATATYPE_NUMBER = 0;
					// These are case-sensitive substring tests. "IUPC" may appear anywhere, but
					// "_RJTD_" and ".send" must not start at index 0. Example:
					// "A_IUPC41_RJTD_010000.send" finds "_RJTD_" at 8, so the type becomes 1,
					// while a name ending in ".SEND" does not match.
					if(aFilename.IndexOf("IUPC") >= 0)
					{
						if(aFilename.IndexOf("_RJTD_") > 0)
						{
							if(aFilename.IndexOf(".send") > 0)
							{
								BUFR_DATATYPE_NUMBER = 1;
							}
						}
					}

					// A rejected name still gets type 1, so the tables load and the method returns
					// true with the error field at -9000.
					if(BUFR_DATATYPE_NUMBER == 0)
					{
						BUFR_DATATYPE_ERROR = -9000;
						BUFR_DATATYPE_NUMBER = 1;
					}
					break;
				default:
					// The section tables stay null and the method returns false.
					BUFR_DATATYPE_ERROR = -9000; // データ種別 未定義
					BUFR_DATATYPE_NUMBER = 0;
					return false;
			} //(BUFR_PROGTYPE_NUMBER)

			// Only case 1 can be reached after the application switch. The default case covers any
			// other value.
			switch(BUFR_DATATYPE_NUMBER)
			{
				case 1: // ウィンドプロファイラ
					FILE_TYPE_NAME = TYPE_NAME01;
					// ToCharArray gives a new array, so changing a SECTION array leaves
					// TYPE_BYTES01 unchanged.
					SECTION0_DATA = TYPE_BYTES01[0].ToCharArray();
					SECTION1_DATA = TYPE_BYTES01[1].ToCharArray();
					SECTION2_DATA = TYPE_BYTES01[2].ToCharArray();
					SECTION3_DATA = TYPE_BYTES01[3].ToCharArray();
					SECTION4_DATA = TYPE_BYTES01[4].ToCharArray();
					SECTION5_DATA = TYPE_BYTES01[5].ToCharArray();
					SECTION0_CASE = TYPE_CASE01[0];
					SECTION1_CASE = TYPE_CASE01[1];
					SECTION2_CASE = TYPE_CASE01[2];
					SECTION3_CASE = TYPE_CASE01[3];
					SECTION4_CASE = TYPE_CASE01[4];
					SECTION5_CASE = TYPE_CASE01[5];
					tRtn = true;
					break;

				default:
					BUFR_DATATYPE_ERROR = -9000;
					BUFR_DATATYPE_NUMBER = 0;
					tRtn = false;
					break;
			} //(BUFR_DATATYPE_NUMBER)

			return tRtn;
		} //(aFilename As String) As Boolean
	} //clsBUFRDataType
} //namespace BUFRTools
