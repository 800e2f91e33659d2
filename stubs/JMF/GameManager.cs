// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public enum GameState
{
	GameActive,
	GameOver
}

/// <summary>Owns the board. When the level scene starts it builds the board from the level (GamePanelScript
/// initGameData, the layout, initLevelMapLayer, onGameStart, dlgOnGameStart). A tap selects a piece, a tap on a
/// neighbour swaps them: a swap that matches is a move (lastBoard, onPlayerMove), one that does not is undone. The
/// board then settles in steps: matches clear (specials are made and fire, panels take their hits, scores count),
/// pieces fall and refill from gemEntry, until nothing moves; after a move the boss and the monsters act; each piece
/// gets onBoardStabilize, treasures at their goals are collected, dig levels roll; then dlgOnBoardStabilize is raised
/// and WinningConditions checks the end of the level.</summary>
public class GameManager : MonoBehaviour
{
	const float StepTime = 0.12f;
	const int PieceScore = 20;

	public Board[,] board;
	public int boardWidth = 9;
	public int boardHeight = 9;
	public float size = 1f;

	public PanelDefinition[] frontPanelTypes;
	public PanelDefinition[] backPanelTypes;

	public GameObject pieceManager;
	public GameObject frontPanelManager;
	public GameObject backPanelManager;

	public List<Vector2> gemEntry = new List<Vector2>();
	public int NumOfActiveType = 5;

	public int moves;
	public int score;
	public GameState gameState = GameState.GameActive;
	public bool curMoved;
	public bool moveOnlyAfterSettle;

	public AnimationManager animScript;
	public AudioPlayer audioScript;

	internal BoardLayout layout;
	internal bool resolving;
	internal int[] typesCollected = new int[0];
	bool dirty;
	bool playerMoved;
	int chain;
	Board selected;
	readonly List<Board> swapped = new List<Board>();

	void Awake()
	{
		JMFUtils.gm = this;
		JMFRelay.reset();
		layout = GetComponent<BoardLayout>();
		animScript = GetComponent<AnimationManager>();
		audioScript = GetComponent<AudioPlayer>();
		layout.defaultPanelScripts = GetComponents<PanelDefinition>();
		layout.backPanelScripts = backPanelTypes = backPanelManager.GetComponents<PanelDefinition>();
		layout.frontPanelScripts = frontPanelTypes = frontPanelManager.GetComponents<PanelDefinition>();
		layout.pieceScripts = pieceManager.GetComponents<PieceDefinition>();
		foreach (PieceDefinition pd in layout.pieceScripts) pd.gm = this;
	}

	void Start()
	{
		GamePanelScript panel = FindObjectOfType<GamePanelScript>();
		panel.initGameData();
		if (JMFUtils.wc.lwc == null) return;
		typesCollected = new int[NumOfActiveType];
		build();
		panel.initLevelMapLayer();
		// initLevelMapLayer puts the dig treasures on rocks already made: they are made again to hold their chests.
		foreach (Board b in board)
		{
			if (b.frontPanel != null && b.frontPanel.treasureType > -1) b.frontPanel.setType(b.frontPanel.pndDef, b.frontPanel.durability, true);
		}
		panel.onGameStart();
		foreach (Board b in board)
		{
			if (b.piece != null) b.piece.pd.onGameStart(b);
		}
		JMFUtils.wc.init();
		JMFRelay.raise(JMFRelay.Event.GameStart, 0, 0);
		if (JMFUtils.wc.startGameImmediately) JMFUtils.wc.startThisGame();
	}

