using System.Drawing;
using System.Text.RegularExpressions;
using Xunit;

namespace ProgrammingBlock.Tests
{
	/// <summary>Running programs: run controls, and the control, register, turtle and sound blocks.</summary>
	public class RunTests
	{
		static CanvMain main => Scene.comp<CanvMain>("CanvMain");

		/// <summary>A fresh scene at the advanced level, switched through the option menu as a user does.</summary>
		static void startAdvanced()
		{
			Settings.userLevel = 1; Settings.runWait = 5f;   // static settings outlive the last test's scene
			Scene.start();
			Scene.run("click btnMenuOpen", "click btnMnuOption", "click DlgMessage/pnlDialog/btnOK");
		}

		/// <summary>Places a block on the grid cell and sets its values through the grid's own calls (as the palette drop and the edit controls do).</summary>
		static BlkBase put(string name, int col, int row, string v1 = null, string v2 = null, string sel = null, int tgt1 = 0, int tgt2 = 0, int reg1 = -1, int reg2 = -1)
		{
			BlkBase b = main.getCurPanelBlks().listBlocksMain.newBlkAndShow(name, new Point(col, row), null);
			if (v1 != null) b.setBlkDispData(ENBlkBaseDataType.fromVar1, v1);
			if (v2 != null) b.setBlkDispData(ENBlkBaseDataType.fromVar2, v2);
			if (sel != null) b.setBlkDispData(ENBlkBaseDataType.selectUniv, sel);
			b.setBlkDispData(ENBlkBaseDataType.tgt1, tgt1);
			b.setBlkDispData(ENBlkBaseDataType.tgt2, tgt2);
			if (reg1 >= 0) { b.setBlkDispData(ENBlkBaseDataType.fromSel1, ENSelVarReg.Reg); b.setBlkDispData(ENBlkBaseDataType.fromReg1, reg1); }
			if (reg2 >= 0) { b.setBlkDispData(ENBlkBaseDataType.fromSel2, ENSelVarReg.Reg); b.setBlkDispData(ENBlkBaseDataType.fromReg2, reg2); }
			return b;
		}

		/// <summary>The text shown in register tile Rn.</summary>
		static string reg(int n) => text("pnlRegItem" + n + "/inpReg");

		/// <summary>The first quoted text printed for the object.</summary>
		static string text(string name) => Regex.Match(Scene.run("show " + name), "\"([^\"]*)\"").Groups[1].Value;

		static int vertices(string name) => int.Parse(Regex.Match(Scene.run("show " + name), @"vertices=(\d+)").Groups[1].Value);

		/// <summary>Drags a palette block to a grid cell by typed input (the host moves in ten steps and the drop lands where the grab began one step later, so the end point is set to make up for it).</summary>
		static void drag(string name, int col, int row)
		{
			var r = Regex.Match(Scene.run("show panelPalet/Viewport/Content/" + name), @"\[(-?\d+),(-?\d+),(\d+),(\d+)\]");
			float sx = int.Parse(r.Groups[1].Value) + int.Parse(r.Groups[3].Value) / 2f, sy = int.Parse(r.Groups[2].Value) + int.Parse(r.Groups[4].Value) / 2f;
			float dx = 419 + 90 * col, dy = 403 - 90 * row;
			Scene.run($"drag panelPalet/Viewport/Content/{name} {(int)((10 * dx - sx) / 9)} {(int)((10 * dy - sy) / 9)}");
		}

		/// <summary>Double-clicks the grid cell's block into large edit mode and types the value into its first number field.</summary>
		static void type(string name, int col, int row, string value)
		{
			string at = $"{419 + 90 * col},{403 - 90 * row - 30}";
			Scene.run("click " + at, "click " + at, $"type CanvMain/{name}/imgBlkBaseBack/txbFromVar1 {value}");
		}

		[Fact]
		public void loopOfMoveAndRotateDrawsAClosedSquareMarkingTheRunningBlock()
		{
			startAdvanced();
			drag("BlkCtrlLoop", 0, 0);
			drag("BlkTTLMove", 1, 0);
			drag("BlkTTLRotate", 2, 0);
			type("BlkTTLRotate", 2, 0, "90");
			type("BlkTTLMove", 1, 0, "100");
			type("BlkCtrlLoop", 0, 0, "4");
			Scene.run("click btnRun", "wait 0.3");
			Assert.Contains("sprite=btnRunning", Scene.run("show btnRun"));
			Assert.Contains("sprite=ImgBlockRunning", Scene.run("show PanelBlks"));
			Assert.Equal("1", text("BlkCtrlLoop/pnlRunStatus"));
			Scene.run("wait 4");
			Assert.Equal(16, vertices("CanvDrawPart0"));
			Assert.Equal("sprite=btnRun", Regex.Match(Scene.run("show btnRun"), "sprite=\\w+").Value);
			Assert.Equal("0", text("txtTTLInfoX"));
			Assert.Equal("0", text("txtTTLInfoAngle"));
			Assert.Equal(0.0, main.runMain.ttl.pos.Y, 6);
		}

