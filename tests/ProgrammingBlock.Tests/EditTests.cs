/*
 * Drives the whole app through typed commands given to Scene.run (drag, click, select, type, key,
 * wait, show) and checks the grid's blocks, their edit data and the dialogs. Each fact calls
 * Scene.start first. Targets are either object paths under the palette (P) or the grid (G), or
 * screen points from cell. grid and withTargets print the grid as text sorted by row and then by
 * column, so one string comparison checks the whole layout. Facts that need the undo buttons first
 * switch level through the option dialog, which moves the grid origin.
 */
using System.Linq;
using ProgrammingBlock;
using Xunit;

namespace ProgrammingBlock.Tests
{
	/// <summary>Editing a program by typed input: place, select, move, edit, delete, copy/paste, undo/redo.</summary>
	public class EditTests
	{
		const string P = "panelPalet/Viewport/Content/", G = "PanelBlks/Viewport/Content/";

		// Screen centre of grid cell (c, r) at novice level (grid from 334,600 down, cells of 90).
		static string cell(int c, int r) { return (381 + 90 * c) + " " + (553 - 90 * r); }

		/// <summary>
		/// The component is looked up on every use, so it always belongs to the scene the latest
		/// Scene.start built.
		/// </summary>
		static PanelBlks blks { get { return Scene.comp<PanelBlks>("PanelBlks"); } }

		/// <summary>The grid's blocks as "Name@x,y", selected ones marked with *, in row order.</summary>
		static string grid()
		{
			PanelBlks p = blks;
			// Sorting by Y and then by X makes the text independent of the list's own order, e.g.
			// "BlkTTLMove@1,1 BlkRegPlus@2,1*".
			return string.Join(" ", p.listBlocksMain.OrderBy(b => b.getMeshPos().Y).ThenBy(b => b.getMeshPos().X)
				.Select(b => b.name + "@" + b.getMeshPos().X + "," + b.getMeshPos().Y + (p.chkBlkSelected(b) ? "*" : "")));
		}

		/// <summary>
		/// First throws when no block has that name; with duplicate names it takes the first in
		/// list order.
		/// </summary>
		static STBlkDispData data(string blk) { return blks.listBlocksMain.First(b => b.name == blk).getBlkDispData(); }

		[Fact]
		public void blocksArePlacedByDragAndByDoubleTapButNotOnATakenCell()
		{
			Scene.start();
			Scene.run("drag " + P + "BlkTTLMove " + cell(1, 1));
			// Clicking a palette block and then double-clicking a cell also places it. cell(3, 1)
			// gives "651 463", and Replace turns that into the "651,463" form click takes.
			Scene.run("click " + P + "BlkTTLRotate", "click " + cell(3, 1).Replace(' ', ','), "click " + cell(3, 1).Replace(' ', ','));
			// Cell (1, 1) is already taken, so this drop adds no block.
			Scene.run("drag " + P + "BlkRegPlus " + cell(1, 1));
			Assert.Equal("BlkTTLMove@1,1 BlkTTLRotate@3,1", grid());
		}

		[Fact]
		public void blocksAreSelectedByTapAndByLongPressRange()
		{
			Scene.start();
			Scene.run("drag " + P + "BlkTTLMove " + cell(1, 1), "drag " + P + "BlkRegPlus " + cell(2, 1), "drag " + P + "BlkTTLRotate " + cell(2, 3));
			Scene.run("click " + G + "BlkRegPlus");
			Assert.Equal("BlkTTLMove@1,1 BlkRegPlus@2,1* BlkTTLRotate@2,3", grid());
			// The range runs from y 380 to 590, so it covers row 1 (y 463) but not BlkTTLRotate at
			// cell (2, 3), whose y is 283.
			Scene.run("drag 1200,590 400,380 1");
			Assert.Equal("BlkTTLMove@1,1* BlkRegPlus@2,1* BlkTTLRotate@2,3", grid());
		}