	void build()
	{
		BoardLayout bl = layout;
		board = new Board[boardWidth, boardHeight];
		for (int i = 0; i < boardWidth * boardHeight; i++) board[i % boardWidth, boardHeight - 1 - i / boardWidth] = new Board(this, i % boardWidth, boardHeight - 1 - i / boardWidth);
		foreach (Board b in board)
		{
			int x = b.arrayRef[0], y = b.arrayRef[1];
			b.bottom = at(x, y - 1);
			b.bottomLeft = at(x - 1, y - 1);
			b.bottomRight = at(x + 1, y - 1);
			b.left = at(x - 1, y);
			b.right = at(x + 1, y);
			b.top = at(x, y + 1);
			for (int dx = -1; dx <= 1; dx++)
			{
				for (int dy = -1; dy <= 1; dy++)
				{
					if ((dx != 0 || dy != 0) && at(x + dx, y + dy) != null) b.allNeighbourBoards.Add(at(x + dx, y + dy));
				}
			}
		}
		Dictionary<Board, PieceDefinition> random = new Dictionary<Board, PieceDefinition>();
		for (int i = 0; i < boardWidth * boardHeight; i++)
		{
			Board b = board[i % boardWidth, boardHeight - 1 - i / boardWidth];
			b.defaultPanel = new BoardPanel(bl.defaultPanelScripts[bl.defaultPanelArray[i]], bl.defaultPanelStrength[i] - 1, b);
			b.defaultPanel.initPanel();
			b.backPanel = newPanel(bl.backPanelScripts, bl.backPanelArray[i], bl.backPanelStrength[i], b);
			b.frontPanel = newPanel(bl.frontPanelScripts, bl.frontPanelArray[i], bl.frontPanelStrength[i], b);
			if (!b.isFillable()) continue;
			PieceDefinition pd = bl.pieceScripts[Mathf.Max(0, bl.pieceArray[i])];
			if (bl.colorArray[i] < 0) random[b] = pd;
			else b.reset(pd, bl.colorArray[i]);
		}
		foreach (KeyValuePair<Board, PieceDefinition> cell in random)
		{
			List<int> colors = new List<int>();
			for (int c = 0; c < NumOfActiveType; c++) colors.Insert(UnityEngine.Random.Range(0, colors.Count + 1), c);
			cell.Key.reset(cell.Value, colors.Where(c => line(cell.Key, 1, 0, c).Count < 3 && line(cell.Key, 0, 1, c).Count < 3).DefaultIfEmpty(colors[0]).First());
		}
		for (int i = 0; i < boardWidth * boardHeight; i++)
		{
			Board b = board[i % boardWidth, boardHeight - 1 - i / boardWidth];
			if (b.piece != null) b.piece.ChangeState((GamePiece.PieceState)Mathf.Max(0, bl.pieceStateArray[i]));
		}
	}

	/// <summary>A back or front panel; type 0 on a layer whose type 0 is the plain floor is no panel.</summary>
	internal static BoardPanel newPanel(PanelDefinition[] types, int type, int strength, Board b)
	{
		if (type <= 0 && types[0] is BasicPanel) return null;
		BoardPanel bp = new BoardPanel(types[Mathf.Max(0, type)], strength - 1, b);
		bp.initPanel();
		return bp;
	}

	internal Board at(int x, int y)
	{
		return x < 0 || y < 0 || x >= boardWidth || y >= boardHeight ? null : board[x, y];
	}

	internal int count(Func<Board, bool> what)
	{
		int n = 0;
		foreach (Board b in board)
		{
			if (what(b)) n++;
		}
		return n;
	}

	// ---- the player's taps and swaps ----

	internal void click(Board b)
	{
		if (!JMFUtils.wc.playing || (moveOnlyAfterSettle && resolving)) return;
		bool tool = JMFRelay.listening;
		JMFRelay.raise(JMFRelay.Event.PanelClick, b.arrayRef[0], b.arrayRef[1]);
		if (b.piece != null)
		{
			b.piece.pd.onPieceClicked(b.piece);
			JMFRelay.raise(JMFRelay.Event.PieceClick, b.arrayRef[0], b.arrayRef[1]);
		}
		Board first = selected;
		selected = null;
		if (tool || first == b) return;
		if (first != null && Mathf.Abs(first.arrayRef[0] - b.arrayRef[0]) + Mathf.Abs(first.arrayRef[1] - b.arrayRef[1]) == 1)
		{
			playerSwap(first, b);
			return;
		}
		if (switchable(b)) selected = b;
	}

	bool switchable(Board b)
	{
		return b.piece != null && b.allows((d, p) => d.isSwitchable(p));
	}

	void playerSwap(Board a, Board b)
	{
		if (!switchable(a) || !switchable(b)) return;
		string before = snapshot();
		swap(a, b);
		bool power = a.piece.pd.powerMatched(a.arrayRef, b.arrayRef, true, a.piece, b.piece) | b.piece.pd.powerMatched(b.arrayRef, a.arrayRef, true, b.piece, a.piece);
		if (!power && !matchesAt(a) && !matchesAt(b))
		{
			swap(a, b);
			return;
		}
		JMFRelay.lastBoard = before;
		moves++;
		playerMoved = true;
		swapped.Clear();
		swapped.Add(b);
		swapped.Add(a);
		foreach (Board c in board)
		{
			if (c.piece != null) c.piece.pd.onPlayerMove(c);
		}
		notifyBoardHasChanged();
	}

