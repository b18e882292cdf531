/*
 * Checks the option dialog, user level, language, help mode, tooltips, help links, video player
 * and About dialog by typing into the scene. restart gives a fresh scene, or reopens one on a
 * given data path so the settings saved in PlayerPrefs.txt are read again. startAdvanced confirms
 * S1001 once, so later Option clicks open the dialog itself. Assertions read Settings directly or
 * match what show lines print: each object as its name, a bracketed rect, its state or value and
 * its quoted text. stdout and rectOf turn console output and world corners into comparable values.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using ObdeMex;
using Xunit;

namespace ProgrammingBlock.Tests
{
	/// <summary>Options, user level, language, help mode, tooltips, help URL, video and About, typed as a person would.</summary>
	public class OptionTests
	{
		/// <summary>A restart of the host: the settings' initial values, then the scene reads PlayerPrefs.</summary>
		static string restart(string dataPath = null) { return Scene.start(dataPath); }

		/// <summary>Starts afresh and switches to the advanced level through S1001, as the Option menu asks at novice level.</summary>
		static string startAdvanced()
		{
			string dir = restart();
			// At novice level, the OK on S1001 switches the level instead of opening the dialog,
			// so a second Option click is needed to reach the options.
			Scene.run("click btnMenuOpen", "click btnMnuOption", "click DlgMessage/pnlDialog/btnOK");
			return dir;
		}

		[Fact]
		public void optionMenuAtNoviceAsksToSwitchToAdvancedFirst()
		{
			restart();
			Assert.Contains("[S1001]", Scene.run("click btnMenuOpen", "click btnMnuOption", "show DlgMessage"));
			Scene.run("click DlgMessage/pnlDialog/btnCancel");
			Assert.Equal(1, Settings.userLevel);
			Scene.run("click btnMenuOpen", "click btnMnuOption", "click DlgMessage/pnlDialog/btnOK");
			Assert.Equal(2, Settings.userLevel);
			string shown = Scene.run("click btnMenuOpen", "click btnMnuOption", "show DlgOption");
			Assert.Contains("tglUserLevelAdvanced [1040,635,240,40] on", shown);
			Scene.run("click DlgOption/pnlDialog/btnCancel");
		}

		[Fact]
		public void optionDialogAppliesTheSettingsAndTheyComeBackAfterARestart()
		{
			string dir = startAdvanced();
			// Picks index 10 of the mesh columns dropdown and changes several toggles; OK applies
			// them together.
			Scene.run("click btnMenuOpen", "click btnMnuOption", "select drpMeshNumX 10", "click tglMeshSizeL", "click tglPaletBlkSizeXL",
				"click tglNumRegMax", "click tglRegCmtUseDefault", "click tglPaletHide", "click DlgOption/pnlDialog/btnOK");
			Assert.Contains("R19", Scene.run("show pnlRegAreaMain"));
			Assert.True(rectOf("panelPaletBase").xMax <= 40, "palette hidden");

			// Reopens on the same data path, so the register panel and every toggle must come back
			// from the saved settings.
			restart(dir);
			Assert.Contains("R19", Scene.run("show pnlRegAreaMain"));
			string shown = Scene.run("click btnMenuOpen", "click btnMnuOption", "show DlgOption");
			// Each expected line is name, rect, then state. The dropdown shows index 10 with the
			// label "20".
			foreach (string s in new[] { "drpMeshNumX [790,800,140,40] value=10:\"20\"", "tglMeshSizeL [1165,745,115,40] on",
				"tglPaletBlkSizeXL [1290,690,115,40] on", "tglNumRegMax [1040,525,240,40] on", "tglRegCmtUseDefault [790,470,490,40] on",
				"tglPaletHide [790,415,490,40] on", "tglUserLevelAdvanced [1040,635,240,40] on" })
				Assert.Contains(s, shown);
			Scene.run("click DlgOption/pnlDialog/btnCancel");
		}

		[Fact]
		public void defaultsFillTheDialogAndCancelChangesNothing()
		{
			string dir = startAdvanced();
			// Read before the dialog opens, so the file can be compared after Cancel.
			string prefs = File.ReadAllText(Path.Combine(dir, "PlayerPrefs.txt"));
			// Default fills the toggles with novice, mesh size M and the system language, but only
			// in the dialog. After Cancel, the level, the mesh size and the file are all as
			// before, the XL click included.
			string shown = Scene.run("click btnMenuOpen", "click btnMnuOption", "click tglMeshSizeXL", "click btnShowDefault", "show DlgOption");
			Assert.Contains("tglUserLevelNovice [790,635,240,40] on", shown);
			Assert.Contains("tglMeshSizeM [1040,745,115,40] on", shown);
			Assert.Contains("tglLangSystem [790,360,200,40] on", shown);
			Scene.run("click DlgOption/pnlDialog/btnCancel");
			Assert.Equal(2, Settings.userLevel);
			Assert.Equal(90f, Settings.meshSize.x);
			Assert.Equal(prefs, File.ReadAllText(Path.Combine(dir, "PlayerPrefs.txt")));
		}

		[Fact]
		public void noviceLevelHasFewerLargerPaletteBlocksAndNoPauseStepOrFastest()
		{
			startAdvanced();
			string adv = Scene.run("show panelPalet", "show pnlCommandArea");
			Assert.Contains("BlkCtrlWhile", adv);
			Assert.Contains("btnRunPause", adv);
			// Width of a palette block at advanced level; after the switch to novice the same
			// block must be wider.
			float wAdv = rectOf("BlkTTLMove").width;
			Scene.run("click btnMenuOpen", "click btnMnuOption", "click tglUserLevelNovice", "click DlgOption/pnlDialog/btnOK");
			string nov = Scene.run("show panelPalet", "show pnlCommandArea");
			foreach (string s in new[] { "BlkCtrlWhile", "btnRunPause", "btnRunStepin", "tglRunSpeedFastest" }) Assert.DoesNotContain(s, nov);
			Assert.True(rectOf("BlkTTLMove").width > wAdv);
			Assert.Equal(1, Settings.userLevel);
		}

		[Fact]
		public void languageChoiceAsksForARestartAndTheTextsChangeAfterIt()
		{
			string dir = startAdvanced();
			// Picks language index 1 through the override. S3001 asks for a restart, and the menu
			// and dialog texts change only after it.
			Scene.run("click btnMenuOpen", "click btnMnuOption", "click tglLangOverride", "select drpLangOverride 1", "click DlgOption/pnlDialog/btnOK");
			Assert.Contains("[S3001]", Scene.run("show DlgMessage"));
			Scene.run("click DlgMessage/pnlDialog/btnOK");
			restart(dir);
			Assert.Contains("\"オプション\"", Scene.run("show btnMnuOption"));
			string shown = Scene.run("click btnMenuOpen", "click btnMnuOption", "show DlgOption");
			Assert.Contains("\"言語\"", shown);
			Assert.Contains("tglLangOverride [1000,360,200,40] on", shown);
			Assert.Contains("value=1:\"日本語\"", shown);
			Scene.run("click DlgOption/pnlDialog/btnCancel");
		}

		[Fact]
		public void useToioBlocksShowsS2006AndPutsTheToioBlocksInThePalette()
		{
			// The platform variable is set for this test only and cleared in finally, so it does
			// not carry into later tests in the process.
			Environment.SetEnvironmentVariable("PB_PLATFORM", "OSXPlayer");
			try
			{
				startAdvanced();
				// Ticking the toio toggle shows S2006. The dialog's OK then sets the flag and adds
				// toio blocks to the palette.
				Assert.Contains("[S2006]", Scene.run("click btnMenuOpen", "click btnMnuOption", "click tglUseToioBlocks", "show DlgMessage"));
				Scene.run("click DlgMessage/pnlDialog/btnOK", "click DlgOption/pnlDialog/btnOK");
				Assert.True(Settings.flgUseToioBlocks);
				Assert.Contains("BlkToioMove", Scene.run("show panelPalet"));
			}
			finally { Environment.SetEnvironmentVariable("PB_PLATFORM", null); }
		}

		[Fact]
		public void helpModeExplainsWhatIsTappedAndEndsByItselfWhenIdle()
		{
			restart();
			// In help mode a click shows the tooltip of what was clicked, and the mode stays on
			// across clicks. After a 35 second wait with no input it is off.
			Scene.run("click btnShowHelp", "click btnMnuHelpMode", "click btnRun");
			Assert.Contains("\"Run the program.\"", Scene.run("show pnlToolTip"));
			Scene.run("click BlkTTLMove");
			Assert.Contains("Move the turtle forward", Scene.run("show pnlToolTip"));
			Assert.True(Scene.comp<PnlShowHelp>("pnlShowHelp").getShowHelpShowing());
			Scene.run("wait 35");
			Assert.False(Scene.comp<PnlShowHelp>("pnlShowHelp").getShowHelpShowing());

			// the option dialog's help button starts it too, with the dialog's own help texts
			Scene.run("click btnMenuOpen", "click btnMnuOption", "click DlgMessage/pnlDialog/btnOK", "click btnMenuOpen", "click btnMnuOption",
				"click DlgOption/pnlDialog/btnShowHelp", "click tglPaletHide");
			Assert.Contains("\"Hide the palette while it is not used.\"", Scene.run("show pnlToolTip"));
			// Closing the tooltip and pressing the dialog's help button again ends the mode.
			Scene.run("click pnlToolTip", "click DlgOption/pnlDialog/btnShowHelp");
			Assert.False(Scene.comp<PnlShowHelp>("pnlShowHelp").getShowHelpShowing());
			Scene.run("click DlgOption/pnlDialog/btnCancel");
		}

		[Fact]
		public void tapOnAPaletteBlockShowsItsTooltip()
		{
			restart();
			Scene.run("click BlkTTLRotate");
			Assert.Equal(CommonSub.getResourceString("Str_ToolTip_BlkTTLRotate"), Scene.comp<Text>("txtToolTip").text);
			Assert.True(find("pnlToolTip").activeInHierarchy);
		}

		[Fact]
		public void helpUrlOpensTheHelpPageAddress()
		{
			restart();
			// Captures console output around the two clicks and expects the base and help
			// addresses joined on one line.
			Assert.Contains("OpenURL: " + CommonSub.getResourceString("Str_ProgramBaseURL") + CommonSub.getResourceString("Str_ProgramURLHelp") + "\n",
				stdout("click btnShowHelp", "click btnMnuHelpUrl"));
		}

		[Fact]
		public void videoDialogPlaysPausesSeeksMutesAndExits()
		{
			restart();
			Scene.run("click btnShowHelp", "click btnMnuHelpVideo", "wait 1");
			VideoPlayer vp = Scene.comp<VideoPlayer>("vdoPlayer");
			Assert.True(vp.isPlaying);
			Assert.InRange(vp.frame, 20, 40);
			Scene.run("click btnPause", "wait 1");
			Assert.True(vp.isPaused);
			long f = vp.frame;
			Scene.run("click btnForward");
			// While paused, Forward and Backward each move by 100 frames, so together they cancel
			// out.
			Assert.Equal(f + 100, vp.frame);
			Scene.run("click btnBackward");
			Assert.Equal(f, vp.frame);
			Scene.run("click btnMute");
			Assert.Equal(0f, vp.GetDirectAudioVolume(0));
			Rect bar = rectOf("pnlProgress");
			// Clicks three quarters along the progress bar at its vertical middle; the seek must
			// land on frame 225.
			Scene.run("click " + (int)(bar.x + bar.width * 0.75f) + "," + (int)bar.center.y);
			Assert.Equal(225, vp.frame);
			Scene.run("click btnPlay", "wait 1");
			Assert.True(vp.isPlaying);
			Assert.InRange(vp.frame, 250, 260);
			Scene.run("click btnRewind");
			Assert.InRange(vp.frame, 0, 5);
			Scene.run("click btnExit", "wait 0.1");
			// After Exit the dialog is inactive, which show prints as no active object.
			Assert.Contains("no active object", Scene.run("show DlgVideo"));
		}

		[Fact]
		public void aboutShowsTheVersionCopiesAndOpensTheUrlAndLoadsTheCredits()
		{
			restart();
			string shown = Scene.run("click btnShowHelp", "click btnMnuHelpAbout", "show DlgAbout");
			Assert.Contains("\"Version 1.0.0\"", shown);
			string url = CommonSub.getResourceString("Str_ProgramBaseURL");
			Scene.run("click btnURLCopy");
			Assert.Equal(url, GUIUtility.systemCopyBuffer);
			Assert.Contains("OpenURL: " + url + "\n", stdout("click btnURLOpen"));
			// Each credits button loads its text into the same field; only the start of that text
			// is checked.
			foreach ((string b, string head) in new[] { ("btnShowNotoFont", "Noto"), ("btnShowWebGLInput", "WebGLInput"),
				("btnShowToioSDK", "toio SDK"), ("btnShowContract", "Block Programming") })
			{
				Scene.run("click " + b);
				Assert.StartsWith(head, Scene.comp<Text>("txtShowCreditInfo").text);
			}
			Scene.run("click DlgAbout/pnlDialog/btnOK");
		}

		/// <summary>What the typed lines print on standard output (Application.OpenURL prints there).</summary>
		static string stdout(params string[] lines)
		{
			// The console writer is swapped only for the run and restored in finally, so a failing
			// line cannot leave output captured. Carriage returns are stripped so checks can match
			// on \n alone.
			TextWriter old = Console.Out;
			StringWriter sw = new StringWriter();
			Console.SetOut(sw);
			try { Scene.run(lines); }
			finally { Console.SetOut(old); }
			return sw.ToString().Replace("\r", "");
		}

		static GameObject find(string name) => ProgrammingBlockHost.HostConsole.Find(name);

		static Rect rectOf(string name)
		{
			Vector3[] c = new Vector3[4];
			find(name).GetComponent<RectTransform>().GetWorldCorners(c);
			// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0
			// and 2 give the origin and the size.
			return new Rect(c[0].x, c[0].y, c[2].x - c[0].x, c[2].y - c[0].y);
		}
	}
}
