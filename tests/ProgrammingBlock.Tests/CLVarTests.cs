/*
 * Checks CLVar's value rules with xUnit facts: how parsed text gets its type, what type each
 * arithmetic result has, how text is joined and repeated, how comparison works, and which message
 * id each failing operation raises. Every value is built from text through getVarFromStr, and
 * errors are matched only by the id at the start of the CLException message.
 */
using ObdeMex;
using ProgrammingBlock;
using Xunit;

namespace ProgrammingBlock.Tests
{
	/// <summary>The value rules the interpreter rests on (CLVar), with their error paths.</summary>
	public class CLVarTests
	{
		/// <summary>
		/// xUnit makes a new instance for each fact, so the English resource strings are loaded
		/// before every test that reads an error message.
		/// </summary>
		public CLVarTests() { CommonSub.initResourceString("en"); }

		static CLVar v(string s) { return CLVar.getVarFromStr(s); }

		/// <summary>
		/// Assert.Throws fails unless the action throws exactly CLException, not a subclass, and
		/// returns it so its message can be matched.
		/// </summary>
		static string errorOf(System.Action a) { return Assert.Throws<CLException>(a).Message; }

		[Fact]
		public void textIsParsedAsIntegerThenDecimalThenText()
		{
			Assert.Equal(ENVarType.Int, v("12").getVarType());
			Assert.Equal(ENVarType.Dbl, v("1.5").getVarType());
			Assert.Equal(ENVarType.Str, v("abc").getVarType());
		}

		[Fact]
		public void arithmeticKeepsTheTypesTheBlocksShow()
		{
			Assert.Equal("5", CLVar.calcAddition(v("2"), v("3")).ToString());
			Assert.Equal("3.5", CLVar.calcDevide(v("7"), v("2")).ToString());
			// The remainder takes the sign of the dividend: -7 mod 3 gives -1, not 2.
			Assert.Equal(-1, CLVar.calcModulo(v("-7"), v("3")).getInt());
			// Power gives a Dbl even when both operands are integers.
			Assert.Equal(ENVarType.Dbl, CLVar.calcPower(v("2"), v("3")).getVarType());
			Assert.Equal(8.0, CLVar.calcPower(v("2"), v("3")).getDbl());
			Assert.Equal(3.0, CLVar.calcSqrt(v("9")).getDbl());
		}

		[Fact]
		public void textIsJoinedAndRepeated()
		{
			Assert.Equal("1a", CLVar.calcAddition(v("1"), v("a")).getStr());
			Assert.Equal("a-3", CLVar.calcSubtract(v("a"), v("3")).getStr());
			// A number times text repeats the text: 3 * "ab" gives "ababab", and a count of 0
			// gives an empty string.
			Assert.Equal("ababab", CLVar.calcMultiply(v("3"), v("ab")).getStr());
			Assert.Equal("", CLVar.calcMultiply(v("ab"), v("0")).getStr());
		}

		[Fact]
		public void comparisonIsNumericAndParsesText()
		{
			Assert.Equal(ENVarCompare.small, v("2").compare(v("10")));
			// "2" and "2.0" compare equal, so an Int and a Dbl are compared by value.
			Assert.Equal(ENVarCompare.equal, v("2").compare(v("2.0")));
			Assert.Equal(ENVarCompare.large, v("10").compare(new CLVar("9")));
			// Text that is not a number cannot be compared and raises R1006.
			Assert.StartsWith("[R1006]", errorOf(() => v("x").compare(v("1"))));
		}

		[Fact]
		public void calculationErrorsCarryTheirMessageIds()
		{
			// Division by zero raises R1007 for both integer and decimal operands.
			Assert.StartsWith("[R1007]", errorOf(() => CLVar.calcDevide(v("1"), v("0"))));
			Assert.StartsWith("[R1007]", errorOf(() => CLVar.calcDevide(v("1.5"), v("0.0"))));
			Assert.StartsWith("[R1008]", errorOf(() => CLVar.calcModulo(v("5"), v("0"))));
			Assert.StartsWith("[R1010]", errorOf(() => CLVar.calcSqrt(v("-4"))));
			Assert.StartsWith("[R1002]", errorOf(() => CLVar.calcSubtract(v("1"), v("a"))));
			Assert.StartsWith("[R1003]", errorOf(() => CLVar.calcDevide(v("a"), v("2"))));
			// Repeating text needs an integer count, so a decimal raises R1003, and a negative
			// count raises R1009.
			Assert.StartsWith("[R1003]", errorOf(() => CLVar.calcMultiply(v("1.5"), v("ab"))));
			Assert.StartsWith("[R1009]", errorOf(() => CLVar.calcMultiply(v("ab"), v("-1"))));
		}
	}
}