	void swap(Board a, Board b)
	{
		GamePiece pa = a.piece, pb = b.piece;
		if (pa != null) pa.moveTo(b);
		if (pb != null) pb.moveTo(a);
	}

	/// <summary>Swaps the pieces of two cells; unless forced, a swap that makes no match is undone.</summary>
	public void mergePieces(int[] posA, int[] posB, bool force)
	{
		Board a = board[posA[0], posA[1]], b = board[posB[0], posB[1]];
		swap(a, b);
		if (!force && !matchesAt(a) && !matchesAt(b)) swap(a, b);
		else notifyBoardHasChanged();
	}

	/// <summary>The board before a move, 9 base-62 characters a cell (default type and strength, back, front, piece
	/// type, skin, state; strength is durability + 1, a missing panel or piece is type 0 or -1), cells from the top
	/// right leftwards, row by row down, ';'-joined: the order RevertTool reads.</summary>
	internal string snapshot()
	{
		List<string> cells = new List<string>();
		for (int y = boardHeight - 1; y >= 0; y--)
		{
			for (int x = boardWidth - 1; x >= 0; x--)
			{
				Board b = board[x, y];
				StringBuilder sb = new StringBuilder();
				code(sb, layout.defaultPanelScripts, b.defaultPanel);
				code(sb, layout.backPanelScripts, b.backPanel);
				code(sb, layout.frontPanelScripts, b.frontPanel);
				sb.Append(GamePanelScript.getBoardCharFromNum(b.piece == null ? -1 : Array.IndexOf(layout.pieceScripts, b.piece.pd)));
				sb.Append(GamePanelScript.getBoardCharFromNum(b.piece == null ? 0 : b.piece.skin));
				sb.Append(GamePanelScript.getBoardCharFromNum(b.piece == null ? 0 : (int)b.piece.state));
				cells.Add(sb.ToString());
			}
		}
		return string.Join(";", cells.ToArray());
	}

	static void code(StringBuilder sb, PanelDefinition[] types, BoardPanel bp)
	{
		sb.Append(GamePanelScript.getBoardCharFromNum(bp == null ? 0 : Array.IndexOf(types, bp.pndDef)));
		sb.Append(GamePanelScript.getBoardCharFromNum(bp == null ? 0 : bp.durability + 1));
	}

	// ---- matches ----

	bool matchable(Board b)
	{
		return b != null && b.piece != null && b.piece.pd.colored && b.allows((d, p) => d.isMatchable(p));
	}

	List<Board> run(Board b, int dx, int dy)
	{
		return matchable(b) ? line(b, dx, dy, b.piece.skin) : new List<Board>();
	}

	/// <summary>b and the pieces of that colour next to it in a line along (dx, dy).</summary>
	List<Board> line(Board b, int dx, int dy, int skin)
	{
		List<Board> cells = new List<Board> { b };
		foreach (int sign in new[] { -1, 1 })
		{
			for (Board n = at(b.arrayRef[0] + sign * dx, b.arrayRef[1] + sign * dy); matchable(n) && n.piece.skin == skin; n = at(n.arrayRef[0] + sign * dx, n.arrayRef[1] + sign * dy)) cells.Add(n);
		}
		return cells;
	}

	bool matchesAt(Board b)
	{
		return run(b, 1, 0).Count >= 3 || run(b, 0, 1).Count >= 3;
	}

