/*
 * Checks level 11's board rules through real taps: undone and counted swaps, falling and
 * refilling, making and firing specials, and each tool. Coordinates are (x, y), with y = 0 the
 * bottom row that pieces fall toward.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The board's rules on level 11, whose layout holds a move for each case (see levels in building1.xml).</summary>
public class BoardTests
{
	const string Tools = Level.Tools;

	static GamePiece At(int x, int y)
	{
		return JMFUtils.gm.board[x, y].piece;
	}

	static HashSet<GamePiece> OnBoard()
	{
		// A cell with no piece adds null to the set, which is what DoesNotContain(null) looks for.
		return new HashSet<GamePiece>(JMFUtils.gm.board.Cast<Board>().Select(b => b.piece));
	}

	[Fact]
	public void ASwapThatMatchesIsAMoveAndOneThatDoesNotIsUndone()
	{
		Level.Open(11);
		GamePiece a = At(4, 0), b = At(5, 0);
		Play.Do("click " + Level.Cells + "0_0", "click " + Level.Cells + "2_2");
		Level.Swap(4, 0, 5, 0);
		Assert.Same(a, At(4, 0));
		Assert.Same(b, At(5, 0));
		// The non-matching swap is put back: both pieces return, no move is counted and no board
		// record is written.
		Assert.Equal(0, JMFUtils.gm.moves);
		Assert.Equal(string.Empty, JMFRelay.lastBoard);

		Level.Standard();
		Assert.Equal(1, JMFUtils.gm.moves);
		// One move out of the level's 20 leaves 19 on the HUD.
		Assert.Equal("19", Play.Text(Level.Hud + "Moves"));
		Assert.True(JMFUtils.gm.score >= 60);
		Assert.Equal("010000020", JMFRelay.lastBoard.Split(';')[8 * 9 + 6]);
	}

	[Fact]
	public void PiecesFallIntoTheClearedCellsAndNewOnesEnterAtTheTop()
	{
		Level.Open(11);
		GamePiece[,] before = new GamePiece[3, 9];
		for (int x = 0; x < 3; x++)
		{
			for (int y = 0; y < 9; y++) before[x, y] = At(x, y);
		}
		Level.Standard();
		// Standard swaps (2, 0) and (2, 1): the piece from (2, 1) completes the bottom row of
		// three and goes with it, while the old (2, 0) piece, moved up to (2, 1), falls back to
		// (2, 0); so columns 0 and 1 drop one cell from y = 1, and column 2 from y = 2.
		Assert.Same(before[2, 0], At(2, 0));
		for (int y = 1; y < 8; y++)
		{
			Assert.Same(before[0, y], At(0, y - 1));
			Assert.Same(before[1, y], At(1, y - 1));
			if (y > 1) Assert.Same(before[2, y], At(2, y - 1));
		}
		Assert.DoesNotContain(null, OnBoard());
		// The top cell of column 0 holds a piece that entered from above.
		Assert.DoesNotContain(At(0, 8), before.Cast<GamePiece>());
	}

	[Fact]
	public void SpecialsAreMadeByFourInALineAndByCornersAndGoOff()
	{
		Level.Open(11);
		Level.Swap(2, 7, 2, 8);
		Assert.Equal("HorizontalPiece4", At(2, 7).thisPiece.name);
		Level.Swap(8, 4, 7, 4);
		Assert.Equal("VerticalPiece2", At(8, 2).thisPiece.name);
		Level.Swap(8, 0, 7, 0);
		Assert.Equal("BombPiece0", At(7, 0).thisPiece.name);

		(int x, int y)[] row = Enumerable.Range(0, 9).Where(x => x != 2).Select(x => (x, 4)).ToArray();
		(int x, int y)[] column = Enumerable.Range(0, 9).Where(y => y != 5).Select(y => (4, y)).ToArray();
		(int x, int y)[] blast = (from x in Enumerable.Range(0, 3) from y in Enumerable.Range(1, 3) select (x, y)).ToArray();
		foreach (var (move, cells) in new[] { ((2, 4, 2, 5), row), ((4, 5, 5, 5), column), ((2, 2, 2, 3), blast) })
		{
			// Each case reopens the level on the same device, so it starts from the level's layout
			// rather than the previous case's board.
			Level.Open(11, fromMap: false);
			GamePiece[] hit = cells.Select(c => At(c.x, c.y)).ToArray();
			Level.Swap(move.Item1, move.Item2, move.Item3, move.Item4);
			Assert.Empty(hit.Intersect(OnBoard()));
		}
	}

	[Fact]
	public void ASpecialInANewFourAtTheSwappedCellFiresBeforeTheNewSpecialTakesItsPlace()
	{
		Level.Open(11);
		Play.Do("click " + Tools + "4", "click " + Level.Cells + "2_8");
		GamePiece[] column = Enumerable.Range(0, 7).Select(y => At(2, y)).ToArray();
		Level.Swap(2, 7, 2, 8);
		// The vertical piece made at (2, 8) by tool 4 goes off when the swap makes a four,
		// clearing column 2 below; a HorizontalPiece4 appears afterwards.
		Assert.Empty(column.Intersect(OnBoard()));
		Assert.Contains(OnBoard(), p => p.thisPiece.name == "HorizontalPiece4");
	}

	[Fact]
	public void ToolsDoTheirWorkAndUseUpTheirItem()
	{
		Level.Open(11);
		Play.Do("click " + Tools + "5");
		Assert.Equal(2, Game.Instance.items[5].number.value);

		Play.Do("click " + Tools + "0");
		Assert.Equal("点击元素变为炸弹", Play.Text("UICanvas/ToolPanel/ToolTip"));
		Play.Do("click " + Tools + "0");
		Assert.False(Play.Active("UICanvas/ToolPanel/ToolTip"));
		Play.Do("click " + Tools + "0", "click " + Level.Cells + "6_6");
		Assert.Equal("BombPiece3", At(6, 6).thisPiece.name);
		Play.Do("click " + Tools + "3", "click " + Level.Cells + "7_7", "click " + Tools + "4", "click " + Level.Cells + "5_7");
		Assert.Equal("HorizontalPiece1", At(7, 7).thisPiece.name);
		Assert.Equal("VerticalPiece4", At(5, 7).thisPiece.name);
		GamePiece top = At(6, 8);
		// Tool 7 exchanges two tapped cells: the bomb moves to (6, 8) and the former top piece to
		// (6, 6).
		Play.Do("click " + Tools + "7", "click " + Level.Cells + "6_8", "click " + Level.Cells + "6_6");
		Assert.Equal("BombPiece3", At(6, 8).thisPiece.name);
		Assert.Same(top, At(6, 6));
		Level.Settled();
		GamePiece hammered = At(0, 5), above = At(0, 6);
		Play.Do("click " + Tools + "2", "click " + Level.Cells + "0_5");
		Level.Settled();
		Assert.DoesNotContain(hammered, OnBoard());
		Assert.Same(above, At(0, 5));
		Assert.Equal(20, JMFUtils.gm.score);

		Play.Do("click " + Tools + "1");
		Assert.Equal(2, Game.Instance.items[1].number.value);
		string[] names = JMFUtils.gm.board.Cast<Board>().Select(b => b.piece.thisPiece.name).ToArray();
		Level.Standard();
		// After a move, tool 5 puts every piece name back as it was before the move.
		Play.Do("click " + Tools + "5");
		Assert.Equal(names, JMFUtils.gm.board.Cast<Board>().Select(b => b.piece.thisPiece.name).ToArray());

		Play.Do("click " + Tools + "6");
		Assert.False(GameObject.Find(Tools + "6").GetComponent<UnityEngine.UI.Button>().enabled);
		for (int id = 0; id < 8; id++)
		{
			Assert.Equal(1, Game.Instance.items[id].number.value);
			Assert.Equal(1, JMFUtils.wc.useTools[id]);
			Assert.Equal("1", Play.Text(Tools + id + "/num"));
		}
	}
}