		[Fact]
		public void draggingASelectedBlockMovesAllSelected()
		{
			Scene.start();
			Scene.run("drag " + P + "BlkTTLMove " + cell(1, 1), "drag " + P + "BlkRegPlus " + cell(2, 1));
			// Moving BlkTTLMove from (1,1) to (3,2) shifts every selected block by (+2, +1), so
			// BlkRegPlus goes from (2,1) to (4,2).
			Scene.run("drag 1200,590 400,380 1", "drag " + G + "BlkTTLMove " + cell(3, 2));
			Assert.Equal("BlkTTLMove@3,2* BlkRegPlus@4,2*", grid());
		}

		[Fact]
		public void editModeDropdownsAndVarRegButtonChangeTheBlock()
		{
			Scene.start();
			Scene.run("drag " + P + "BlkRegPlus " + cell(1, 1), "drag " + P + "BlkTTLMove " + cell(1, 3));
			// Two clicks on a grid block open it under CanvMain for editing. The field click
			// followed by btnSelVarReg switches the second operand from a variable to a register,
			// whose combo then selects 5.
			Scene.run("click " + G + "BlkRegPlus", "click " + G + "BlkRegPlus", "select CanvMain/BlkRegPlus/cmbTgt1 3",
				"click CanvMain/BlkRegPlus/imgBlkBaseBack/txbFromVar2", "click btnSelVarReg", "select CanvMain/BlkRegPlus/cmbFromReg2 5");
			Scene.run("click " + G + "BlkTTLMove", "click " + G + "BlkTTLMove", "select CanvMain/BlkTTLMove/cmbSelect1 1");
			STBlkDispData plus = data("BlkRegPlus");
			Assert.Equal(3, plus.tgt1);
			Assert.Equal(ENSelVarReg.Reg, plus.fromSel2);
			Assert.Equal(5, plus.fromReg2);
			Assert.Equal("No", data("BlkTTLMove").selectUniv);
		}

		[Fact]
		public void varRegSwitchIsAChangeAndIsUndoneAndRedone()
		{
			Scene.start();
			// Advanced level, for the undo buttons.
			Scene.run("click btnMenuOpen", "click btnMnuOption", "click DlgMessage/pnlDialog/btnOK");
			// Saving as "vr" before the switch makes the later switch an unsaved change.
			Scene.run("drag " + P + "BlkRegPlus 509 403", "click btnMenuOpen", "click btnMnuSave", "type inpFileName vr",
				"click DlgFileList/pnlDialog/btnOK");
			Scene.run("click " + G + "BlkRegPlus", "click " + G + "BlkRegPlus", "click CanvMain/BlkRegPlus/imgBlkBaseBack/txbFromVar2",
				"click btnSelVarReg", "click btnUndo");
			Assert.Equal(ENSelVarReg.Var, data("BlkRegPlus").fromSel2);
			Scene.run("click btnRedo");
			Assert.Equal(ENSelVarReg.Reg, data("BlkRegPlus").fromSel2);
			// New shows E3002 here because the switch, redone after the save, is still a change.
			Assert.Contains("[E3002]", Scene.run("click 1500,100", "wait 0.3", "click btnMenuOpen", "click btnMnuNew", "show DlgMessage"));
		}

		[Fact]
		public void numberKeyboardAndPhysicalKeysEditTheNumberAndLongPressShowsAll()
		{
			Scene.start();
			Scene.run("drag " + P + "BlkRegPlus " + cell(1, 1), "click " + G + "BlkRegPlus", "click " + G + "BlkRegPlus");
			string f = "CanvMain/BlkRegPlus/imgBlkBaseBack/txbFromVar1";
			// Trace: 7, ".", 5 give "7.5". Left puts the cursor before 5, BS removes ".", Right
			// moves back to the end, and Minus appends, giving "75-".
			Scene.run("click " + f, "click btnKey7", "click btnKeyPeriod", "click btnKey5", "click btnKeyLeft", "click btnKeyBS",
				"click btnKeyRight", "click btnKeyMinus");
			Assert.Equal("75-", data("BlkRegPlus").fromVar1);
			// Physical keys edit the same text: Backspace removes "-", then "2" and "." give
			// "752.".
			Scene.run("key Backspace", "key 2", "key Period");
			Assert.Equal("752.", data("BlkRegPlus").fromVar1);
			Assert.Contains("\"752.\"", Scene.run("click " + f + " 2", "show pnlNumQuavedexShowAll"));
			// Once the keyboard closes, the block goes back from CanvMain to the grid's content
			// object.
			Scene.run("wait 2.5", "click btnKeyClose");
			Assert.Equal(blks.goContent.transform, blks.listBlocksMain[0].transform.parent);
			Assert.Contains("inpNumQuavedexKeyboard [-", Scene.run("show CanvMain"));
		}

