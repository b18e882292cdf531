/*
 * Tests user blocks (sub-programs) only through typed clicks, drags and text, reading results from
 * CanvMain's list of user-block managers, the current manager and its header. Each test starts a
 * new scene at the advanced level and makes the named user blocks, which leaves the last one open.
 * The count of managers includes Main, so one user block gives 2 and deleting it leaves one. Line
 * arrays shared between tests build a sub that adds one to R0 and call it twice from Main; run
 * results are read from R0's display.
 */
using System.Linq;
using Xunit;

namespace ProgrammingBlock.Tests
{
	/// <summary>User blocks (sub-programs): made, edited, called and deleted by typed input.</summary>
	public class UserBlockTests
	{
		/// <summary>
		/// The message dialog's text, where the error codes appear.
		/// </summary>
		const string Msg = "DlgMessage/pnlDialog/scrMessage";
		/// <summary>
		/// The user block in the palette, used as the source of drags and double-clicks.
		/// </summary>
		const string PaletBlkUser = "panelPalet/Viewport/Content/BlkUser";

		/// <summary>Starts afresh at the advanced level (the option dialog asks to switch) and makes the user blocks.</summary>
		static string start(params string[] titles)
		{
			string data = Scene.start();
			// This OK accepts the message that the options click brings up, switching to the
			// advanced level.
			Scene.run("click btnMenuOpen", "click btnMnuOption", "click btnOK");
			// User blocks are made in order, so the last title given is the one left open.
			foreach (string t in titles) Scene.run(newBlk(t));
			return data;
		}

		/// <summary>
		/// Given as lines so a test can run them or reuse the dialog after an error.
		/// </summary>
		static string[] newBlk(string title) => new[] { "click btnNewBlkUser", "type inpText " + title, "click DlgInput/pnlDialog/btnOK" };

		static CanvMain main => Scene.comp<CanvMain>("CanvMain");
		/// <summary>
		/// Reads Main when the main program is shown.
		/// </summary>
		static string title => main.getCurBlkUserMng().getBlkUserTitle();
		/// <summary>
		/// Tests look for the quoted value in what show prints for R0's display.
		/// </summary>
		static string r0 => Scene.run("show pnlRegItem0/inpReg/pnlNumQuavedexBase/txtMain");

		/// <summary>In the shown user block: R0 = R0 + 1 (the first source switched to a register in large edit mode).</summary>
		static readonly string[] addOneToR0 = { "drag BlkRegPlus 450 400", "click PanelBlks/Viewport/Content/BlkRegPlus",
			"click PanelBlks/Viewport/Content/BlkRegPlus", "click CanvMain/BlkRegPlus/imgBlkBaseBack/txbFromVar1", "click btnSelVarReg", "click 1200,100" };

		/// <summary>Back in Main, the palette scrolled to the user category and the user block placed twice (apart, so no double-click).</summary>
		static readonly string[] callTwiceFromMain = { "click btnCloseBlkUser", "drag 360,300 360 900",
			"drag " + PaletBlkUser + " 450 400", "wait 0.5", "drag " + PaletBlkUser + " 540 400", "wait 0.5" };

		[Fact]
		public void newUserBlockRefusesMainAndUsedTitlesThenShowsEmptyGridAndPaletteBlock()
		{
			start();
			Scene.run(newBlk("Main"));
			Assert.Contains("[E1006]", Scene.run("show " + Msg));
			Scene.run("click DlgMessage/pnlDialog/btnOK", "type inpText Sub1", "click DlgInput/pnlDialog/btnOK");
			Assert.Equal("Sub1", title);
			// Newlines become slashes so a block nested under the grid content would show as a
			// path; none may.
			Assert.DoesNotContain("PanelBlks/Viewport/Content/Blk", Scene.run("show PanelBlks").Replace("\n", "/"));
			string palet = Scene.run("show panelPalet");
			Assert.Contains("\"User blocks\"", palet);
			// The palette's user block carries its title label.
			Assert.Contains("lblTitle", palet.Substring(palet.IndexOf("BlkUser [")));
			Scene.run(newBlk("Sub1"));
			Assert.Contains("[E1003]", Scene.run("show " + Msg));
			Scene.run("click DlgMessage/pnlDialog/btnOK", "click DlgInput/pnlDialog/btnCancel");
			// Main plus Sub1; the refused Sub1 and the cancel made nothing.
			Assert.Equal(2, main.getListBlkUserMng().Count);
		}

