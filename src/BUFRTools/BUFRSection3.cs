/*
 * Reads section 3 of a BUFR message from a file stream into public static fields and, when logging
 * is on, writes them to the shared log text; the file also holds a small expression evaluator.
 * Read_Section3 dispatches on clsBUFRDataType.SECTION3_CASE, and only case "A" reads anything,
 * taking fields strictly in stream order, so each call advances the stream past the section.
 * Because every result is static, each read overwrites the values of the previous message.
 * clsMathCalc evaluates an infix formula for a given x in two passes that share one static stack:
 * postfijo turns the text into postfix tokens, then evaluacion computes them.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BUFRTools {
	[ComVisible(false)]
	internal class BUFRSection3 {
		public static int DEF_SESSION = 3;
		public static int ERROR_CODE = 0;
		public static int DATA_1_3 = 0;
		public static int ReservedOctet = 0;
		public static int DATA_5_6 = 0;
		public static int DataFlags = 0;
		public static string DATA_8_9;
		public static string DATA_10_11;
		public static string DATA_12_13;
		public static string DATA_14_15;
		public static string DATA_16_17;
		public static string DATA_18_19;
		public static string DATA_20_21;
		public static string DATA_22_23;
		public static string DATA_24_25;
		public static string DATA_26_27;
		public static string DATA_28_29;
		public static string DATA_30_31;
		public static string DATA_32_33;
		public static string DATA_34_35;
		public static string DATA_36_37;
		public static string DATA_38_39;
		public static string DATA_40_41;
		public static string DATA_42_43;
		public static string DATA_44_45;
		public static string DATA_46_47;
		public static string DATA_48_49;
		public static string DATA_50_51;
		public static string DATA_52_53;
		public static string DATA_54_55;
		public static int Octets56 = 0;//Optional
		/// <summary>
		/// Set by Read_Section3_A to the number of two-octet descriptor fields, DATA_8_9 through
		/// DATA_54_55: (55 - 8 + 1) / 2 = 24.
		/// </summary>
		public static int CategorysCounts = 0;
		/// <summary>
		/// Returns false for any case value other than "A", after logging that value; the stream is
		/// not read in that case.
		/// </summary>
		public static bool Read_Section3(FileStream raf) {
			bool flag = false;
			string SECTION3_CASE = clsBUFRDataType.SECTION3_CASE;

			switch (SECTION3_CASE) {
				case "A":
					flag = Read_Section3_A(raf);
					break;

				default:
					clsBUFRControl.BUFRLOG_DATA.Append("[ SECTION 3 ] CASE ERROR :" + clsBUFRDataType.SECTION3_CASE);
					clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
					break;
			}

			return flag;
		}
		/// <summary>
		/// Maps a grid template number to a display name; any unlisted number is appended with no
		/// separator, so 5 gives "Unknown projection5".
		/// </summary>
		private static string getGridName(int gdtn) {
			switch (gdtn) {
				case 0: return "Latitude/Longitude";
				case 1: return "Rotated Latitude/Longitude";
				case 2: return "Stretched Latitude/Longitude";
				case 3: return "iStretched and Rotated Latitude/Longitude";
				case 6: return "半径が6.371 kmの球体と家庭した地球";
				case 10: return "Mercator";
				case 20: return "Polar stereographic";
				case 30: return "Lambert Conformal";
				case 31: return "Albers Equal Area";
				case 40: return "Gaussian latitude/longitude";
				case 41: return "Rotated Gaussian Latitude/longitude";
				case 42: return "Stretched Gaussian Latitude/longitude";
				case 43: return "Stretched and Rotated Gaussian Latitude/longitude";
				case 50: return "Spherical harmonic coefficients";
				case 51: return "Rotated Spherical harmonic coefficients";
				case 52: return "Stretched Spherical harmonic coefficients";
				case 53: return "Stretched and Rotated Spherical harmonic coefficients";
				case 90: return "Space View Perspective or Orthographic";
				case 100: return "Triangular Grid Based on an Icosahedron";
				case 110: return "Equatorial Azimuthal Equidistant";
				case 120: return "Azimuth-Range";
				default: return "Unknown projection" + gdtn;
			}
		}
		/// <summary>
		/// Each read advances the stream, so the field order below is the section layout;
		/// reordering any line shifts every later field. There is no catch here, so a failing read
		/// propagates to the caller, and the method otherwise returns true.
		/// </summary>
		public static bool Read_Section3_A(FileStream raf) {
			bool flag = false;
			clsBUFRControl.BUFRLOG_DATA.Append("[ SECTION 3 ]");
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);

			// The four header values come first: DATA_1_3 is later compared with 56 to decide
			// whether one more octet belongs to the section.
			DATA_1_3 = BUFRNumbers.int3(raf);
			ReservedOctet = BUFRNumbers.int1(raf);
			DATA_5_6 = BUFRNumbers.int2(raf);
			DataFlags = BUFRNumbers.int1(raf);
			// Each descriptor takes two octets and is kept as the string Read_F_X_Y builds, not as
			// a number.
			DATA_8_9 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_10_11 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_12_13 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_14_15 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_16_17 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_18_19 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_20_21 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_22_23 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_24_25 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_26_27 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_28_29 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_30_31 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_32_33 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_34_35 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_36_37 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_38_39 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_40_41 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_42_43 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_44_45 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_46_47 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_48_49 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_50_51 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_52_53 = BUFRNumbers.Read_F_X_Y(raf, 2);
			DATA_54_55 = BUFRNumbers.Read_F_X_Y(raf, 2);
			// The count is fixed at 24 whatever value DATA_1_3 holds.
			CategorysCounts = 24;
			// The padding octet 56 is read only when octets 1 to 3 hold exactly 56; for any
			// other value the stream stays at octet 56.
			if (DATA_1_3 == 56) {
				Octets56 = BUFRNumbers.int1(raf);
			}
			// The log text is only built when BUFRLOG_FLAG is set; the fields are filled either
			// way.
			if (clsBUFRControl.BUFRLOG_FLAG) Output_Section3_A_LogFile();
			flag = true;
			return flag;
		}
		/// <summary>
		/// Writes one line per field, labelled with its octet range, in the same order as the read.
		/// </summary>
		public static void Output_Section3_A_LogFile() {
			clsBUFRControl.BUFRLOG_DATA.AppendFormat("  1 --   3: {0}", DATA_1_3);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat("      4    : {0}", ReservedOctet);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat("  5 --   6: {0}", DATA_5_6);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat("      7    : {0}", DataFlags);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat("  8 --   9: {0}", DATA_8_9);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 10 --  11: {0}", DATA_10_11);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 12 --  13: {0}", DATA_12_13);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 14 --  15: {0}", DATA_14_15);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 16 --  17: {0}", DATA_16_17);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 18 --  19: {0}", DATA_18_19);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 20 --  21: {0}", DATA_20_21);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 22 --  23: {0}", DATA_22_23);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 24 --  25: {0}", DATA_24_25);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 26 --  27: {0}", DATA_26_27);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 28 --  29: {0}", DATA_28_29);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 30 --  31: {0}", DATA_30_31);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 32 --  33: {0}", DATA_32_33);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 34 --  35: {0}", DATA_34_35);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 36 --  37: {0}", DATA_36_37);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 38 --  39: {0}", DATA_38_39);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 40 --  41: {0}", DATA_40_41);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 42 --  43: {0}", DATA_42_43);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 44 --  45: {0}", DATA_44_45);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 46 --  47: {0}", DATA_46_47);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 48 --  49: {0}", DATA_48_49);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 50 --  51: {0}", DATA_50_51);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 52 --  53: {0}", DATA_52_53);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			clsBUFRControl.BUFRLOG_DATA.AppendFormat(" 54 --  55: {0}", DATA_54_55);
			clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			// Uses the same test as the read, so an Octets56 value left over from an earlier
			// message is not printed when this section has no octet 56.
			if (DATA_1_3 == 56) {
				clsBUFRControl.BUFRLOG_DATA.AppendFormat("     56    : {0}", Octets56);
				clsBUFRControl.BUFRLOG_DATA.Append(Environment.NewLine);
			}
		}
	}
	[ComVisible(false)]
	public class clsMathCalc {
		/// <summary>
		/// Shared by evaluacion and postfijo; evaluacion creates a fresh stack before calling
		/// postfijo, which pushes to it without creating one.
		/// </summary>
		private static System.Collections.Stack pStack = null;
		/// <summary>
		/// Example for "2*x+1" with x = 3: postfijo gives 2 x * 1 +, the "*" step pushes 6, the "+"
		/// step pushes 7, and 7 is returned. Any exception, such as popping an empty stack, returns
		/// 0, so "-2" (a minus with one operand) yields 0, indistinguishable from a real zero.
		/// </summary>
		public static double evaluacion(String aMathStr, double x) {
			int i;
			String aux, aux2;
			double aux3, aux4;
			String[] s;
			String s1;
			double res;
			try {
				pStack = new System.Collections.Stack();
				s = postfijo(aMathStr);
				res = 0;
				i = 0;
				while (i < s.Length) {
					// postfijo returns a fixed 20-slot array, and the first null slot marks the
					// end of the tokens.
					if (s[i] == null) break;
					s1 = s[i].ToString();
					if (operador(s1)) {
						// The right operand is popped first into aux, then the left into aux2, so
						// "5-2" in postfix 5 2 - computes aux4 - aux3 = 5 - 2 = 3.
						if (s1 == "+" || s1 == "-" || s1 == "*" || s1 == "/" || s1 == "^") {
							aux = pStack.Pop().ToString();
							aux2 = pStack.Pop().ToString();
							aux3 = 0;
							aux4 = 0;
							if (aux == "x" || aux == "X") {
								aux3 = x;
							} else {
								aux3 = Convert.ToDouble(aux);
							}
							if (aux2 == "x" || aux2 == "X") {
								aux4 = x;
							} else {
								aux4 = Convert.ToDouble(aux2);
							}
							switch (s1) {
								case "+": res = aux4 + aux3; pStack.Push(res); break;
								case "-": res = aux4 - aux3; pStack.Push(res); break;
								case "*": res = aux4 * aux3; pStack.Push(res); break;
								case "/": res = aux4 / aux3; pStack.Push(res); break;
								case "^": res = Math.Pow(aux4, aux3); pStack.Push(res); break;
							}
						} else {
							// Pi takes no operand; it only pushes the constant.
							if (s1 == "Pi" || s1 == "PI") {
								pStack.Push(3.141592653589793);
							} else {
								// Named functions pop one operand; Log is the natural logarithm
								// because Math.Log with one argument is base e.
								aux2 = pStack.Pop().ToString();
								aux4 = 0;
								if (aux2 == "x" || aux2 == "X") {
									aux4 = x;
								} else {
									aux4 = Convert.ToDouble(aux2);
								}
								switch (s1) {
									case "Tan": res = Math.Tan(aux4); pStack.Push(res); break;
									case "TAN": res = Math.Tan(aux4); pStack.Push(res); break;
									case "Cos": res = Math.Cos(aux4); pStack.Push(res); break;
									case "COS": res = Math.Cos(aux4); pStack.Push(res); break;
									case "Sin": res = Math.Sin(aux4); pStack.Push(res); break;
									case "SIN": res = Math.Sin(aux4); pStack.Push(res); break;
									case "Log": res = Math.Log(aux4); pStack.Push(res); break;
									case "LOG": res = Math.Log(aux4); pStack.Push(res); break;
									case "Sqrt": res = Math.Sqrt(aux4); pStack.Push(res); break;
									case "SQRT": res = Math.Sqrt(aux4); pStack.Push(res); break;
									case "Exp": res = Math.Exp(aux4); pStack.Push(res); break;
									case "EXP": res = Math.Exp(aux4); pStack.Push(res); break;
								}
							}
						}
					} else {
						// Operands stay strings on the stack, and "x" is replaced by the argument
						// only when popped; computed results are pushed as doubles and converted
						// back through ToString.
						pStack.Push(s1);
					}
					i = (i + 1);
				}
				// The result is whatever is on top after all tokens; anything below it is ignored.
				aux = pStack.Pop().ToString();
				if (aux == "x" || aux == "X") {
					res = x;
				} else {
					res = Convert.ToDouble(aux);
				}
				return res;
			} catch (Exception) {
				return 0;
			}
		}
		/// <summary>
		/// Operator-precedence conversion to postfix using pStack as the operator stack; more than
		/// 20 output tokens throws on the array, which evaluacion turns into 0.
		/// </summary>
		private static String[] postfijo(String ecuacion) {
			String[] s = new String[20];
			int i, j, p, x;
			String c;
			String a = "";
			j = ecuacion.Length;
			p = 0;
			for (i = 0; i <= j - 1; i++) {
				c = ecuacion[i].ToString();
				int it3 = 0;
				int it = 0;
				// Digits and dots are gathered into one token; for "x" the gathering loop takes
				// nothing (it3 stays 0) and the letter is stored as its own token.
				if (Char.IsDigit(c, 0) || c == "x" || c == "X") {
					x = (i);
					if (x < j) {
						while (Char.IsDigit(ecuacion, x) || ecuacion[x].ToString() == ".") {
							s[p] = s[p] + ecuacion[x].ToString();
							x = (x + 1);
							it3 = it3 + 1;
							if (x == j) break;
						}
					}
					if (it3 > 0) {
						p = (p + 1);
						// Steps back to the last digit so the for loop's increment resumes on the
						// first character after the number.
						x = (x - 1);
					}
					if (c == "x" || c == "X") {
						s[p] = c;
						p = (p + 1);
					}
					i = x;
				} else {
					if (c == "(") {
						pStack.Push(c);
					} else if (c == ")") {
						while (pStack.Peek().ToString() != "(") {
							s[p] = pStack.Pop().ToString();
							p = (p + 1);
						}
						pStack.Pop();
					} else if (c == "-" || c == "+" || c == "*" || c == "/" || c == "T" || c == "S" || c == "C" || c == "L" || c == "^" || c == "E" || c == "P") {
						x = (i);
						a = "";
						// Pi stops after two letters so that a following letter is not merged into
						// it.
						while (Char.IsLetter(ecuacion, x)) {
							a += ecuacion[x].ToString();
							x = (x + 1);
							it = (it + 1);
							if (a == "Pi" || a == "PI") break;
						}
						// A function name is pushed straight onto the operator stack without
						// popping anything, and x is moved back to its last letter.
						if (it > 0) {
							pStack.Push(a);
							x = (x - 1);
						}
						i = x;
						// it is 0 only for symbol operators. Pops while the top has equal or
						// higher priority, so equal operators group left: "2^3^2" becomes 2 3 ^ 2
						// ^ and evaluates to 64.
						if (it == 0) {
							while (pStack.Count > 0 && pStack.Peek().ToString() != "(" && !(prioridad(pStack.Peek().ToString()) < prioridad(c))) {
								s[p] = pStack.Pop().ToString();
								p = (p + 1);
								it = (it + 1);
							}
							pStack.Push(c);
						}
					}
				}
			}
			// Operators still on the stack follow the last operand in reverse push order.
			while (pStack.Count > 0) {
				s[p] = pStack.Pop().ToString();
				p = (p + 1);
			}
			return s;
		}
		/// <summary>
		/// "(" and unlisted names get -1, lower than every operator, so they are never popped by
		/// priority; functions and Pi get 3 and are popped by any symbol operator that follows
		/// them.
		/// </summary>
		private static int prioridad(string c) {
			if (c == "+" || c == "-") return 0;
			if (c == "*" || c == "/") return 1;
			if (c == "^") return 2;
			if (c == "Log" || c == "Sin" || c == "Cos" || c == "Tan" || c == "Exp") return 3;
			if (c == "LOG" || c == "SIN" || c == "COS" || c == "TAN" || c == "EXP") return 3;
			if (c == "Pi" || c == "PI") return 3;
			return -1;
		}
		/// <summary>
		/// Any token not starting with a digit, x or X counts as an operator; the letter test
		/// returns the same result as the fall-through.
		/// </summary>
		private static bool operador(String o) {
			if (Char.IsDigit(o, 0) || o == "x" || o == "X") return false;
			if (Char.IsLetter(o, 0)) return true;
			return true;
		}
	}
}