		/// <summary>Runs the grid's program at the fastest speed and waits for it to end.</summary>
		static string runFastest(string wait = "wait 0.5")
		{
			return Scene.run("click tglRunSpeedFastest", "click btnRun", wait);
		}

		[Fact]
		public void registerBlocksCalculateAndThePanelShowsEachValue()
		{
			startAdvanced();
			put("BlkRegSet", 0, 0, "7");
			put("BlkRegPlus", 1, 0, v2: "5", tgt1: 1, reg1: 0);
			put("BlkRegPlus", 2, 0, "ab", "3", tgt1: 2);
			put("BlkRegSubtract", 3, 0, v2: "10", tgt1: 3, reg1: 0);
			put("BlkRegMultiply", 4, 0, "xy", "3", tgt1: 4);
			put("BlkRegDevide", 5, 0, v2: "2", tgt1: 5, reg1: 0);
			put("BlkRegModulo", 6, 0, v2: "4", tgt1: 6, reg1: 0);
			put("BlkRegPower", 7, 0, "2", "10", tgt1: 7);
			put("BlkRegSqrt", 8, 0, "16", tgt1: 8);
			put("BlkRegRand", 9, 0, "4", "6", tgt1: 9);
			Assert.DoesNotContain("exception", runFastest());
			string[] want = { "7", "12", "ab3", "-3", "xyxyxy", "3.5", "3", "1024", "4" };
			for (int i = 0; i < want.Length; i++) Assert.Equal(want[i], reg(i));
			Assert.InRange(int.Parse(reg(9)), 4, 6);
		}

		[Fact]
		public void controlBlocksBranchLoopAndRoute()
		{
			startAdvanced();
			put("BlkCtrlFor", 0, 0, "1", "3");                       // R0 = 1..3
			put("BlkRegPlus", 1, 0, tgt1: 1, reg1: 1, reg2: 0);      // R1 += R0
			put("BlkCtrlWhile", 0, 1, "3", sel: "ST", tgt1: 2);      // while R2 < 3
			put("BlkRegPlus", 1, 1, v2: "1", tgt1: 2, reg1: 2);      // R2 += 1
			put("BlkCtrlIf", 0, 2, "6", sel: "EQ", tgt1: 1);         // if R1 == 6 go right
			put("BlkRegSet", 0, 3, "2", tgt1: 3);                    // else R3 = 2
			put("BlkNoneDown", 1, 2); put("BlkNoneRight", 1, 3); put("BlkNoneUp", 2, 3);
			put("BlkNoneRight", 2, 2); put("BlkNoneDown", 3, 2); put("BlkNoneDown", 3, 3); put("BlkNoneLeft", 3, 4);
			put("BlkRegSet", 2, 4, "1", tgt1: 3);                    // R3 = 1 at the end of the route
			runFastest();
			Assert.Equal(new[] { "3", "6", "3", "1" }, new[] { reg(0), reg(1), reg(2), reg(3) });
		}

		[Theory]
		[InlineData("BlkRegDevide", "1", "0", "R1007")]
		[InlineData("BlkRegModulo", "1", "0", "R1008")]
		[InlineData("BlkRegSqrt", "-4", null, "R1010")]
		[InlineData("BlkRegRand", "6", "1", "R1023")]
		[InlineData("BlkTTLMove", "abc", null, "R1006")]
		public void runTimeErrorsStopTheRunWithTheirMessage(string blk, string v1, string v2, string id)
		{
			startAdvanced();
			put(blk, 0, 0, v1, v2);
			put("BlkRegSet", 1, 0, "9");
			Scene.run("click btnRun", "wait 0.5");
			Assert.Contains("[" + id + "]", text("DlgMessage/pnlDialog/scrMessage"));
			Scene.run("click DlgMessage/pnlDialog/btnOK");
			Assert.Equal("0", reg(0));
			Assert.Equal("sprite=btnRun", Regex.Match(Scene.run("show btnRun"), "sprite=\\w+").Value);
		}
	}
}
