/*
 * Holds one variable value for the block program, which is an integer, a real or a string, and
 * implements its arithmetic, comparison and conversions. The current kind lives in varType, and
 * only the matching field among varInt, varDbl and varStr holds the live value. The setters switch
 * the kind without clearing the other fields. The static calc methods dispatch on the kinds of
 * both operands and return a new CLVar, leaving their inputs unchanged. Errors are reported by
 * throwing CLException with a resource key. Numeric conversions parse string values on demand, so
 * a string holding digits can still be compared as a number.
 */
using System;

namespace ProgrammingBlock {

	/// <summary>
	/// 変数データクラス
	/// </summary>
	public class CLVar {
		/// <summary>変数型</summary>
		private ENVarType varType;
		/// <summary>変数値(Int)</summary>
		private long varInt;
		/// <summary>変数値(Dbl)</summary>
		private double varDbl;
		/// <summary>変数値(Str)</summary>
		private string varStr;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CLVar() {
			// The default state is Int 0 with the other fields zeroed and the string set to "", so
			// getStr on a fresh value returns an empty string rather than null.
			clearVar();
		}

		/// <summary>
		/// コンストラクタ(整数)
		/// </summary>
		/// <param name="i">整数値</param>
		public CLVar(long i) {
			// Only the type and the integer field are set, so the unused fields keep their C#
			// defaults (0.0 and null), unlike in the parameterless constructor.
			setVar(i);
		}

		/// <summary>
		/// コンストラクタ(実数)
		/// </summary>
		/// <param name="d">実数値</param>
		public CLVar(double d) {
			setVar(d);
		}

		/// <summary>
		/// コンストラクタ(文字列)
		/// </summary>
		/// <param name="s">文字列</param>
		public CLVar(string s) {
			setVar(s);
		}

		/// <summary>
		/// コンストラクタ(CLVar)
		/// </summary>
		public CLVar(CLVar var) {
			// All four fields are copied, including the inactive ones, so the copy matches the
			// source even when read through a getter for another kind.
			copy(var);
		}

		/// <summary>
		/// 変数クリア
		/// </summary>
		public void clearVar() {
			varType = ENVarType.Int;
			varInt = 0;
			varDbl = 0.0;
			varStr = "";
		}

		/// <summary>
		/// 整数値セット
		/// </summary>
		/// <param name="i">整数値</param>
		public void setVar(long i) {
			// The real and string fields keep their earlier contents, so getDbl or getStr called
			// after this returns old values; check getVarType first.
			varType = ENVarType.Int;
			varInt = i;
		}

		/// <summary>
		/// 実数値セット
		/// </summary>
		/// <param name="d">実数値</param>
		public void setVar(double d) {
			varType = ENVarType.Dbl;
			varDbl = d;
		}

		/// <summary>
		/// 文字列セット
		/// </summary>
		/// <param name="s">文字列</param>
		public void setVar(string s) {
			varType = ENVarType.Str;
			varStr = s;
		}

		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="var">コピー元</param>
		public void copy(CLVar var) {
			// Strings are immutable, so sharing varStr with the source has no observable effect.
			varType = var.varType;
			varInt = var.varInt;
			varDbl = var.varDbl;
			varStr = var.varStr;
		}

		/// <summary>
		/// 型取得
		/// </summary>
		/// <returns>変数型</returns>
		public ENVarType getVarType() {
			return varType;
		}

		/// <summary>
		/// 整数値取得
		/// </summary>
		/// <returns>変数値</returns>
		public long getInt() {
			return varInt;
		}

		/// <summary>
		/// 実数値取得
		/// </summary>
		/// <returns>変数値</returns>
		public double getDbl() {
			return varDbl;
		}

		/// <summary>
		/// 文字列取得
		/// </summary>
		/// <returns>変数値</returns>
		public string getStr() {
			return varStr;
		}

		/// <summary>
		/// 文字列からCLVarの生成
		/// </summary>
		/// <param name="str">文字列</param>
		/// <returns>生成したCLVar</returns>
		public static CLVar getVarFromStr(string str) {
			// The order of the parses decides the kind: "12" becomes Int 12, "1.5" fails the long
			// parse and becomes Dbl 1.5, and "abc" fails both and stays Str. Both parses use the
			// current culture's number format.
			long intVal;
			//整数判定
			if (long.TryParse(str, out intVal)) {
				return new CLVar(intVal);
			}

			//実数判定
			double dblVal;
			if (double.TryParse(str, out dblVal)) {
				return new CLVar(dblVal);
			}

			//文字列
			return new CLVar(str);
		}

