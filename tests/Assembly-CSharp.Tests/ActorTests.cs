/*
 * Plays the boss, monster, dig and sprite levels and checks what each actor does to the board, the
 * goals and the save. Every test starts with Level.Open, which sets the shared static state the
 * rest reads: JMFUtils.gm for the board, JMFUtils.wc for the level's counters and Game.Instance
 * for gold, crystals and tools. Moves go through Level.Swap, so each returns only once the board
 * has settled. AnyMove finds further swaps on the live board. Some tests call the actors' methods
 * directly to reach a case without playing up to it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The boss, monster, dig and sprite levels (15 to 21 of building1.xml), each on the first move the levels
/// share, then on moves found on the board as a player finds them.</summary>
public class ActorTests
{
	/// <summary>
	/// Cast flattens the two-dimensional board, so each cell of the open level is tested once.
	/// </summary>
	static int Count(Func<Board, bool> what)
	{
		return JMFUtils.gm.board.Cast<Board>().Count(what);
	}

	/// <summary>
	/// Sum of all crystal counts, so a gain of any kind shows when two totals are compared.
	/// </summary>
	static int Crystals()
	{
		return Game.Instance.pops.Sum(p => p.value);
	}

	/// <summary>Plays a swap of two plain pieces that makes a row of three, the one farthest from (fx, fy) (nearest if near).</summary>
	static void AnyMove(int fx = -9, int fy = -9, bool near = false)
	{
		GameManager gm = JMFUtils.gm;
		// Gives a cell's piece name only when the cell is on the board, has no front panel and
		// holds a piece whose name starts with NormalPiece; any other cell gives null and never
		// takes part in a swap or a run.
		Func<int, int, string> at = (x, y) =>
		{
			Board b = x < 0 || y < 0 || x >= gm.boardWidth || y >= gm.boardHeight ? null : gm.board[x, y];
			return b == null || b.frontPanel != null || b.piece == null || !b.piece.thisPiece.name.StartsWith("NormalPiece") ? null : b.piece.thisPiece.name;
		};
		int[] best = null;
		for (int x = 0; x < gm.boardWidth; x++)
		{
			for (int y = 0; y < gm.boardHeight; y++)
			{
				// Each cell is paired with its right and its upper neighbour, so every adjacent
				// pair is tried once; a pair is skipped when either cell is not plain or both hold
				// the same name, since swapping them changes nothing.
				foreach (int[] d in new[] { new[] { 1, 0 }, new[] { 0, 1 } })
				{
					int x2 = x + d[0], y2 = y + d[1];
					if (at(x, y) == null || at(x2, y2) == null || at(x, y) == at(x2, y2)) continue;
					// Reads the board as it would be after the swap, without touching the real
					// board.
					Func<int, int, string> swapped = (i, j) => i == x && j == y ? at(x2, y2) : i == x2 && j == y2 ? at(x, y) : at(i, j);
					// For each direction, checks the three windows of three cells that contain (i,
					// j), starting two, one or zero cells before it; a cell off the board reads
					// null and so breaks a run.
					Func<int, int, bool> three = (i, j) => new[] { new[] { 1, 0 }, new[] { 0, 1 } }.Any(e => Enumerable.Range(-2, 3).Any(s => Enumerable.Range(s, 3).All(k => swapped(i + k * e[0], j + k * e[1]) == swapped(i, j))));
					// With near false a candidate replaces best only when strictly farther from
					// (fx, fy), so ties keep the earlier pair; with near true it replaces when not
					// farther, so ties take the later one. With the default (-9, -9) the distance
					// is x + y + 18, so the pair toward the top right wins.
					if ((three(x, y) || three(x2, y2)) && (best == null || (Math.Abs(x - fx) + Math.Abs(y - fy) > Math.Abs(best[0] - fx) + Math.Abs(best[1] - fy)) != near)) best = new[] { x, y, x2, y2 };
				}
			}
		}
		// If no swap makes a row of three, best is still null and this throws, failing the test.
		Level.Swap(best[0], best[1], best[2], best[3]);
	}

	[Fact]
	public void BossIsHurtByMatchesCastsEachTurnAndDies()
	{
		Level.Open(15);
		BossControl boss = JMFUtils.wc.bossControl;
		Assert.True(Play.Active("GameCanvas/BossCanvas/Boss(Clone)/Life"));
		Assert.Equal("1", Play.Text(Level.Hud + "Goals/Boss"));
		Level.Standard();
		Assert.True(boss.curLife.value <= 6);
		// Unless the first move killed the boss, its cast leaves exactly one box panel on the
		// board.
		Assert.Equal(boss.isDead() ? 0 : 1, Count(b => b.frontPanel != null && b.frontPanel.pndDef is BoxPanel));
		while (!boss.isDead()) AnyMove();
		Assert.Equal("0", Play.Text(Level.Hud + "Goals/Boss"));
		Assert.True(Level.Shown("WinPanel"));
	}

	[Fact]
	public void MonsterIsHurtFaintsRecoversAndCasts()
	{
		Level.Open(16);
		MonsterControl monster = JMFUtils.gm.board[3, 0].frontPanel.panelObj.GetComponent<MonsterControl>();
		Assert.Equal(2, monster.curLife.value);
		Level.Standard();
		Assert.Equal(1, monster.curLife.value);
		Assert.Equal(1, monster.faintCount);
		Func<int> boxes = () => Count(b => b.frontPanel != null && b.frontPanel.pndDef is BoxPanel && b.allNeighbourBoards.Contains(JMFUtils.gm.board[3, 0]));
		// Swaps far from the monster at (3, 0) leave it unhit: after the first its faint count
		// drops from 1 to 0 with no box beside it, after the second one box sits next to it.
		AnyMove(3, 0);
		Assert.Equal(0, monster.faintCount);
		Assert.Equal(0, boxes());
		AnyMove(3, 0);
		Assert.Equal(1, boxes());
		Assert.Equal("1", Play.Text(Level.Hud + "Goals/Monster"));
		Play.Do("click " + Level.Tools + "2", "click " + Level.Cells + "3_0");
		Assert.True(Level.Shown("WinPanel"));
		Assert.Equal("0", Play.Text(Level.Hud + "Goals/Monster"));
	}

	[Fact]
	public void DigLevelBreaksRocksOpensChestsAndRollsInTheNextPage()
	{
		Level.Open(17);
		Transform pager = GameObject.Find("UICanvas/DigPager").transform;
		Assert.Equal(2, pager.childCount);
		int crystals = Crystals();
		Level.Standard();
		Assert.True(Crystals() > crystals);
		Assert.Equal(11, JMFUtils.wc.curDigLevel);
		Assert.Equal("dot_cur", pager.GetChild(1).GetComponent<Image>().sprite.name);
		Assert.Equal(1, JMFUtils.wc.curDigTreasure[0]);
		Assert.Equal(1, JMFUtils.gm.board[0, 1].frontPanel.treasureType);
		crystals = Crystals();
		Level.Standard();
		Assert.True(Crystals() > crystals);
		Assert.Equal(1, JMFUtils.wc.curDigTreasure[1]);
		Assert.True(Level.Shown("WinPanel"));
	}

	[Fact]
	public void SpriteHitToDeathGivesGoldAndOthersFall()
	{
		Level.Open(18);
		int gold = Game.Instance.gold.value;
		Level.Standard();
		Assert.Equal(gold + 100, Game.Instance.gold.value);
		Assert.Equal("SpritePiece3", Level.Piece(0, 4));
		Assert.Equal(1, JMFUtils.wc.spriteSpawned);
		AnyMove();
		Assert.True(Level.Shown("WinPanel"));
	}

	[Fact]
	public void ShippedLevelsPlayEachCastOfTheBossAndOfTheMonsters()
	{
		Func<Board, bool> frost = b => b.frontPanel != null && b.frontPanel.pndDef is FrostPanel, fire = b => b.backPanel != null && b.backPanel.pndDef is FirePanel;
		Func<Board, bool> poisoned = b => b.piece != null && b.piece.state == GamePiece.PieceState.Poisoned;
		Level.Open(16);
		Level.Standard();
		Assert.Equal(new[] { 1, 1, 1 }, new[] { Count(frost), Count(fire), Count(poisoned) });
		Level.Open(19, fromMap: false);
		Level.Standard();
		Assert.True(Play.Until(() => Count(b => b.frontPanel != null && b.frontPanel.pndDef is MonsterPanel) == 1));
		Assert.Equal(0, Count(frost));
		AnyMove();
		Assert.Equal(1, Count(frost));
		foreach (var (level, cast) in new[] { (20, fire), (21, poisoned) })
		{
			Level.Open(level, fromMap: false);
			Level.Standard();
			Assert.Equal(1, Count(cast));
		}
	}

	[Fact]
	public void TheBossOrdinaryCastsLeaveItsSummonsToMaxMonsters()
	{
		Level.Open(19);
		BossControl boss = JMFUtils.wc.bossControl;
		Func<int> monsters = () => Count(b => b.frontPanel != null && b.frontPanel.pndDef is MonsterPanel);
		boss.maxMonsters = 2;
		Level.Standard();
		Assert.True(Play.Until(() => monsters() == 1));
		boss.monsterRate = 0;
		AnyMove();
		boss.monsterRate = 100;
		AnyMove();
		Assert.True(Play.Until(() => monsters() == 2));
	}

	[Fact]
	public void BossDamageIsClampedToItsLifeAndADeadBossCastsNothing()
	{
		Level.Open(15);
		BossControl boss = JMFUtils.wc.bossControl;
		boss.hurt(100);
		Assert.Equal(0, boss.curLife.value);
		// hurt(100) stops the life at 0, and the shown damage is -9 rather than -100.
		Assert.Contains(boss.GetComponentsInChildren<Text>(), t => t.text == "-9");
		boss.cast();
		Engine.Frame(1f);
		Assert.Equal(0, Count(b => b.frontPanel != null));
	}

	[Fact]
	public void ABlastHitsASpriteWhichGivesItsGoldWhenItDies()
	{
		Level.Open(18);
		int gold = Game.Instance.gold.value;
		Play.Do("click " + Level.Tools + "0", "click " + Level.Cells + "3_1", "click " + Level.Tools + "2", "click " + Level.Cells + "3_1");
		Level.Settled();
		Assert.Equal(gold + 100, Game.Instance.gold.value);
	}

	[Fact]
	public void ADigLevelIsNotWonWhileTreasuresAreLeftToDig()
	{
		Level.Open(17);
		Assert.Equal("2", Play.Text(Level.Hud + "Goals/Dig"));
		// Both swaps are the farthest from the rock at (0, 1), so nothing is dug before the moves
		// run out.
		AnyMove(0, 1);
		AnyMove(0, 1);
		Assert.True(Level.Shown("SupplyPanel"));
		Assert.Equal("2", Play.Text(Level.Hud + "Goals/Dig"));
	}

	[Fact]
	public void MonsterFaintsTwoTurnsAndItsCellOpensOnlyOnceItIsDead()
	{
		Level.Open(16);
		Board cell = JMFUtils.gm.board[3, 0];
		MonsterControl monster = cell.frontPanel.panelObj.GetComponent<MonsterControl>();
		monster.hurt(1);
		cell.frontPanel.gotHit();
		Assert.Equal("m03", monster.anim.AnimationName);
		monster.recover();
		monster.recover();
		Assert.Equal(0, monster.faintCount);
		Assert.Equal("m01", monster.anim.AnimationName);
		monster.hurt(5);
		Assert.Equal(0, monster.curLife.value);
		Assert.NotNull(cell.frontPanel);
		cell.frontPanel.gotHit();
		Assert.Null(cell.frontPanel);
		JMFUtils.gm.notifyBoardHasChanged();
		Assert.True(Play.Until(() => cell.piece != null));
	}

	[Fact]
	public void RockShowsItsChestAsItWearsAndABrokenChestGivesOneCrystalEachOncePastTheArea()
	{
		Level.Open(17);
		BoardPanel rock = JMFUtils.gm.board[0, 1].frontPanel;
		Func<float> alpha = () => (rock.panelObj.transform.GetChild(0).renderer as SpriteRenderer).color.a;
		Assert.Equal(0.75f, alpha());
		rock.setType(rock.pndDef, 2, true);
		Assert.Equal(0.25f, alpha());
		rock.gotHit();
		Assert.Equal(0.5f, alpha());
		// Records level 30 as reached in area 1; afterwards each crystal count the chest changes
		// must rise by exactly one.
		Game.Instance.lastAreaLevel[BuildScript.getScoreTag(1)] = new EncryptValue(30);
		int[] before = Game.Instance.pops.Select(p => p.value).ToArray();
		int tools = Game.Instance.items.Sum(i => i.number.value);
		rock.durability = 0;
		rock.gotHit();
		Assert.Null(JMFUtils.gm.board[0, 1].frontPanel);
		Assert.True(Play.Until(() => !JMFRelay.chestCollecting));
		int[] gained = Game.Instance.pops.Select((p, i) => p.value - before[i]).Where(n => n != 0).ToArray();
		Assert.NotEmpty(gained);
		Assert.All(gained, n => Assert.Equal(1, n));
		Assert.Equal(tools + 1, Game.Instance.items.Sum(i => i.number.value));
		Assert.True(Game.Instance.funcIsOpened("00017_chest_0_4"));
	}

	[Fact]
	public void SpriteSlidesAsideWhenBlockedOnceATurnAndEscapesAtTheBottomWithoutGold()
	{
		Level.Open(18);
		Board[,] board = JMFUtils.gm.board;
		SpritePiece sprite = JMFUtils.gm.pieceManager.GetComponent<SpritePiece>();
		int gold = Game.Instance.gold.value;
		sprite.onBoardStabilize(board[3, 0]);
		Assert.Null(board[3, 0].piece);
		Assert.Equal(gold, Game.Instance.gold.value);
		// A kind-3 sprite at (5, 5) with a front panel set on (5, 4) below it cannot fall, so it
		// moves to (4, 4); a second call leaves it there.
		board[5, 5].reset(sprite, 3);
		board[5, 4].frontPanel = new BoardPanel(JMFUtils.gm.frontPanelTypes[6], 0, board[5, 4]);
		sprite.onBoardStabilize(board[5, 5]);
		Assert.Equal("SpritePiece3", Level.Piece(4, 4));
		sprite.onBoardStabilize(board[4, 4]);
		Assert.Equal("SpritePiece3", Level.Piece(4, 4));
	}

	[Fact]
	public void ChestOpensOnceGivingAToolAndIsGoneOnTheNextPlay()
	{
		Level.Open(18);
		Board cell = JMFUtils.gm.board[5, 0];
		Assert.Null(cell.piece);
		int tools = Game.Instance.items.Sum(i => i.number.value);
		cell.panelHit();
		cell.panelHit();
		Assert.Equal(tools + 1, Game.Instance.items.Sum(i => i.number.value));
		Assert.True(Game.Instance.funcIsOpened("00018_chest"));
		Level.Open(18, fromMap: false);
		Assert.IsType<EmptyPanel>(JMFUtils.gm.board[5, 0].defaultPanel.pndDef);
	}
}