		[Fact]
		public void userBlockOpensByDoubleClickInPaletteAndOnGrid()
		{
			start("Sub1");
			// The drag scrolls the palette to the user category; two clicks on the same block act
			// as a double-click.
			Scene.run("click btnCloseBlkUser", "drag 360,300 360 900", "click " + PaletBlkUser, "click " + PaletBlkUser);
			Assert.Equal("Sub1", title);
			// The wait keeps the drop apart from the next clicks on the grid block.
			Scene.run("click btnCloseBlkUser", "drag " + PaletBlkUser + " 450 400", "wait 0.5");
			Assert.Equal("Main", title);
			Scene.run("click PanelBlks/Viewport/Content/BlkUser", "click PanelBlks/Viewport/Content/BlkUser");
			Assert.Equal("Sub1", title);
		}

		[Fact]
		public void renameMemoFastestAndProgramMemoEditTheHeaderAndCloseGoesBackToFixedMain()
		{
			start("Sub1", "Sub2");
			Scene.run("click btnChangeBlkUserTitle");
			// The rename dialog starts from the current title, Sub2, the last one made.
			Assert.Contains("\"Sub2\"", Scene.run("show DlgInput/pnlDialog/inpText"));
			Scene.run("type inpText Sub1", "click DlgInput/pnlDialog/btnOK");
			Assert.Contains("[E1003]", Scene.run("show " + Msg));
			Scene.run("click DlgMessage/pnlDialog/btnOK", "type inpText Renamed", "click DlgInput/pnlDialog/btnOK");
			Assert.Equal("Renamed", title);
			Scene.run("type inpBlkUserTitle Typed", "type inpBlkUserMemo memo", "click tglBlkUserFastest", "type inpProgramMemo prog");
			STBlkUserMngHeader h = main.getCurBlkUserMng().getHeader();
			Assert.Equal(("Typed", "memo", true), (h.blkUserTitle, h.blkUserMemo, h.blkUserFastest));
			Assert.Equal("prog", main.getListBlkUserMng().getProgramHeader().programMemo);
			// The palette block's label follows the typed title.
			Assert.Contains("Typed", main.panelPalet.getListBlocksPalet().OfType<BlkUser>().Select(b => b.lblTitle.text));

			Scene.run("click btnCloseBlkUser");
			Assert.Equal("Main", title);
			string bar = Scene.run("show pnlBlkUserBlk");
			foreach (string c in new[] { "inpBlkUserTitle", "btnChangeBlkUserTitle", "inpBlkUserMemo", "tglBlkUserFastest", "btnDelBlkUser", "btnCloseBlkUser" })
				Assert.Contains("disabled", bar.Split('\n').First(l => l.Contains(c + " [")));
			// Typing into a disabled field reports it instead of changing the title.
			Assert.Contains("disabled", Scene.run("type inpBlkUserTitle Other"));
		}

		[Fact]
		public void deleteIsRefusedWhileUsedElseAskedFirst()
		{
			start("Sub1");
			Scene.run("click btnCloseBlkUser", "drag 360,300 360 900", "drag " + PaletBlkUser + " 450 400", "wait 0.5",
				"click PanelBlks/Viewport/Content/BlkUser", "click PanelBlks/Viewport/Content/BlkUser", "click btnDelBlkUser");
			// Delete is refused with E1007 while the block is placed in Main.
			Assert.Contains("[E1007]", Scene.run("show " + Msg));
			Scene.run("click DlgMessage/pnlDialog/btnOK", "click btnCloseBlkUser", "click PanelBlks/Viewport/Content/BlkUser",
				"click btnTrashCan", "click DlgMessage/pnlDialog/btnOK", "wait 0.5", "click " + PaletBlkUser, "click " + PaletBlkUser, "click btnDelBlkUser");
			Assert.Contains("[E3004]", Scene.run("show " + Msg));
			Scene.run("click DlgMessage/pnlDialog/btnCancel");
			// Cancel keeps both managers.
			Assert.Equal(2, main.getListBlkUserMng().Count);
			Scene.run("click btnDelBlkUser", "click DlgMessage/pnlDialog/btnOK");
			// Only Main is left, the view returns to it and the palette has no user block.
			Assert.Single(main.getListBlkUserMng());
			Assert.Equal("Main", title);
			Assert.DoesNotContain("BlkUser", Scene.run("show panelPalet"));
		}

		[Fact]
		public void calledTwiceAUserBlockKeepsOnlyTheReturnMarkedRegister()
		{
			start("Sub1");
			Scene.run(addOneToR0);
			Scene.run(callTwiceFromMain);
			Scene.run("click btnRun", "wait 3");
			// Without a return marker the sub's changes to R0 are dropped, so R0 stays 0 after two
			// calls; with BlkRegReturn added it reads 2.
			Assert.Contains("\"0\"", r0);
			Scene.run("click PanelBlks/Viewport/Content/BlkUser", "click PanelBlks/Viewport/Content/BlkUser",
				"drag BlkRegReturn 540 400", "click btnCloseBlkUser", "click btnRun", "wait 3");
			Assert.Contains("\"2\"", r0);
		}