		/// <summary>
		/// 数式 "足し算"
		/// </summary>
		/// <param name="var1">変数値1</param>
		/// <param name="var2">変数値2</param>
		/// <returns>変数値1 + 変数値2</returns>
		public static CLVar calcAddition(CLVar var1, CLVar var2) {
			// Any pair that includes a string concatenates, using ToString for the numeric side,
			// so 1 + "a" gives Str "1a". Int + Int stays Int, and any real operand makes the
			// result Dbl, so 1 + 0.5 gives 1.5.
			switch (var1.varType) {
			case ENVarType.Int:
				switch (var2.varType) {
				case ENVarType.Int: return new CLVar(var1.getInt() + var2.getInt());
				case ENVarType.Dbl: return new CLVar(var1.getInt() + var2.getDbl());
				case ENVarType.Str: return new CLVar(var1.ToString() + var2.getStr()); }
				break;
			case ENVarType.Dbl:
				switch (var2.varType) {
				case ENVarType.Int: return new CLVar(var1.getDbl() + var2.getInt());
				case ENVarType.Dbl: return new CLVar(var1.getDbl() + var2.getDbl());
				case ENVarType.Str: return new CLVar(var1.ToString() + var2.getStr()); }
				break;
			case ENVarType.Str:
				switch (var2.varType) {
				case ENVarType.Int: return new CLVar(var1.getStr() + var2.ToString());
				case ENVarType.Dbl: return new CLVar(var1.getStr() + var2.ToString());
				case ENVarType.Str: return new CLVar(var1.getStr() + var2.getStr()); }
				break;
			}
			// This is reached only when a varType matches none of the cases, and the result is
			// then Int 0.
			return new CLVar();
		}

		/// <summary>
		/// 数式 "引き算"
		/// </summary>
		/// <param name="var1">変数値1</param>
		/// <param name="var2">変数値2</param>
		/// <returns>変数値1 - 変数値2</returns>
		public static CLVar calcSubtract(CLVar var1, CLVar var2) {
			// Subtraction is addition of the negated right operand. A string on the right
			// therefore throws R1002_StringMinus from getMinus, while a string on the left
			// concatenates: "a" - 1 becomes "a" + (-1), which is "a-1".
			return calcAddition(var1, var2.getMinus());
		}

		/// <summary>
		/// 数式 "掛け算"
		/// </summary>
		/// <param name="var1">変数値1</param>
		/// <param name="var2">変数値2</param>
		/// <returns>変数値1 * 変数値2</returns>
		public static CLVar calcMultiply(CLVar var1, CLVar var2) {
			// With a string, only Int times Str (in either order) is allowed, and it repeats the
			// text: 3 * "ab" gives "ababab". Real times string and string times string throw
			// R1003_StringCalc.
			switch (var1.varType) {
			case ENVarType.Int:
				switch (var2.varType) {
				case ENVarType.Int: return new CLVar(var1.getInt() * var2.getInt());
				case ENVarType.Dbl: return new CLVar(var1.getInt() * var2.getDbl());
				case ENVarType.Str: return new CLVar(multiplyString(var2.getStr(), var1.getInt())); }
				break;
			case ENVarType.Dbl:
				switch (var2.varType) {
				case ENVarType.Int: return new CLVar(var1.getDbl() * var2.getInt());
				case ENVarType.Dbl: return new CLVar(var1.getDbl() * var2.getDbl());
				case ENVarType.Str: throw new CLException("R1003_StringCalc"); }
				break;
			case ENVarType.Str:
				switch (var2.varType) {
				case ENVarType.Int: return new CLVar(multiplyString(var1.getStr(), var2.getInt()));
				case ENVarType.Dbl: throw new CLException("R1003_StringCalc");
				case ENVarType.Str: throw new CLException("R1003_StringCalc"); }
				break;
			}
			return new CLVar();
		}