	/// <summary>One step: every match clears, the first piece type whose conditions a match meets is made at its
	/// swapped or first cell (a special there fires first), cells beside the match splash, the boss is hurt. False
	/// when nothing matched.</summary>
	bool clearMatches()
	{
		List<Board> matched = new List<Board>();
		foreach (Board b in board)
		{
			if (matchesAt(b)) matched.Add(b);
		}
		if (matched.Count == 0) return false;
		List<Board> origins = new List<Board>(swapped);
		origins.AddRange(matched);
		swapped.Clear();
		Dictionary<Board, PieceDefinition> specials = new Dictionary<Board, PieceDefinition>();
		HashSet<Board> done = new HashSet<Board>();
		foreach (Board o in origins)
		{
			if (!matched.Contains(o) || done.Contains(o)) continue;
			List<Board> x = run(o, 1, 0), y = run(o, 0, 1);
			if (x.Count < 3) x = new List<Board> { o };
			if (y.Count < 3) y = new List<Board> { o };
			done.UnionWith(x);
			done.UnionWith(y);
			foreach (PieceDefinition pd in layout.pieceScripts)
			{
				if (!pd.matchConditions(o.arrayRef[0], o.arrayRef[1], x, y, new List<Board>(), new List<Board>())) continue;
				specials[o] = pd;
				break;
			}
		}
		int before = score;
		HashSet<Board> beside = new HashSet<Board>();
		foreach (Board b in matched)
		{
			beside.UnionWith(new[] { b.left, b.right, b.bottom, b.top });
			if (!specials.ContainsKey(b)) hit(b.arrayRef[0], b.arrayRef[1]);
			else if (b.piece != null && !(b.piece.pd is NormalPiece))
			{
				int skin = b.piece.skin;
				hit(b.arrayRef[0], b.arrayRef[1]);
				b.reset(specials[b], skin);
			}
			else if (b.piece != null)
			{
				b.panelHit();
				b.piece.specialMe(specials[b]);
			}
		}
		foreach (Board n in beside)
		{
			if (n == null || matched.Contains(n)) continue;
			if (n.defaultPanel.pndDef.isSolid(n.defaultPanel)) n.defaultPanel.gotHit();
			if (n.frontPanel != null && n.frontPanel.pndDef.isSolid(n.frontPanel))
			{
				MonsterControl monster = monsterAt(n);
				if (monster != null) monster.hurt(1);
				n.frontPanel.gotHit();
			}
			if (n.piece != null) n.piece.pd.splashDamage(n);
		}
		BossControl boss = JMFUtils.wc.bossControl;
		if (boss != null)
		{
			boss.hurt(matched.Count);
			boss.playAnim(boss.isDead() ? BossControl.AnimType.Die : BossControl.AnimType.Hurt);
		}
		HUDPopUp popup = JMFUtils.vm.getNewScoreText(matched[0].position);
		if (popup != null) popup.display(score - before);
		return true;
	}

	/// <summary>A blast or match on a cell: its panels take the hit and its piece is destroyed (unless its front panel
	/// keeps it), firing its power; a sprite takes the hit through its splashDamage, as beside a match.</summary>
	internal void hit(int x, int y)
	{
		Board b = at(x, y);
		if (b == null) return;
		bool keep = b.frontPanel != null && !b.frontPanel.pndDef.isDestructible(b.frontPanel);
		b.panelHit();
		if (!keep && b.piece != null && b.piece.pd is SpritePiece) b.piece.pd.splashDamage(b);
		else if (!keep) destroyPiece(b);
	}

	internal void destroyPiece(Board b)
	{
		GamePiece p = b.piece;
		if (p == null) return;
		p.destroy();
		p.pd.onPieceDestroyed(p);
		score += PieceScore * (chain + 1);
		if (p.pd.colored && p.skin >= 0 && p.skin < typesCollected.Length) typesCollected[p.skin]++;
		if (p.pd.colored) JMFUtils.vm.castScoreParticle(b.position, p.skin);
		p.pd.performPower(b.arrayRef);
	}

	// ---- falling and refilling ----

	bool canFall(Board b)
	{
		return b.piece != null && b.allows((d, p) => d.allowsGravity(p));
	}

	/// <summary>Whether pieces can come into b from straight above (a piece that can fall, or an entry, higher up).</summary>
	bool fedFromAbove(Board b)
	{
		for (Board n = b; n != null; n = n.top)
		{
			if (n != b && n.piece != null) return canFall(n);
			if (!n.isFillable()) return false;
			if (gemEntry.Contains(new Vector2(n.arrayRef[0], n.arrayRef[1]))) return true;
		}
		return false;
	}