		[Fact]
		public void dragInANumberSelectsUpToThePointerAndALongDecimalShowsItsStart()
		{
			Scene.start();
			string f = "CanvMain/BlkRegPlus/imgBlkBaseBack/txbFromVar";
			Scene.run("drag " + P + "BlkRegPlus " + cell(1, 1), "click " + G + "BlkRegPlus", "click " + G + "BlkRegPlus", "click " + f + "1");
			foreach (char c in "123456789") Scene.run("key " + c);
			// "123456789" ends at the right edge, 13 pixels a digit: the press at the centre is before "4", 597 is left of the middle of "8".
			Scene.run("drag " + f + "1 597 375");
			Scene.comp<InpNumQuavedex>(f + "1").getSelection(out int from, out int to);
			// The selection spans from the press point to where the drag ends: characters 3 to 6
			// of "123456789".
			Assert.Equal((3, 6), (from, to));

			Scene.run("click " + f + "2", "key Period");
			foreach (char c in "1234567890123") Scene.run("key " + c);
			Scene.run("click btnKeyClose", "wait 0.2");
			string g = G + "BlkRegPlus/imgBlkBaseBack/txbFromVar2/pnlNumQuavedexBase";
			// A "." followed by 13 digits overflows the field; after closing, the first character
			// lies within 20 pixels of the panel's left edge, so the start of the number shows.
			Assert.InRange(left(g + "/txtMain"), left(g) - 20, left(g) + 20);
		}

		/// <summary>The screen x of the object's rect, or of its text's first character when it is a Text.</summary>
		static float left(string name)
		{
			UnityEngine.GameObject go = ProgrammingBlockHost.HostConsole.Find(name);
			UnityEngine.UI.Text t = go.GetComponent<UnityEngine.UI.Text>();
			// A Text is measured at its first generated character's cursor position, anything else
			// at its rect's lower-left corner; either way the point is local and is converted to
			// world space before x is read.
			UnityEngine.Vector3 local = t != null ? (UnityEngine.Vector3)t.cachedTextGenerator.characters[0].cursorPos : (UnityEngine.Vector3)((UnityEngine.RectTransform)go.transform).rect.min;
			return go.transform.TransformPoint(local).x;
		}

		[Fact]
		public void fullWidthDigitFromTheKeyboardPathShowsE2001()
		{
			// No key of the host's keyboards gives a full-width digit (see the notes); this feeds one
			// through the call the on-screen keys make.
			Scene.start();
			Scene.run("drag " + P + "BlkRegPlus " + cell(1, 1), "click " + G + "BlkRegPlus", "click " + G + "BlkRegPlus",
				"click CanvMain/BlkRegPlus/imgBlkBaseBack/txbFromVar1");
			Scene.comp<InpNumQuavedexKeyboard>("inpNumQuavedexKeyboard").eventBtn_Click("１");
			Assert.Contains("[E2001]", Scene.run("wait 0.1", "show DlgMessage"));
			// The full-width digit stays in the block's data even though E2001 is shown.
			Assert.Equal("１", data("BlkRegPlus").fromVar1);
		}

		[Fact]
		public void deleteAsksFirstAndCancelKeepsTheBlocks()
		{
			Scene.start();
			Scene.run("drag " + P + "BlkTTLMove " + cell(1, 1), "drag " + P + "BlkRegPlus " + cell(2, 1), "click " + G + "BlkRegPlus");
			Assert.Contains("[E3009]", Scene.run("click btnMenuOpen", "click btnMnuBlkDelete", "show DlgMessage"));
			Scene.run("click DlgMessage/pnlDialog/btnCancel");
			Assert.Equal("BlkTTLMove@1,1 BlkRegPlus@2,1*", grid());
			// The trash can also asks first, and OK removes only the selected block.
			Scene.run("click btnTrashCan", "click DlgMessage/pnlDialog/btnOK");
			Assert.Equal("BlkTTLMove@1,1", grid());
		}