		/// <summary>
		/// 文字列倍化
		/// </summary>
		/// <param name="str">文字</param>
		/// <param name="intVal">個数</param>
		/// <returns>文字列の結果</returns>
		public static string multiplyString(string str, long intVal) {
			// A count of zero yields the empty string, and a negative count is rejected rather
			// than treated as zero.
			if (intVal < 0) {
				throw new CLException("R1009_StringMultiMinus");
			}
			string ret = "";
			for (int i = 0; i < intVal; i++) {
				ret += str;
			}
			return ret;
		}

		/// <summary>
		/// 数式 "割り算"
		/// </summary>
		/// <param name="var1">変数値1</param>
		/// <param name="var2">変数値2</param>
		/// <returns>変数値1 / 変数値2</returns>
		public static CLVar calcDevide(CLVar var1, CLVar var2) {
			// Int / Int converts the dividend to double first, so 7 / 2 gives Dbl 3.5 rather than
			// 3, and every successful division yields Dbl. A zero divisor of either kind throws
			// R1007_ZeroDevide before dividing, and any string operand throws R1003_StringCalc.
			switch (var1.varType) {
			case ENVarType.Int:
				switch (var2.varType) {
				case ENVarType.Int:
					if (var2.getInt() == 0) { throw new CLException("R1007_ZeroDevide"); }
					return new CLVar(Convert.ToDouble(var1.getInt()) / var2.getInt());
				case ENVarType.Dbl:
					if (var2.getDbl() == 0) { throw new CLException("R1007_ZeroDevide"); }
					return new CLVar(var1.getInt() / var2.getDbl());
				case ENVarType.Str: throw new CLException("R1003_StringCalc"); }
				break;
			case ENVarType.Dbl:
				switch (var2.varType) {
				case ENVarType.Int:
					if (var2.getInt() == 0) { throw new CLException("R1007_ZeroDevide"); }
					return new CLVar(var1.varDbl / var2.getInt());
				case ENVarType.Dbl:
					if (var2.getDbl() == 0) { throw new CLException("R1007_ZeroDevide"); }
					return new CLVar(var1.varDbl / var2.getDbl());
				case ENVarType.Str: throw new CLException("R1003_StringCalc"); }
				break;
			case ENVarType.Str:
				switch (var2.varType) {
				case ENVarType.Int: throw new CLException("R1003_StringCalc");
				case ENVarType.Dbl: throw new CLException("R1003_StringCalc");
				case ENVarType.Str: throw new CLException("R1003_StringCalc"); }
				break;
			}
			return new CLVar();
		}

		/// <summary>
		/// 数式 "余剰"
		/// </summary>
		/// <param name="var1">変数値1</param>
		/// <param name="var2">変数値2</param>
		/// <returns>変数値1 % 変数値2</returns>
		public static CLVar calcModulo(CLVar var1, CLVar var2) {
			// Int % Int stays integral (7 % 3 gives 1), while a real on either side yields Dbl. As
			// with the C# % operator, the sign follows the dividend, so -7 % 3 gives -1. A zero
			// divisor throws R1008_ZeroDevideModulo.
			switch (var1.varType) {
			case ENVarType.Int:
				switch (var2.varType) {
				case ENVarType.Int:
					if (var2.getInt() == 0) { throw new CLException("R1008_ZeroDevideModulo"); }
					return new CLVar(var1.getInt() % var2.getInt());
				case ENVarType.Dbl:
					if (var2.getDbl() == 0) { throw new CLException("R1008_ZeroDevideModulo"); }
					return new CLVar(var1.getInt() % var2.getDbl());
				case ENVarType.Str: throw new CLException("R1003_StringCalc"); }
				break;
			case ENVarType.Dbl:
				switch (var2.varType) {
				case ENVarType.Int:
					if (var2.getInt() == 0) { throw new CLException("R1008_ZeroDevideModulo"); }
					return new CLVar(var1.getDbl() % var2.getInt());
				case ENVarType.Dbl:
					if (var2.getDbl() == 0) { throw new CLException("R1008_ZeroDevideModulo"); }
					return new CLVar(var1.getDbl() % var2.getDbl());
				case ENVarType.Str: throw new CLException("R1003_StringCalc"); }
				break;
			case ENVarType.Str:
				switch (var2.varType) {
				case ENVarType.Int: throw new CLException("R1003_StringCalc");
				case ENVarType.Dbl: throw new CLException("R1003_StringCalc");
				case ENVarType.Str: throw new CLException("R1003_StringCalc"); }
				break;
			}
			return new CLVar();
		}

