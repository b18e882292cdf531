/*
 * Drives the host scene through typed lines to check the program file workflow: saving to and
 * opening from the MyBlocks folder under the data path, renaming and deleting in the file list,
 * the clipboard and URL loaders, load errors, exit, Escape and Copy. Scene.start gives a fresh
 * scene and returns its data path. Passing that path back to Scene.start restarts on the same
 * files, which is how saved programs and settings are checked across a restart. Scene.run runs
 * click, drag, type, key and wait lines in order and returns what show lines print. Tests assert
 * on the bracketed code at the start of the message text.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using ProgrammingBlockHost;
using Xunit;

namespace ProgrammingBlock.Tests
{
	/// <summary>New, open, save, the file list, the clipboard, load errors, exit, Esc and Copy (issue 6).</summary>
	public class FileTests
	{
		/// <summary>
		/// Path prefixes for the message dialog and the file list dialog. Both dialogs have a
		/// btnOK, so clicks on shared button names need the prefix to reach the right one.
		/// </summary>
		const string Msg = "DlgMessage/pnlDialog/", Files = "DlgFileList/pnlDialog/";

		static string folder(string dataPath) { return Path.Combine(dataPath, "MyBlocks"); }
		static string message() { return Scene.comp<Text>("txtMessage").text; }
		/// <summary>
		/// Checks that the grid's mesh was printed, so a DoesNotContain on the result cannot pass
		/// just because the grid was not found.
		/// </summary>
		static string blocks()
		{
			string shown = Scene.run("show PanelBlks");
			Assert.Contains("panelBlksMesh", shown);
			return shown;
		}
		static string placePlusTimes()
		{
			return Scene.run("drag BlkRegPlus 741 553", "drag BlkRegMultiply 831 553");
		}

		[Fact]
		public void savedProgramOpensAfterARestartWithTheSameBlocksAndRegisters()
		{
			string data = Scene.start();
			placePlusTimes();
			Scene.run("click btnMenuOpen", "click btnMnuSave", "type inpFileName prog", "click " + Files + "btnOK");
			Assert.Contains("prog.blk", Scene.comp<Text>("txtCanvMainTitle").text);
			string xml = File.ReadAllText(Path.Combine(folder(data), "prog.blk"));
			// The saved text must begin with this exact XML declaration, CRLF line breaks and
			// four-space indent, not merely contain the elements.
			Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Programs>\r\n    <Version>", xml);
			Assert.Contains("<Block BlockType=\"BlkRegMultiply\">", xml);

			// Restarts on the same data path; with prog.blk the only file, the first list item
			// opened next is the file the first scene wrote.
			Scene.start(data);
			Scene.run("click btnMenuOpen", "click btnMnuOpen", "click pnlFileItemTemplate(Clone)", "click " + Files + "btnOK");
			Assert.Contains("prog.blk", Scene.comp<Text>("txtCanvMainTitle").text);
			Assert.Contains("BlkRegMultiply", blocks());
			Scene.run("click btnRun", "wait 3");
			Assert.Contains("\"4\"", Scene.run("show pnlRegItem0"));
		}

		[Fact]
		public void saveAsWarnsBeforeOverwritingAndCancelKeepsTheFile()
		{
			string data = Scene.start();
			Scene.run("drag BlkRegPlus 741 553", "click btnMenuOpen", "click btnMnuSaveAs", "type inpFileName a", "click " + Files + "btnOK");
			string path = Path.Combine(folder(data), "a.blk");
			string first = File.ReadAllText(path);
			// Save As on a named program prefills the current name, so OK targets the existing
			// a.blk.
			Scene.run("drag BlkRegMultiply 831 553", "click btnMenuOpen", "click btnMnuSaveAs");
			Assert.Equal("a", Scene.comp<InputField>("inpFileName").text);
			Scene.run("click " + Files + "btnOK");
			// Saving onto an existing file asks with E2005 first, and Cancel must leave the file
			// byte for byte as it was.
			Assert.StartsWith("[E2005]", message());
			Scene.run("click " + Msg + "btnCancel");
			Assert.Equal(first, File.ReadAllText(path));
			// The file list's OK brings the question back, and its OK overwrites the file with the
			// program that now holds the multiply block.
			Scene.run("click " + Files + "btnOK", "click " + Msg + "btnOK");
			Assert.Contains("BlkRegMultiply", File.ReadAllText(path));
		}

		[Fact]
		public void newAndCloseAskToSaveAChangedProgramAndAreRefusedWhileRunning()
		{
			string data = Scene.start();
			Scene.run("drag BlkRegPlus 741 553", "click btnMenuOpen", "click btnMnuNew");
			Assert.StartsWith("[E3002]", message());
			Scene.run("click " + Msg + "btnCancel");
			Assert.Contains("BlkRegPlus", blocks());
			Scene.run("click btnMenuOpen", "click btnMnuNew", "click " + Msg + "btnNO");
			Assert.DoesNotContain("BlkRegPlus", blocks());

			// YES on the close question goes through the save dialog, writes kept.blk and only
			// then clears the grid.
			Scene.run("drag BlkRegPlus 741 553", "click btnMenuOpen", "click btnMnuClose", "click " + Msg + "btnYES",
				"type inpFileName kept", "click " + Files + "btnOK");
			Assert.Contains("BlkRegPlus", File.ReadAllText(Path.Combine(folder(data), "kept.blk")));
			Assert.DoesNotContain("BlkRegPlus", blocks());

			Scene.run("drag BlkRegPlus 741 553");
			// Sets the running status directly instead of running a program, so New and Close are
			// checked against that status alone. Each must show T2002 and leave the blocks in
			// place.
			Scene.comp<RunMain>("pnlCommandArea").setRunningStatus(ENRunningStatus.running);
			Scene.run("click btnMenuOpen");
			foreach (string item in new[] { "btnMnuNew", "btnMnuClose" })
			{
				Scene.run("click " + item);
				Assert.StartsWith("[T2002]", message());
				Scene.run("click " + Msg + "btnOK");
			}
			Assert.Contains("BlkRegPlus", blocks());
		}

		[Fact]
		public void fileListRenamesAndDeletesFiles()
		{
			string data = Scene.start(), dir = folder(data);
			Directory.CreateDirectory(dir);
			// Two program files and one with another extension; only .blk files are listed, so no
			// "c" entry may appear.
			foreach (string f in new[] { "a.blk", "b.blk", "c.txt" }) File.WriteAllText(Path.Combine(dir, f), "x");
			Scene.run("click btnMenuOpen", "click btnMnuOpen");
			Assert.DoesNotContain("\"c\"", Scene.run("show scrFileList"));

			// Item #1 is a.blk, as the later check on d.blk and a.blk confirms. Renaming it to the
			// taken name b shows T1004, and the input dialog stays open for another name.
			Scene.run("click pnlFileItemTemplate(Clone)#1", "click btnFileRename", "type inpText b", "click DlgInput/pnlDialog/btnOK");
			Assert.StartsWith("[T1004]", message());
			Scene.run("click " + Msg + "btnOK", "type inpText d", "click DlgInput/pnlDialog/btnOK");
			Assert.True(File.Exists(Path.Combine(dir, "d.blk")) && !File.Exists(Path.Combine(dir, "a.blk")));
			Assert.Contains("\"d\"", Scene.run("show scrFileList"));

			// With the list now b and d, item #1 is b.blk. Delete asks with T1005, Cancel keeps
			// the file, and b stays selected for the next Delete.
			Scene.run("click pnlFileItemTemplate(Clone)#1", "click btnFileDelete");
			Assert.StartsWith("[T1005]", message());
			Scene.run("click " + Msg + "btnCancel");
			Assert.True(File.Exists(Path.Combine(dir, "b.blk")));
			Scene.run("click btnFileDelete", "click " + Msg + "btnOK");
			Assert.False(File.Exists(Path.Combine(dir, "b.blk")));

			Scene.run("click pnlFileItemTemplate(Clone)#1");
			// The selected file is removed from disk while the list still shows it, so its rename
			// ends with T1003.
			File.Delete(Path.Combine(dir, "d.blk"));
			Scene.run("click btnFileRename", "type inpText e", "click DlgInput/pnlDialog/btnOK");
			Assert.StartsWith("[T1003]", message());
		}

		[Fact]
		public void clipboardTakesAndGivesBackTheProgram()
		{
			Scene.start();
			placePlusTimes();
			Scene.run("click btnMenuOpen", "click btnMnuSave", "click btnClipboard");
			Assert.Contains("<Block BlockType=\"BlkRegMultiply\">", GUIUtility.systemCopyBuffer);
			// New empties the grid, and the clipboard button of the open dialog reads the copied
			// program back.
			Scene.run("click btnMenuOpen", "click btnMnuNew", "click btnMenuOpen", "click btnMnuOpen", "click btnClipboard");
			Assert.Contains("BlkRegMultiply", blocks());

			// An unknown block type fails the load with E1012 and leaves none of the earlier
			// program's blocks on the grid.
			GUIUtility.systemCopyBuffer = "<Programs><Program ID=\"Main\"><Block BlockType=\"BlkNope\" /></Program></Programs>";
			Scene.run("click btnMenuOpen", "click btnMnuOpen", "click btnClipboard");
			Assert.StartsWith("[E1012]", message());
			Assert.DoesNotContain("BlkRegPlus", blocks());

			// Text that is no program leaves the open dialog's clipboard button disabled from the
			// moment the dialog opens.
			GUIUtility.systemCopyBuffer = "no program";
			Scene.run("click " + Msg + "btnOK", "click btnMenuOpen", "click btnMnuOpen");
			Assert.False(Scene.comp<Button>("btnClipboard").interactable);
		}

		[Fact]
		public void loadFromUrlTakesOnlyHttpAddressesAndOpensTheProgramServedThere()
		{
			Scene.start();
			// Port 0 lets the system pick a free loopback port. The listener is stopped at once so
			// HttpListener can take that port.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			string url = "http://localhost:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
			free.Stop();
			HttpListener server = new HttpListener();
			server.Prefixes.Add(url);
			server.Start();
			// Answers one request with a one-block program, whatever path is asked.
			Task.Run(() =>
			{
				HttpListenerContext c = server.GetContext();
				byte[] b = Encoding.UTF8.GetBytes("<Programs><Program ID=\"Main\"><Block BlockType=\"BlkRegPlus\"><MeshX>0</MeshX><MeshY>0</MeshY></Block></Program></Programs>");
				c.Response.OutputStream.Write(b, 0, b.Length);
				c.Response.Close();
			});
			const string Inp = "DlgInput/pnlDialog/";
			// An ftp address is refused with T1006, and the input dialog stays open for a new
			// address.
			Scene.run("click btnShowHelp", "click btnMnuHelpLoadUrl", "type " + Inp + "inpText ftp://p.blk", "click " + Inp + "btnOK");
			Assert.StartsWith("[T1006]", message());
			Scene.run("click " + Msg + "btnOK", "type " + Inp + "inpText " + url + "p.blk", "click " + Inp + "btnOK");
			// The server is stopped right after the run line, so the download must already be done
			// inside that call; the block check below confirms it.
			server.Stop();
			Assert.Contains("BlkRegPlus", blocks());
		}

		[Fact]
		public void aFileThatIsNoProgramShowsItsLoadErrorAndLeavesAnEmptyProgram()
		{
			string data = Scene.start(), dir = folder(data);
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "a.blk"), "no program");
			File.WriteAllText(Path.Combine(dir, "b.blk"), "<Programs><Program ID=\"Main\"><Block BlockType=\"BlkRegPlus\"><MeshX>0</MeshX>"
				+ "<MeshY>0</MeshY></Block><Block BlockType=\"BlkNope\" /></Program></Programs>");
			// Pass 1 opens a.blk (not XML) and pass 2 b.blk (one valid block, one unknown). Both
			// show E1004, only b's detail holds E1002, and in both the grid stays empty, so b's
			// valid block is dropped as well.
			for (int i = 1; i <= 2; i++)
			{
				Scene.run("click btnMenuOpen", "click btnMnuOpen", "click pnlFileItemTemplate(Clone)#" + i, "click " + Files + "btnOK");
				Assert.StartsWith("[E1004]", message());
				Assert.Equal(i == 2, Scene.comp<Text>("txtDetail").text.Contains("[E1002]"));
				Assert.DoesNotContain("BlkRegPlus", blocks());
				Scene.run("click " + Msg + "btnOK");
			}
		}

		[Fact]
		public void exitAsksToSaveThenQuitsAfterTheExitQueryAndWritesTheSettings()
		{
			string data = Scene.start(), prefs = Path.Combine(data, "PlayerPrefs.txt");
			Scene.run("drag BlkRegPlus 741 553", "click btnMenuOpen", "click btnMnuExit");
			Assert.StartsWith("[E3002]", message());
			// NO on the save question moves on to the exit query T1002, and Cancel there must not
			// request a quit.
			Scene.run("click " + Msg + "btnNO");
			Assert.StartsWith("[T1002]", message());
			Scene.run("click " + Msg + "btnCancel");
			Assert.False(EngineLoop.QuitRequested);

			// The settings file is deleted first, so its presence afterwards proves the exit
			// itself writes it.
			File.Delete(prefs);
			Scene.run("click btnMenuOpen", "click btnMnuExit", "click " + Msg + "btnNO", "click " + Msg + "btnOK");
			Assert.True(EngineLoop.QuitRequested);
			Assert.Contains("MaxBlkUserCall", File.ReadAllText(prefs));
		}

		[Fact]
		public void escapeClosesOnlyTheTopDialog()
		{
			string data = Scene.start();
			Directory.CreateDirectory(folder(data));
			File.WriteAllText(Path.Combine(folder(data), "a.blk"), "x");
			Scene.run("click btnMenuOpen", "click btnMnuOpen", "click pnlFileItemTemplate(Clone)", "click btnFileRename", "key Escape");
			// Find throws for a name it cannot find. Here that shows Escape closed the rename
			// input, while the file list under it is still found.
			Assert.Throws<System.Exception>(() => HostConsole.Find("DlgInput"));
			HostConsole.Find("DlgFileList");
			Scene.run("key Escape");
			Assert.Throws<System.Exception>(() => HostConsole.Find("DlgFileList"));
		}

		[Fact]
		public void messageCopyPutsTheMessageAndItsDetailOnTheClipboard()
		{
			string data = Scene.start();
			Directory.CreateDirectory(folder(data));
			File.WriteAllText(Path.Combine(folder(data), "a.blk"), "x");
			// The file holds no program, so OK shows a load error with a detail, which Copy puts
			// on the clipboard joined by CRLF.
			Scene.run("click btnMenuOpen", "click btnMnuOpen", "click pnlFileItemTemplate(Clone)", "click " + Files + "btnOK", "click btnCopy");
			Assert.Equal(message() + "\r\n" + Scene.comp<Text>("txtDetail").text, GUIUtility.systemCopyBuffer);
		}
	}
}