	/// <summary>Lets pieces fall down (or slide down diagonally where nothing can come from above) and enter at
	/// gemEntry until nothing moves. True when anything moved.</summary>
	bool fall()
	{
		bool any = false, moved = true;
		while (moved)
		{
			moved = false;
			for (int y = 0; y < boardHeight; y++)
			{
				for (int x = 0; x < boardWidth; x++)
				{
					Board b = board[x, y];
					if (b.piece != null || !b.isFillable()) continue;
					Board from = b.top != null && canFall(b.top) ? b.top : null;
					if (from == null && gemEntry.Contains(new Vector2(x, y))) spawn(b);
					else if (from == null && !fedFromAbove(b)) from = new[] { at(x - 1, y + 1), at(x + 1, y + 1) }.FirstOrDefault(d => d != null && canFall(d) && !(d.bottom.piece == null && d.bottom.isFillable()));
					if (from != null) from.piece.moveTo(b);
					moved |= b.piece != null;
				}
			}
			any |= moved;
		}
		return any;
	}

	void spawn(Board b)
	{
		int x = b.arrayRef[0], y = b.arrayRef[1];
		foreach (PieceDefinition pd in layout.pieceScripts)
		{
			PieceDefinition chosen = pd.chanceToSpawnThis(x, y);
			if (chosen == null) continue;
			b.reset(chosen, chosen.skinToUseDuringSpawn(x, y));
			return;
		}
		b.reset(layout.pieceScripts[0], UnityEngine.Random.Range(0, NumOfActiveType));
	}

	// ---- settling ----

	/// <summary>The board changed: it settles again.</summary>
	public void notifyBoardHasChanged()
	{
		if (resolving) dirty = true;
		else if (board != null) StartCoroutine(settle());
	}

	IEnumerator settle()
	{
		resolving = true;
		curMoved = true;
		chain = 0;
		while (true)
		{
			dirty = false;
			yield return new WaitForSeconds(StepTime);
			if (clearMatches())
			{
				chain++;
				fall();
				continue;
			}
			if (fall() || dirty) continue;
			while (waiting()) yield return null;
			if (playerMoved)
			{
				playerMoved = false;
				turn();
				while (waiting()) yield return null;
			}
			foreach (Board b in board)
			{
				if (b.piece != null) b.piece.pd.onBoardStabilize(b);
			}
			collectTreasures();
			if (!dirty && JMFUtils.wc.lwc.isDigGame && !JMFRelay.chestCollecting)
			{
				JMFRelay.digChecking = true;
				JMFRelay.makeNewDigPanels();
				JMFRelay.digChecking = false;
			}
			if (!dirty) break;
		}
		chain = 0;
		curMoved = false;
		resolving = false;
		JMFRelay.raise(JMFRelay.Event.BoardStabilize, 0, 0);
		JMFUtils.wc.checkEnd();
	}

	bool waiting()
	{
		return JMFRelay.chestCollecting || count(b => b.mustWait) > 0;
	}

	/// <summary>After a move: the boss casts, each monster recovers and, if it was awake before, casts.</summary>
	void turn()
	{
		if (JMFUtils.wc.bossControl != null) JMFUtils.wc.bossControl.cast();
		foreach (Board b in board)
		{
			MonsterControl monster = monsterAt(b);
			if (monster == null) continue;
			bool awake = monster.faintCount <= 0;
			monster.recover();
			if (awake) monster.cast(b);
		}
	}

	static MonsterControl monsterAt(Board b)
	{
		return b.frontPanel == null || b.frontPanel.panelObj == null ? null : b.frontPanel.panelObj.GetComponentInChildren<MonsterControl>();
	}

	void collectTreasures()
	{
		foreach (Vector2 goal in JMFUtils.wc.lwc.treasureGoal)
		{
			Board b = at((int)goal.x, (int)goal.y);
			if (b == null || b.piece == null || !(b.piece.pd is TreasurePiece)) continue;
			JMFUtils.wc.treasuresCollected++;
			b.piece.removePiece();
		}
	}

	/// <summary>Fires every special on the board (the end of a level); false when none went off.</summary>
	internal bool popSpecials()
	{
		bool any = false;
		foreach (Board b in board)
		{
			GamePiece p = b.piece;
			if (p == null || !p.pd.colored || p.pd is NormalPiece) continue;
			hit(b.arrayRef[0], b.arrayRef[1]);
			any |= b.piece != p;
		}
		if (any) notifyBoardHasChanged();
		return any;
	}
}