		/// <summary>
		/// 数式 "べき乗"
		/// </summary>
		/// <param name="var1">変数値1</param>
		/// <param name="var2">変数値2</param>
		/// <returns>変数値1 を 変数値2 乗したもの</returns>
		public static CLVar calcPower(CLVar var1, CLVar var2) {
			switch (var1.varType) {
			case ENVarType.Int:
				switch (var2.varType) {
				case ENVarType.Int: return new CLVar(Math.Pow(var1.ToDouble(), var2.ToDouble()));
				case ENVarType.Dbl: return new CLVar(Math.Pow(var1.ToDouble(), var2.ToDouble()));
				case ENVarType.Str: throw new CLException("R1003_StringCalc"); }
				break;
			case ENVarType.Dbl:
				switch (var2.varType) {
				case ENVarType.Int: return new CLVar(Math.Pow(var1.ToDouble(), var2.ToDouble()));
				case ENVarType.Dbl: return new CLVar(Math.Pow(var1.ToDouble(), var2.ToDouble()));
				case ENVarType.Str: throw new CLException("R1003_StringCalc"); }
				break;
			case ENVarType.Str:
				switch (var2.varType) {
				case ENVarType.Int: throw new CLException("R1003_StringCalc");
				case ENVarType.Dbl: throw new CLException("R1003_StringCalc");
				case ENVarType.Str: throw new CLException("R1003_StringCalc"); }
				break;
			}
			return new CLVar();
		}

		/// <summary>
		/// 数式 "平方根"
		/// </summary>
		/// <param name="var">変数値</param>
		/// <returns>変数値の平方根</returns>
		public static CLVar calcSqrt(CLVar var) {
			switch (var.varType) {
			case ENVarType.Int:
				// Negative input is rejected before Math.Sqrt is called, because Math.Sqrt would
				// return NaN for it.
				if (var.ToDouble() < 0) { throw new CLException("R1010_SqrtMinus"); }
				return new CLVar(Math.Sqrt(var.ToDouble()));
			case ENVarType.Dbl:
				if (var.ToDouble() < 0) { throw new CLException("R1010_SqrtMinus"); }
				return new CLVar(Math.Sqrt(var.ToDouble()));
			case ENVarType.Str: throw new CLException("R1003_StringCalc");
			}
			return new CLVar();
		}

		/// <summary>
		/// 数値比較
		/// </summary>
		/// <param name="var">比較変数</param>
		/// <returns>比較結果</returns>
		public ENVarCompare compare(CLVar var) {
			switch (varType) {
			case ENVarType.Int:
				switch (var.varType) {
				case ENVarType.Int: return compareSub(ToLong(), var.ToLong());
				case ENVarType.Dbl: return compareSub(ToDouble(), var.ToDouble());
				case ENVarType.Str: return compareSub(ToDouble(), var.ToDouble());
				}
				break;
			case ENVarType.Dbl:
				switch (var.varType) {
				case ENVarType.Int: return compareSub(ToDouble(), var.ToDouble());
				case ENVarType.Dbl: return compareSub(ToDouble(), var.ToDouble());
				case ENVarType.Str: return compareSub(ToDouble(), var.ToDouble());
				}
				break;
			case ENVarType.Str:
				switch (var.varType) {
				case ENVarType.Int: return compareSub(ToDouble(), var.ToDouble());
				case ENVarType.Dbl: return compareSub(ToDouble(), var.ToDouble());
				case ENVarType.Str: return compareSub(ToDouble(), var.ToDouble());
				}
				break;
			}
			return ENVarCompare.error;
		}

		/// <summary>
		/// 数値比較
		/// </summary>
		/// <param name="val1">比較用数値1</param>
		/// <param name="val2">比較用数値2</param>
		/// <returns>比較結果</returns>
		private ENVarCompare compareSub(long val1, long val2) {
			if (val1 > val2) {
				return ENVarCompare.large;
			} else if (val1 < val2) {
				return ENVarCompare.small;
			} else {
				return ENVarCompare.equal;
			}
		}