		static string titlesWhileRunning()
		{
			string seen = Scene.run("click btnRun");
			// Sixty samples 0.02 s apart, joined, so a panel shown only briefly during the run is
			// still caught.
			for (int i = 0; i < 60; i++) seen += Scene.run("wait 0.02", "show inpBlkUserTitle/Text");
			return seen;
		}

		[Fact]
		public void calledPanelIsShownUnlessFastest()
		{
			start("Sub1");
			Scene.run(addOneToR0);
			Scene.run(callTwiceFromMain);
			Assert.Contains("Sub1", titlesWhileRunning());
			// With Fastest on, the called sub's panel is never shown.
			Scene.run("click PanelBlks/Viewport/Content/BlkUser", "click PanelBlks/Viewport/Content/BlkUser", "click tglBlkUserFastest", "click btnCloseBlkUser");
			Assert.DoesNotContain("Sub1", titlesWhileRunning());
		}

		[Fact]
		public void aUserBlockCallingItselfStopsWithR1004()
		{
			start("Rec");
			// Rec is made fastest, its own palette block is dropped inside it, and it is then
			// called from Main.
			Scene.run("click tglBlkUserFastest", "drag 360,300 360 900", "drag " + PaletBlkUser + " 450 400", "wait 0.5",
				"click btnCloseBlkUser", "drag " + PaletBlkUser + " 450 400", "click btnRun", "wait 3");
			Assert.Contains("[R1004]", Scene.run("show " + Msg));
		}

		[Fact]
		public void undoAndRedoNewRenameMemoAndDelete()
		{
			start("Sub1");
			Scene.run("type inpBlkUserTitle Sub2", "type inpBlkUserMemo memo", "click btnDelBlkUser", "click DlgMessage/pnlDialog/btnOK");
			Assert.Single(main.getListBlkUserMng());
			// The first undo brings back the deleted block with its title and memo.
			Scene.run("click btnUndo");
			Assert.Equal(("Sub2", "memo"), (title, main.getCurBlkUserMng().getBlkUserMemo()));
			// Two more undos take back the memo and then the rename, giving Sub1 with an empty
			// memo.
			Scene.run("click btnUndo", "click btnUndo");
			Assert.Equal(("Sub1", ""), (title, main.getCurBlkUserMng().getBlkUserMemo()));
			// The fourth undo takes back making the block.
			Scene.run("click btnUndo");
			Assert.Single(main.getListBlkUserMng());
			Assert.DoesNotContain("BlkUser", Scene.run("show panelPalet"));
			// Three redos make, rename and add the memo again; the fourth deletes it.
			Scene.run("click btnRedo", "click btnRedo", "click btnRedo");
			Assert.Equal(("Sub2", "memo"), (title, main.getCurBlkUserMng().getBlkUserMemo()));
			Scene.run("click btnRedo");
			Assert.Single(main.getListBlkUserMng());
		}

		[Fact]
		public void userBlocksAreSavedAndOpenedWithTheProgram()
		{
			string data = start("Sub1");
			Scene.run(addOneToR0);
			Scene.run("drag BlkRegReturn 540 400", "type inpBlkUserMemo memo");
			Scene.run(callTwiceFromMain);
			// The program is saved as prog in the test's data folder.
			Scene.run("click btnMenuOpen", "click btnMnuSave", "type inpFileName prog", "click DlgFileList/pnlDialog/btnOK");

			Scene.start(data);
			// After starting again on the same folder the saved file is opened and run, giving 2
			// in R0.
			Scene.run("click btnMenuOpen", "click btnMnuOpen", "click txtFileName", "click DlgFileList/pnlDialog/btnOK", "click btnRun", "wait 3");
			Assert.Contains("\"2\"", r0);
			BlkUserMng sub = main.getListBlkUserMng().getMngByBlkUserID("P1");
			// The sub keeps its title and memo and both blocks, the add and the return.
			Assert.Equal(("Sub1", "memo", 2), (sub.getBlkUserTitle(), sub.getBlkUserMemo(), sub.getListBlocksMain().Count));
			Assert.Contains("Sub1", main.panelPalet.getListBlocksPalet().OfType<BlkUser>().Select(b => b.lblTitle.text));
		}
	}
}
