/*
 * Exercises the toio blocks and dialogs end to end on the host scene. Each test starts a new
 * scene, turns toio on through the same option clicks a user makes, can connect a cube from the
 * toio panel and pick a mat, then places blocks straight onto the grid and runs them. Results are
 * read back from the printed text of labels, registers and the message line, and from the static
 * Cube.Current, whose flags tests also set to drive button, collision and disconnect cases.
 * PB_PLATFORM is set per test instance and cleared in Dispose, so the platform check sees a macOS
 * player only during these tests.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using toio;
using Xunit;
using Color = UnityEngine.Color;

namespace ProgrammingBlock.Tests
{
	/// <summary>toio: the options switch, connecting a cube from the toio panel, the mat dialog and the toio blocks on the stand-in cube.</summary>
	public class ToioTests : IDisposable
	{
		/// <summary>
		/// Looked up on each access, so it always refers to the CanvMain of the scene built by the
		/// latest start.
		/// </summary>
		static CanvMain main => Scene.comp<CanvMain>("CanvMain");

		/// <summary>
		/// Read on each access; tests both check this cube's position, LED and sound and set its
		/// flags while a program runs.
		/// </summary>
		static Cube cube => Cube.Current;

		/// <summary>The toio option is offered on macOS (and tablets, WebGL), so the host runs as a macOS player here.</summary>
		public ToioTests() { Environment.SetEnvironmentVariable("PB_PLATFORM", "OSXPlayer"); }

		/// <summary>
		/// xUnit disposes each test's instance, so clearing the variable here keeps later tests
		/// from seeing a macOS player.
		/// </summary>
		public void Dispose() { Environment.SetEnvironmentVariable("PB_PLATFORM", null); }

		/// <summary>A fresh scene, switched to the advanced level and toio blocks turned on in the options, as a user does.</summary>
		static string startToio(string dataPath = null)
		{
			dataPath = Scene.start(dataPath);
			// The first options click brings up a message that OK accepts; the options are then
			// opened again to turn on the toio toggle.
			Scene.run("click btnMenuOpen", "click btnMnuOption", "click DlgMessage/pnlDialog/btnOK",
				"click btnMenuOpen", "click btnMnuOption", "click tglUseToioBlocks");
			// Turning the toggle on must show message S2006, and that message has to be closed
			// before the options dialog's own OK is reachable.
			Assert.Contains("[S2006]", Scene.run("show DlgMessage"));
			Scene.run("click DlgMessage/pnlDialog/btnOK", "click DlgOption/pnlDialog/btnOK");
			return dataPath;
		}

		/// <summary>toio on, the cube connected from the toio panel and the mat chosen in the toio dialog.</summary>
		static void startConnected(int mat = 2)
		{
			startToio();
			// Two seconds is enough for the connection to finish; the connect test below sees
			// Connected after the same wait.
			Scene.run("click btnToioConn", "wait 2");
			// A negative mat skips the toio dialog, so the mat is left unset; tests using only
			// sound, light, move, sleep, button and collision blocks pass -1.
			if (mat >= 0)
				Scene.run("click btnMenuOpen", "click btnMnuToioOption", "select drpPlayMattSelect " + mat, "click DlgToio/pnlDialog/btnOK");
		}

		/// <summary>Places a block on the grid cell through the grid's own call (as the palette drop does) and sets its values.</summary>
		static BlkBase put(string name, int col, string v1 = null, string v2 = null, string sel = null)
		{
			// The block goes into row 0 at the given column of the current panel's main grid,
			// bypassing the palette drag.
			BlkBase b = main.getCurPanelBlks().listBlocksMain.newBlkAndShow(name, new Point(col, 0), null);
			// Only the values given are set; any left null keep the block's own defaults.
			if (v1 != null) b.setBlkDispData(ENBlkBaseDataType.fromVar1, v1);
			if (v2 != null) b.setBlkDispData(ENBlkBaseDataType.fromVar2, v2);
			if (sel != null) b.setBlkDispData(ENBlkBaseDataType.selectUniv, sel);
			return b;
		}

		/// <summary>
		/// Returns the first text between double quotes in what show prints for the object, or an
		/// empty string when there is none.
		/// </summary>
		static string text(string name) => Regex.Match(Scene.run("show " + name), "\"([^\"]*)\"").Groups[1].Value;

		/// <summary>
		/// For example reg(0) reads the input field of pnlRegItem0.
		/// </summary>
		static string reg(int n) => text("pnlRegItem" + n + "/inpReg");

		static string message() => text("txtMessage");

		/// <summary>
		/// Running is judged only by the run button's sprite name.
		/// </summary>
		static bool running() => Scene.run("show btnRun").Contains("sprite=btnRunning");

		[Fact]
		public void connectingFromTheToioPanelShowsTheDialogAndTheLampUntilConnected()
		{
			startToio();
			Assert.Equal("Not connected", text("lblToioConnStatus"));
			Scene.run("click btnToioConn");
			// Right after the click the status reads Connecting... with a yellow lamp and the
			// connect dialog offering Cancel.
			Assert.Equal("Connecting...", text("lblToioConnStatus"));
			Assert.Equal(Color.yellow, Scene.comp<UnityEngine.UI.Image>("imgToioConnStatus").color);
			Assert.Contains("Cancel", Scene.run("show DlgToioConnect"));
			Scene.run("wait 2");
			Assert.Equal("Connected", text("lblToioConnStatus"));
			Assert.Equal(Color.green, Scene.comp<UnityEngine.UI.Image>("imgToioConnStatus").color);
			// Once connected the connect dialog is gone; show reports no active object for it.
			Assert.Contains("no active object", Scene.run("show DlgToioConnect"));
			Assert.True(cube.isConnected);
		}

		[Fact]
		public void cancelInTheConnectingDialogClosesItAndLeavesTheCubeDisconnected()
		{
			startToio();
			// Cancelling at 0.6 s and then waiting 2 s, longer than a normal connect, shows the
			// cancelled attempt never finishes.
			Scene.run("click btnToioConn", "wait 0.6", "click DlgToioConnect/pnlDialog/btnCancel", "wait 2");
			Assert.Contains("no active object", Scene.run("show DlgToioConnect"));
			Assert.Equal("Not connected", text("lblToioConnStatus"));
			Assert.Equal(Color.red, Scene.comp<UnityEngine.UI.Image>("imgToioConnStatus").color);
		}

		[Fact]
		public void aConnectionThatFindsNoCubeTimesOutWithR1011AndClosesTheDialog()
		{
			startToio();
			// The scanner is told to find nothing, so the attempt can only end by timing out.
			NearestScanner.FindNothing = true;
			Scene.run("click btnToioConn", "wait 20");
			// After 20 s the attempt is still running; after another 12 s it has timed out with
			// R1011 and closed the dialog.
			Assert.Equal("Connecting...", text("lblToioConnStatus"));
			Scene.run("wait 12");
			Assert.StartsWith("[R1011]", message());
			Assert.Contains("no active object", Scene.run("show DlgToioConnect"));
			Assert.Equal("Not connected", text("lblToioConnStatus"));
		}

		[Fact]
		public void theMatDialogListsTheMatsShowsTheAxisLabelsAndKeepsTheChoice()
		{
			string data = startToio();
			Scene.run("click btnMenuOpen", "click btnMnuToioOption", "select drpPlayMattSelect 1", "click tglToioMattSafe");
			// The dropdown offers 9 mats; with mat 1 chosen the axis labels read 152 on the right
			// and -108 at the bottom.
			Assert.Equal(9, Scene.comp<UnityEngine.UI.Dropdown>("drpPlayMattSelect").options.Count);
			Assert.Equal("152", text("txtAxisValueRight"));
			Assert.Equal("-108", text("txtAxisValueBottom"));
			Scene.run("click DlgToio/pnlDialog/btnOK");
			// Starting again on the same data folder must bring back both the chosen mat and the
			// safe-area toggle.
			Scene.start(data);
			Scene.run("click btnMenuOpen", "click btnMnuToioOption");
			Assert.Contains("value=1:", Scene.run("show drpPlayMattSelect"));
			Assert.Contains("tglToioMattSafe [94,599,500,50] on", Scene.run("show tglToioMattSafe"));
		}

		[Fact]
		public void mattPosThenMattGetPosLeavesTheMatPositionInR0AndR1()
		{
			startConnected();
			put("BlkToioMattPos", 0, "50", "50");
			// The second block's second target is set to 1, and the run is then expected to leave
			// the position in R0 and R1.
			put("BlkToioMattGetPos", 1).setBlkDispData(ENBlkBaseDataType.tgt2, 1);
			Scene.run("click btnRun", "wait 3");
			Assert.Equal("50", reg(0));
			Assert.Equal("50", reg(1));
			// The registers read 50,50 while the cube's own coordinates read 300,200.
			Assert.Equal((300, 200), (cube.x, cube.y));
		}

		[Fact]
		public void mattRotateMattAngleAndMattMoveEachWaitForTheMoveToEnd()
		{
			startConnected();
			put("BlkToioMattRotate", 0, "90", null, "right");
			put("BlkToioMattAngle", 1, "0");
			put("BlkToioMattMove", 2, "50");
			Scene.run("click btnRun", "wait 6");
			// Three moving blocks finishing inside 6 s with the run stopped shows each one waited
			// for its move before the next began.
			Assert.False(running());
			Assert.Equal((250, 200, 270), (cube.x, cube.y, cube.angle));
		}

		[Fact]
		public void moveDrivesTheMotorsSoundPlaysNotesAndPresetsAndStopTurnsMotorsAndLedOff()
		{
			startConnected(-1);
			put("BlkToioSound", 0, null, null, "60");
			put("BlkToioLight", 1, null, null, "Red");
			put("BlkToioMove", 2, "20", "20");
			put("BlkCtrlSleep", 3, "5000");
			Scene.run("click btnRun", "wait 2");
			// Selection "60" plays a note; the later selection "1003" plays preset 3.
			Assert.Equal("note 60 1000ms vol 100 x1", cube.LastSound);
			Assert.Equal((255, 0, 0), cube.LedColor);
			// The cube is still moving, so only a range of x is checked.
			Assert.InRange(cube.x, 260, 330);
			Scene.run("click btnRunStop", "wait 1");
			int x = cube.x;
			Scene.run("wait 1");
			// An unchanged x over a further second shows Stop turned the motors off; the LED is
			// off as well.
			Assert.Equal(x, cube.x);
			Assert.Equal((0, 0, 0), cube.LedColor);
			// The sound block in cell (0,0) is switched to a preset and run again.
			main.getCurPanelBlks().listBlocksMain.getBlkByMesh(new Point(0, 0)).setBlkDispData(ENBlkBaseDataType.selectUniv, "1003");
			Scene.run("click btnRun", "wait 0.5");
			Assert.Equal("preset 3 vol 100", cube.LastSound);
		}

		[Fact]
		public void lightBlackTurnsTheLedOff()
		{
			startConnected(-1);
			put("BlkToioLight", 0, null, null, "Red");
			put("BlkCtrlSleep", 1, "1000");
			put("BlkToioLight", 2, null, null, "Black");
			put("BlkCtrlSleep", 3, "3000");
			Scene.run("click btnRun", "wait 0.5");
			Assert.Equal((255, 0, 0), cube.LedColor);
			Scene.run("wait 1.5");
			// The trailing 3000 ms sleep keeps the program running, so the LED is seen turned off
			// by the Black block and not by the end of the run.
			Assert.True(running());
			Assert.Equal((0, 0, 0), cube.LedColor);
		}

		[Fact]
		public void buttonIsOneWhilePressedAndCollisionOneWhenDetected()
		{
			startConnected(-1);
			// Button writes to R0 and collision to R1 through their first targets.
			put("BlkToioButton", 0).setBlkDispData(ENBlkBaseDataType.tgt1, 0);
			put("BlkToioCollision", 1).setBlkDispData(ENBlkBaseDataType.tgt1, 1);
			// The cube's flags are set before each run and read while it runs.
			cube.isPressed = true;
			Scene.run("click btnRun", "wait 1");
			Assert.Equal(("1", "0"), (reg(0), reg(1)));
			cube.isPressed = false;
			cube.isCollisionDetected = true;
			Scene.run("click btnRun", "wait 1");
			Assert.Equal(("0", "1"), (reg(0), reg(1)));
		}

		[Fact]
		public void runRefusesToioProgramsWithoutTheOptionAConnectionOrAMat()
		{
			startToio();
			put("BlkToioMattPos", 0);
			Scene.run("click btnRun", "wait 0.5");
			Assert.StartsWith("[R1021]", message());
			// Connecting changes the refusal from R1021 to R1017.
			Scene.run("click DlgMessage/pnlDialog/btnOK", "click btnToioConn", "wait 2", "click btnRun", "wait 0.5");
			Assert.StartsWith("[R1017]", message());
			// Toio was turned on by startToio, so this click turns the option off, giving R1026.
			Scene.run("click DlgMessage/pnlDialog/btnOK", "click btnMenuOpen", "click btnMnuOption", "click tglUseToioBlocks", "click DlgOption/pnlDialog/btnOK");
			Scene.run("click btnRun", "wait 0.5");
			Assert.StartsWith("[R1026]", message());
		}

		[Fact]
		public void aCubeDisconnectedDuringTheRunStopsItWithR1022()
		{
			startConnected(-1);
			put("BlkCtrlSleep", 0, "1000");
			put("BlkToioLight", 1, null, null, "Red");
			Scene.run("click btnRun", "wait 0.3");
			// The connection drops during the first block's 1 s sleep, before the light block
			// runs.
			cube.isConnected = false;
			Scene.run("wait 2");
			Assert.StartsWith("[R1022]", message());
			Assert.False(running());
			Assert.Equal("Not connected", text("lblToioConnStatus"));
		}

	}
}
