/*
 * Checks that a fresh scene's palette shows the novice blocks without printing an exception,
 * leaves out the while block, and lists register R9 in the main register area.
 */
using Xunit;

namespace ProgrammingBlock.Tests
{
	public class StartTests
	{
		[Fact]
		public void programStartsWithTheNoviceBlocksInThePalette()
		{
			Scene.start();
			string shown = Scene.run("show panelPalet");
			Assert.DoesNotContain("exception", shown);
			foreach (string blk in new[] { "BlkTTLMove", "BlkTTLRotate", "BlkRegPlus", "BlkCtrlLoop", "PaletLabel" })
				Assert.Contains(blk, shown);
			Assert.DoesNotContain("BlkCtrlWhile", shown);
			Assert.Contains("R9", Scene.run("show pnlRegAreaMain"));
		}
	}
}
