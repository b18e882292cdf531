/*
 * Builds programs on the main block grid and runs them, checking the run controls, control and
 * register blocks, turtle drawing, sound, user blocks and run-time errors. Blocks reach the grid
 * in two ways. drag and type use typed input at screen positions derived from the grid cell. put
 * calls the grid's block creation and data setters directly and returns the block for later marks
 * or checks. After a run, reg, text, sprite and vertices read values back from show output; a few
 * checks read the run state on CanvMain where the panel is not drawn. Every test starts a fresh
 * scene at advanced level.
 */
using System.Drawing;
using System.Linq;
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
			Scene.start();
			Scene.run("click btnMenuOpen", "click btnMnuOption", "click DlgMessage/pnlDialog/btnOK");
		}

		/// <summary>Places a block on the grid cell and sets its values through the grid's own calls (as the palette drop and the edit controls do).</summary>
		static BlkBase put(string name, int col, int row, string v1 = null, string v2 = null, string sel = null, int tgt1 = 0, int tgt2 = 0, int reg1 = -1, int reg2 = -1)
		{
			// The third argument is null for ordinary blocks; the user-block test passes its user
			// block manager there instead.
			BlkBase b = main.getCurPanelBlks().listBlocksMain.newBlkAndShow(name, new Point(col, row), null);
			if (v1 != null) b.setBlkDispData(ENBlkBaseDataType.fromVar1, v1);
			if (v2 != null) b.setBlkDispData(ENBlkBaseDataType.fromVar2, v2);
			if (sel != null) b.setBlkDispData(ENBlkBaseDataType.selectUniv, sel);
			// Both targets are always written, so a block given no target sends its result to R0,
			// as in the R0 = 7 of the register test.
			b.setBlkDispData(ENBlkBaseDataType.tgt1, tgt1);
			b.setBlkDispData(ENBlkBaseDataType.tgt2, tgt2);
			// A register index switches that operand from its typed value to the register; for
			// example, reg1: 0 makes the first operand read R0.
			if (reg1 >= 0) { b.setBlkDispData(ENBlkBaseDataType.fromSel1, ENSelVarReg.Reg); b.setBlkDispData(ENBlkBaseDataType.fromReg1, reg1); }
			if (reg2 >= 0) { b.setBlkDispData(ENBlkBaseDataType.fromSel2, ENSelVarReg.Reg); b.setBlkDispData(ENBlkBaseDataType.fromReg2, reg2); }
			return b;
		}

		/// <summary>The text shown in register tile Rn.</summary>
		static string reg(int n) => text("pnlRegItem" + n + "/inpReg");

		/// <summary>The first quoted text printed for the object.</summary>
		static string text(string name) => Regex.Match(Scene.run("show " + name), "\"([^\"]*)\"").Groups[1].Value;

		/// <summary>The vertices drawn under the object.</summary>
		static int vertices(string name) => Regex.Matches(Scene.run("show " + name), @"vertices=(\d+)").Sum(m => int.Parse(m.Groups[1].Value));

		/// <summary>Drags a palette block to a grid cell by typed input.</summary>
		static void drag(string name, int col, int row)
		{
			// Cells step by 90 on screen, with rows going down: column 2, row 1 is dragged to 599,
			// 313.
			Scene.run($"drag panelPalet/Viewport/Content/{name} {419 + 90 * col} {403 - 90 * row}");
		}

		/// <summary>Double-clicks the grid cell's block into large edit mode and types the value into its first number field.</summary>
		static void type(string name, int col, int row, string value)
		{
			// The same cell position as drag, 30 lower. Two clicks there form the double-click;
			// for example, column 1, row 0 gives 509,373.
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
			// Checked 0.3 s in, during the loop's first pass: the run button shows its running
			// sprite and the grid shows a marked block.
			Scene.run("click btnRun", "wait 0.3");
			Assert.Contains("sprite=btnRunning", Scene.run("show btnRun"));
			Assert.Contains("sprite=ImgBlockRunning", Scene.run("show PanelBlks"));
			Assert.Equal("1", text("BlkCtrlLoop/pnlRunStatus"));
			Scene.run("wait 4");
			// Four passes of move 100 and turn 90 make 360 degrees and return to the start, so X
			// and the angle read 0 and Y is 0 to six places.
			Assert.Equal(16, vertices("canvDraw"));
			Assert.Equal("sprite=btnRun", Regex.Match(Scene.run("show btnRun"), "sprite=\\w+").Value);
			Assert.Equal("0", text("txtTTLInfoX"));
			Assert.Equal("0", text("txtTTLInfoAngle"));
			Assert.Equal(0.0, main.runMain.ttl.pos.Y, 6);
		}

		/// <summary>Runs the grid's program at the fastest speed and waits for it to end.</summary>
		static string runFastest(string wait = "wait 0.5")
		{
			// Each call clicks the fastest toggle, so a second call in one scene turns the fastest
			// speed off again.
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
			// By register: 7; 7+5; ab joined with 3; 7-10; xy repeated 3 times; 7/2; 7 mod 4; 2 to
			// the 10th; square root of 16. R9 is random between 4 and 6 inclusive.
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
			// For adds 1+2+3 into R1, giving 6, and While adds 1 to R2 until it reaches 3. R3 of 1
			// rather than 2 shows the If took the right-hand route along the None blocks to the
			// set block at column 2, row 4.
			runFastest();
			Assert.Equal(new[] { "3", "6", "3", "1" }, new[] { reg(0), reg(1), reg(2), reg(3) });
		}

		[Fact]
		public void ifComparesTheRegisterPickedByClickingItsDropdown()
		{
			startAdvanced();
			put("BlkRegSet", 0, 0, "20", tgt1: 2);
			put("BlkCtrlIf", 1, 0);                                  // if R0 < 10 (ST) go right; R2 is picked below
			put("BlkRegSet", 2, 0, "1", tgt1: 3);
			put("BlkRegSet", 1, 1, "2", tgt1: 3);
			// Double-clicks the If at column 1, row 0 (419+90, 403-30) to open its edit view, then
			// opens its first target dropdown.
			Scene.run("click 509,373", "click 509,373", "click CanvMain/BlkCtrlIf/cmbTgt1");
			Match item = Regex.Match(Scene.run("show CanvMain/BlkCtrlIf/cmbTgt1"), @"Item 2: R2 \[(\d+),(\d+),(\d+),(\d+)\]");
			int at(int i) => int.Parse(item.Groups[i].Value);
			// Clicks the middle of the R2 item: x plus half its width, y plus half its height.
			Scene.run($"click {at(1) + at(3) / 2},{at(2) + at(4) / 2}", "click 1500,100", "wait 0.3");
			runFastest();
			// With R2 at 20 the If compares 20 rather than R0's 0. The test fails, so the run goes
			// to the block at column 1, row 1 and R3 becomes 2.
			Assert.Equal(new[] { "20", "2" }, new[] { reg(2), reg(3) });
		}

		/// <summary>
		/// Each row places a block whose values make it fail, then a block that would set R0 to 9;
		/// R0 still at 0 proves the run stopped at the first block. The rows are divide by 0,
		/// modulo by 0, square root of -4, random with the first bound above the second, and a move
		/// by text.
		/// </summary>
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

		static string sprite(string name) => Regex.Match(Scene.run("show " + name), @"sprite=(\w+)").Groups[1].Value;

		/// <summary>Three blocks that each add 1 to R0, in a row.</summary>
		static BlkBase[] threePlus() => new[] { 0, 1, 2 }.Select(c => put("BlkRegPlus", c, 0, v2: "1", reg1: 0)).ToArray();

		[Fact]
		public void pauseHoldsTheRunOnAMarkedBlockAndRunResumes()
		{
			startAdvanced();
			put("BlkCtrlLoop", 0, 0, "1000");
			put("BlkRegPlus", 1, 0, v2: "1", reg1: 0);
			Scene.run("click btnRun", "wait 1", "click btnRunPause", "wait 0.5");
			Assert.Equal("btnRunPaused", sprite("btnRunPause"));
			Assert.Contains("ImgBlockRunning", Scene.run("show PanelBlks"));
			// The value read while paused must not change during another second of waiting.
			string held = reg(0);
			Scene.run("wait 1");
			Assert.Equal(held, reg(0));
			Scene.run("click btnRun", "wait 1");
			Assert.True(int.Parse(reg(0)) > int.Parse(held));
		}

		[Fact]
		public void stopEndsTheRunAndHidesTheArrowKeyboard()
		{
			startAdvanced();
			put("BlkCtrlLoop", 0, 0, "1000");
			put("BlkCtrlArrow", 1, 0);
			Scene.run("click btnRun", "wait 0.5");
			// While running, the arrow keyboard is on screen at this rect; after Stop its x is
			// negative.
			Assert.Contains("pnlArrowKeyboard [1620,0,300,300]", Scene.run("show pnlArrowKeyboard"));
			Scene.run("click btnRunStop", "wait 0.5");
			Assert.Equal("btnRun", sprite("btnRun"));
			Assert.Contains("pnlArrowKeyboard [-", Scene.run("show pnlArrowKeyboard"));
			Assert.DoesNotContain("ImgBlockRunning", Scene.run("show PanelBlks"));
		}

		[Fact]
		public void stepInAdvancesOneBlockPerPress()
		{
			startAdvanced();
			BlkBase[] b = threePlus();
			// Press n leaves R0 at n-1 and marks block n-1, so the marked block is the one about
			// to run. A fourth press runs the last block and ends the run.
			for (int press = 1; press <= 3; press++)
			{
				Scene.run("click btnRunStepin", "wait 0.5");
				Assert.Equal((press - 1).ToString(), reg(0));
				Assert.Equal("ImgBlockRunning", b[press - 1].imgBlkBaseBack.sprite.name);
			}
			Scene.run("click btnRunStepin", "wait 0.5");
			Assert.Equal("3", reg(0));
			Assert.Equal("btnRun", sprite("btnRun"));
		}

		[Fact]
		public void breakpointPausesThereAndRunGoesOn()
		{
			startAdvanced();
			BlkBase[] b = threePlus();
			// The break point on the second block stops the run before that block executes, so
			// only the first add has happened.
			b[1].setFlgBreakPoint();
			Scene.run("click btnRun", "wait 1");
			Assert.Equal("1", reg(0));
			Assert.Equal("btnRunPaused", sprite("btnRunPause"));
			Scene.run("click btnRun", "wait 1");
			Assert.Equal("3", reg(0));
		}

		[Fact]
		public void speedSliderAndFastestSetTheTimePerBlock()
		{
			startAdvanced();
			put("BlkCtrlLoop", 0, 0, "500");
			put("BlkRegPlus", 1, 0, v2: "1", reg1: 0);
			runFastest("wait 0.2");
			Assert.Equal("500", reg(0));
			// This click turns fastest off again, since runFastest turned it on.
			Scene.run("click tglRunSpeedFastest", "click 395,640", "click btnRun", "wait 0.5", "click btnRunStop");   // slider at its left end: 0.05 s a block
			// Half a second at 0.05 s a block covers about ten blocks shared between loop and add,
			// so R0 ends between 2 and 10.
			Assert.InRange(int.Parse(reg(0)), 2, 10);
			Scene.run("click 660,640", "click btnRun", "wait 1");        // right end: 2 s a block
			// The new run clears R0 from the stopped run, and at 2 s a block no add has finished
			// within one second.
			Assert.Equal("0", reg(0));
		}

		/// <summary>A user block "sub" made through the title panel; blocks put next go into its grid.</summary>
		static BlkUserMng newUserBlock()
		{
			Scene.run("click btnNewBlkUser", "type DlgInput/pnlDialog/inpText sub", "click DlgInput/pnlDialog/btnOK");
			return main.getCurBlkUserMng();
		}

		[Fact]
		public void runningFromAUserBlocksPanelAsksFirst()
		{
			startAdvanced();
			newUserBlock();
			put("BlkTTLMove", 0, 0);
			Scene.run("click btnRun");
			// Run on a user block's grid asks with R3001. Cancel runs nothing. NO runs that grid,
			// where one move with its default value leaves Y at 50. YES switches the title to
			// Main, and Y reads 0 again.
			Assert.Contains("[R3001]", text("DlgMessage/pnlDialog/scrMessage"));
			Scene.run("click DlgMessage/pnlDialog/btnCancel", "wait 1");
			Assert.Equal("0", text("txtTTLInfoY"));
			Scene.run("click btnRun", "click DlgMessage/pnlDialog/btnNO", "wait 1");
			Assert.Equal("50", text("txtTTLInfoY"));
			Scene.run("click btnRun", "click DlgMessage/pnlDialog/btnYES", "wait 1");
			Assert.Contains("input=\"Main\"", Scene.run("show inpBlkUserTitle"));
			Assert.Equal("0", text("txtTTLInfoY"));
		}

		[Fact]
		public void stepOverRunsAUserBlockInOnePressAndReturnKeepsItsRegister()
		{
			startAdvanced();
			BlkUserMng sub = newUserBlock();
			put("BlkRegPlus", 0, 0, v2: "1", reg1: 0);
			put("BlkRegSet", 1, 0, "5", tgt1: 2);
			put("BlkRegReturn", 2, 0);
			Scene.run("click btnCloseBlkUser");
			// Places a BlkUser bound to sub on Main's grid at column 0, row 0; the add to R1 after
			// it is the next block.
			main.getCurPanelBlks().listBlocksMain.newBlkAndShow("BlkUser", new Point(0, 0), sub);
			BlkBase after = put("BlkRegPlus", 1, 0, v2: "1", tgt1: 1, reg1: 1);
			// The first Step Over press only reaches the user block, so R0 is still 0.
			Scene.run("click btnRunStepover", "wait 0.5");
			Assert.Equal("0", reg(0));
			Scene.run("click btnRunStepover", "wait 3");
			// The second press runs the whole user block: its add leaves R0 at 1, the 5 it sets in
			// R2 does not appear in Main's R2 after the return, and the add after it is marked
			// next.
			Assert.Equal(new[] { "1", "0", "0" }, new[] { reg(0), reg(1), reg(2) });
			Assert.Equal("ImgBlockRunning", after.imgBlkBaseBack.sprite.name);
			Scene.run("click btnRunStepover", "wait 0.5");
			Assert.Equal("1", reg(1));
		}

		[Fact]
		public void arrowAndKeyBlocksGoRightWhileHeld()
		{
			startAdvanced();
			put("BlkCtrlLoop", 0, 0, "1000000000");
			put("BlkCtrlArrow", 1, 0, sel: "left");
			put("BlkRegSet", 2, 0, "1");
			put("BlkCtrlKey", 1, 1, sel: "B");
			put("BlkRegSet", 2, 1, "1", tgt1: 1);
			runFastest("wait 0.1");
			// With no arrow or key pressed, both set blocks are passed over on every pass, so the
			// run's own R0 and R1 stay 0.
			Assert.Equal(0, main.runMain.getReg(0).ToLong() + main.runMain.getReg(1).ToLong());   // the panel is not drawn at the fastest speed
			// Holds the left arrow button for 0.2 s and presses B; after Stop the panel shows both
			// registers at 1.
			Scene.run("click btnArrowLeft 0.2", "key B", "click btnRunStop", "wait 0.2");
			Assert.Equal(new[] { "1", "1" }, new[] { reg(0), reg(1) });
		}

		[Fact]
		public void sleepWaitsItsMilliseconds()
		{
			startAdvanced();
			put("BlkCtrlSleep", 0, 0, "1500");
			put("BlkRegSet", 1, 0, "1");
			// The sleep is 1500 ms, so R0 is still 0 at 1.2 s and set by 1.7 s.
			runFastest("wait 1.2");
			Assert.Equal("0", reg(0));
			Scene.run("wait 0.5");
			Assert.Equal("1", reg(0));
		}

		[Fact]
		public void askStoresTheReplyAndAnEmptyReplyOrCancelEndsTheRun()
		{
			startAdvanced();
			put("BlkRegAsk", 0, 0);
			put("BlkRegAsk", 1, 0, tgt1: 1);
			put("BlkRegSet", 2, 0, "1", tgt1: 2);
			Scene.run("click btnRun", "wait 0.5", "type DlgInput/pnlDialog/inpText 12a", "click DlgInput/pnlDialog/btnOK", "wait 0.5");
			Assert.Equal("12", reg(0));                                             // a number field takes no letters
			Scene.run("type DlgInput/pnlDialog/inpText", "click DlgInput/pnlDialog/btnOK", "wait 0.5");
			Assert.Contains("btnOK [", Scene.run("show DlgInput"));                 // an empty reply is not taken
			// Cancel on the second ask ends the run before the set block, leaving R2 at 0 and the
			// run button idle.
			Scene.run("click DlgInput/pnlDialog/btnCancel", "wait 0.5");
			Assert.Equal(new[] { "0", "btnRun" }, new[] { reg(2), sprite("btnRun") });
			// The new run starts from cleared registers, so cancelling its first ask leaves R0 at
			// 0, not the earlier 12.
			Scene.run("click btnRun", "wait 0.5", "click DlgInput/pnlDialog/btnCancel", "wait 0.5");
			Assert.Equal(new[] { "0", "btnRun" }, new[] { reg(0), sprite("btnRun") });
		}

		[Fact]
		public void turtleBlocksDrawShapesAndTurnTheMarker()
		{
			startAdvanced();
			put("BlkTTLWidth", 0, 0, "3");
			put("BlkTTLColor", 1, 0, sel: "Red");
			put("BlkTTLPos", 2, 0, "50", "40", sel: "No");
			put("BlkTTLAngle", 3, 0, "90");
			put("BlkTTLGetPos", 4, 0, tgt1: 0, tgt2: 1);
			put("BlkTTLShapeRectangle", 5, 0, "40", "20");
			put("BlkTTLShapeRectangleFill", 6, 0, "40", "20");
			put("BlkTTLShapeEllipse", 7, 0, "30", "30");
			put("BlkTTLShapeEllipseFill", 8, 0, "30", "30");
			put("BlkCtrlSleep", 9, 0, "2000");
			put("BlkTTLErase", 10, 0);
			Settings.runWait = 1f;
			Scene.run("click btnRun", "wait 1.5");
			// X, Y and the angle read the values set by the position and angle blocks, and GetPos
			// copies X and Y into R0 and R1.
			Assert.Equal(new[] { "50", "40", "50", "40", "90" }, new[] { reg(0), reg(1), text("txtTTLInfoX"), text("txtTTLInfoY"), text("txtTTLInfoAngle") });
			Assert.Equal(16 + 4 + 120 + 61, vertices("canvDraw"));
			UnityEngine.Color32 c = Scene.comp<CanvDrawPartGraphic>("CanvDrawPart0").DrawnVertices[0].color;
			Assert.Equal((255, 0, 0), (c.r, c.g, c.b));
			// The marker's z rotation reads 270 for a turtle angle of 90.
			Assert.Equal(270f, Scene.comp<UnityEngine.RectTransform>("imgTTL").localEulerAngles.z, 1);
			Scene.run("wait 2");
			// After the two second sleep, the erase block has removed all drawing.
			Assert.Equal(0, vertices("canvDraw"));
		}

		[Fact]
		public void drawingAreaControlsZoomScrollAndMesh()
		{
			startAdvanced();
			put("BlkTTLMove", 0, 0);
			runFastest();
			string ttl() => Regex.Match(Scene.run("show imgTTL"), @"\[.*\]").Value;
			string start = ttl();
			Scene.run("click pnlDrawArea", "wait 0.5", "click btnDrawCtrlExpand");
			// After Expand the marker sits at a fixed rect. Scroll Up moves it away from there,
			// and Scroll Center brings it back.
			Assert.Equal("[862,913,40,40]", ttl());
			Scene.run("click btnDrawCtrlScrollUp 0.5");
			Assert.NotEqual("[862,913,40,40]", ttl());
			Scene.run("click btnDrawCtrlScrollCenter");
			Assert.Equal("[862,913,40,40]", ttl());
			Scene.run("click btnDrawCtrlScaleReset");
			Assert.Equal(start, ttl());
			Scene.run("click btnDrawCtrlMesh");
			Assert.Equal(64, vertices("canvDrawMesh"));
			Scene.run("click btnDrawCtrlMeshDown");
			// The print order of the two canvases under the draw area shows the mesh moved before
			// the drawing by Mesh Down and after it by Mesh Up.
			Assert.Matches("canvDrawMesh(.|\\n)*canvDraw ", Scene.run("show pnlDrawAreaMain"));
			Scene.run("click btnDrawCtrlMeshUp");
			Assert.Matches("canvDraw (.|\\n)*canvDrawMesh", Scene.run("show pnlDrawAreaMain"));
		}

		[Fact]
		public void soundBlocksPlayTheNotesClipAndPitchAndSilenceStops()
		{
			startAdvanced();
			put("BlkSoundVolume", 0, 0, "80");
			put("BlkSoundPlay", 1, 0, sel: "72");
			put("BlkCtrlSleep", 2, 0, "500");
			put("BlkSoundPlay", 3, 0, sel: "128");
			put("BlkCtrlSleep", 4, 0, "500");
			runFastest("wait 0.2");
			// A volume of 80 shows as 0.8 while the first note plays.
			Assert.Contains("audio=81 pitch=0.595 vol=0.8 playing", Scene.run("show pnlCommandArea"));
			Scene.run("wait 0.5");
			// Half a second later, after the play block with selection 128, nothing is shown
			// playing.
			Assert.DoesNotContain("playing", Scene.run("show pnlCommandArea"));
		}

		[Fact]
		public void textBlocksAreHiddenAndRefusedByRun()
		{
			startAdvanced();
			// Text blocks are not in the palette, so put creates one directly. The run refuses it
			// with R1025 before the set block, leaving R0 at 0.
			Assert.DoesNotContain("BlkTxt", Scene.run("show panelPalet"));
			put("BlkTxtOut", 0, 0);
			put("BlkRegSet", 1, 0, "1");
			Scene.run("click btnRun", "wait 0.5");
			Assert.Contains("[R1025]", text("DlgMessage/pnlDialog/scrMessage"));
			Assert.Equal("0", reg(0));
		}

		[Fact]
		public void registerCommentsShowWhenEnabled()
		{
			startAdvanced();
			// The comment field starts hidden. After the option is enabled and a new program
			// started, the typed comment shows and survives a run.
			Assert.Contains("no active object", Scene.run("show pnlRegItem0/inpComment"));
			Scene.run("click btnMenuOpen", "click btnMnuOption", "click tglRegCmtUseDefault", "click DlgOption/pnlDialog/btnOK",
				"click btnMenuOpen", "click btnMnuNew", "type pnlRegItem0/inpComment count");
			put("BlkRegSet", 0, 0, "8");
			runFastest();
			Assert.Equal(new[] { "8", "count" }, new[] { reg(0), text("pnlRegItem0/inpComment") });
		}

		[Fact]
		public void fewerRegistersAreRefusedWhileGetPosWritesYToAHigherOne()
		{
			startAdvanced();
			// With 20 registers, GetPos writes Y to R15. Asking for 10 with false leaves R15 on
			// the panel while that block writes to it.
			main.runMain.setNumRegCur(20, true);
			put("BlkTTLGetPos", 0, 0, tgt1: 0, tgt2: 15);
			main.runMain.setNumRegCur(10, false);      // as the option dialog does
			Assert.Contains("R15", Scene.run("show pnlRegArea"));
			main.runMain.setNumRegCur(10, true);
		}
	}
}