		/// <summary>
		/// 数値比較
		/// </summary>
		/// <param name="val1">比較用数値1</param>
		/// <param name="val2">比較用数値2</param>
		/// <returns>比較結果</returns>
		private ENVarCompare compareSub(double val1, double val2) {
			// If either value is NaN, both comparisons are false, so the result is equal.
			if (val1 > val2) {
				return ENVarCompare.large;
			} else if (val1 < val2) {
				return ENVarCompare.small;
			} else {
				return ENVarCompare.equal;
			}
		}

		/// <summary>
		/// 符号を反転させた変数の生成
		/// </summary>
		/// <returns>符号反転結果</returns>
		public CLVar getMinus() {
			// The result is a new value and this instance is unchanged. A string throws
			// R1002_StringMinus, and a kind that matches no case gives null.
			switch (varType) {
			case ENVarType.Int: return new CLVar(-ToLong());
			case ENVarType.Dbl: return new CLVar(-ToDouble());
			case ENVarType.Str: throw new CLException("R1002_StringMinus");
			}
			return null;
		}

		/// <summary>
		/// 文字列変換
		/// </summary>
		/// <returns>このインスタンスの数値を表す文字列。</returns>
		public override string ToString() {
			switch (varType) {
			case ENVarType.Int: return varInt.ToString();
			// An infinite real prints a resource string instead of the numeric text, and a finite
			// real uses the "G" format of the current culture.
			case ENVarType.Dbl: if (Double.IsNegativeInfinity(varDbl) || Double.IsPositiveInfinity(varDbl)) { return ObdeMex.CommonSub.getResourceString("Str_CLVar_DoubleInfinity"); } return varDbl.ToString("G");
			case ENVarType.Str: return varStr;
			}
			return "";
		}

		/// <summary>
		/// 実数変換
		/// </summary>
		/// <returns>doubleにキャストした変換結果</returns>
		public double ToDouble() {
			switch (varType) {
			case ENVarType.Int: return varInt;
			case ENVarType.Dbl: return varDbl;
			case ENVarType.Str:
				double ret = 0.0;
				// Unlike getVarFromStr, a non-numeric string is an error here, and the offending
				// text is passed with R1006_ConvertErrorToNum.
				if (!double.TryParse(varStr, out ret)) {
					throw new CLException("R1006_ConvertErrorToNum", varStr);
				}
				return ret;
			}
			return 0;
		}
		/// <summary>
		/// 変換チェック
		/// </summary>
		/// <returns>実数変換可能かどうか</returns>
		public bool chkToDouble() {
			switch (varType) {
			case ENVarType.Int: return true;
			case ENVarType.Dbl: return true;
			case ENVarType.Str:
				double ret = 0.0;
				return double.TryParse(varStr, out ret);
			}
			return true;
		}

		/// <summary>
		/// 実数変換
		/// </summary>
		/// <returns>floatにキャストした変換結果</returns>
		public float ToSingle() {
			switch (varType) {
			case ENVarType.Int: return varInt;
			case ENVarType.Dbl: return (float)varDbl;
			// A non-numeric string here fails inside Convert.ToSingle with the framework's
			// FormatException rather than a CLException.
			case ENVarType.Str: return Convert.ToSingle(varStr);
			}
			return 0;
		}

		/// <summary>
		/// 整数変換
		/// </summary>
		/// <returns>longにキャストした変換結果</returns>
		public long ToLong() {
			switch (varType) {
			case ENVarType.Int: return varInt;
			// The cast truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
			case ENVarType.Dbl: return (long)varDbl;
			case ENVarType.Str:
				long ret = 0;
				if (!long.TryParse(varStr, out ret)) {
					throw new CLException("R1006_ConvertErrorToNum", varStr);
				}
				return ret;
			}
			return 0;
		}

		/// <summary>
		/// 整数変換
		/// </summary>
		/// <returns>intにキャストした変換結果</returns>
		public int ToInt() {
			// The value passes through ToLong first, so the same truncation and string rules apply
			// before it is narrowed to int.
			return (int)ToLong();
		}
	}
}