		[Fact]
		public void pasteGoesToTheFirstFreeAreaOrShowsE2003()
		{
			Scene.start();
			Scene.run("drag " + P + "BlkTTLMove " + cell(0, 0), "drag " + P + "BlkTTLRotate " + cell(0, 1), "drag " + P + "BlkRegPlus " + cell(14, 6));
			Scene.run("click " + G + "BlkTTLRotate", "click btnMenuOpen", "click btnMnuBlkCopy", "click btnMenuOpen", "click btnMnuBlkPaste");
			// The copy of (0,1) goes to (0,2), the first free cell, and the pasted block becomes
			// the selection.
			Assert.Equal("BlkTTLMove@0,0 BlkTTLRotate@0,1 BlkTTLRotate@0,2* BlkRegPlus@14,6", grid());
			// The whole grid width and 7 rows: the only places start on taken cells of column 0.
			Scene.run("drag 1800,595 340,5 1", "click btnMenuOpen", "click btnMnuBlkCopy", "click btnMenuOpen", "click btnMnuBlkPaste");
			Assert.Contains("[E2003]", Scene.run("show DlgMessage"));
			// A failed paste adds nothing, so the count stays at 4.
			Assert.Equal(4, blks.listBlocksMain.Count);
		}

		[Fact]
		public void undoAndRedoEachEditWithTheButtonsEnabledOnlyWhenUsable()
		{
			Scene.start();
			Scene.run("click btnMenuOpen", "click btnMnuOption", "click DlgMessage/pnlDialog/btnOK");
			// Advanced level: the grid starts at 372,450, cells of 90.
			Assert.Contains("btnUndo [372,450,77,150] sprite=btnUndo disabled", Scene.run("show pnlBlkUserUndo"));
			// On the advanced grid, 509,403 falls in cell (1,0): (509-372)/90 = 1.5 and
			// (450-403)/90 = 0.5. Later, 689,313 falls in (3,1).
			Scene.run("drag " + P + "BlkRegPlus 509 403", "click " + G + "BlkRegPlus", "click " + G + "BlkRegPlus",
				"select CanvMain/BlkRegPlus/cmbTgt1 2", "click 1500,100", "wait 0.3");
			Scene.run("drag " + G + "BlkRegPlus 689 313");
			Scene.run("click btnMenuOpen", "click btnMnuBlkCopy", "click btnMenuOpen", "click btnMnuBlkPaste");
			Scene.run("click btnTrashCan", "click DlgMessage/pnlDialog/btnOK");
			// After: place, edit, move, paste, delete.
			string[] states = { "", "BlkRegPlus@1,0:0", "BlkRegPlus@1,0:2", "BlkRegPlus@3,1:2", "BlkRegPlus@3,1:2 BlkRegPlus@3,2:2", "BlkRegPlus@3,1:2" };
			// Undo runs from the state before the last edit back to the empty grid, one edit per
			// click.
			for (int i = states.Length - 2; i >= 0; i--)
			{
				Scene.run("click btnUndo");
				Assert.Equal(states[i], withTargets());
			}
			string buttons = Scene.run("show pnlBlkUserUndo");
			Assert.Contains("sprite=btnUndo disabled", buttons);
			Assert.DoesNotContain("sprite=btnRedo disabled", buttons);
			// Redo replays the same states forward, and the redo button is disabled after the last
			// one.
			for (int i = 1; i < states.Length; i++)
			{
				Scene.run("click btnRedo");
				Assert.Equal(states[i], withTargets());
			}
			Assert.Contains("sprite=btnRedo disabled", Scene.run("show pnlBlkUserUndo"));
		}

		static string withTargets()
		{
			// Like grid, but it appends each block's tgt1 in place of the selection mark, so the
			// target edit shows as :0 becoming :2.
			return string.Join(" ", blks.listBlocksMain.OrderBy(b => b.getMeshPos().Y).ThenBy(b => b.getMeshPos().X)
				.Select(b => b.name + "@" + b.getMeshPos().X + "," + b.getMeshPos().Y + ":" + b.getBlkDispData().tgt1));
		}
	}
}
