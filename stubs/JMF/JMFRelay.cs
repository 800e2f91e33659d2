// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using UnityEngine;

/// <summary>Board events and shared board state for the game's scripts. The board raises dlgOnGameStart once it is
/// built, dlgOnPanelClick and dlgOnPieceClick on a tap (while any tool listens, the tap is its alone),
/// dlgOnBoardStabilize when a turn has settled and dlgOnDigRoll when a dig level rolls new rows in.</summary>
public static class JMFRelay
{
	public delegate void onEventDelegate();
	public delegate void onEventDelegateClick(int x, int y);

	public static event onEventDelegateClick dlgOnPieceClick;
	public static event onEventDelegateClick dlgOnPanelClick;
	public static event onEventDelegate dlgOnBoardStabilize;
	public static event onEventDelegate dlgOnGameStart;
	public static event onEventDelegate dlgOnDigRoll;

	public static string lastBoard = string.Empty;
	public static BaseAI curAI;
	public static bool chestCollecting;
	public static bool digChecking;

	internal enum Event { PieceClick, PanelClick, BoardStabilize, GameStart, DigRoll }

	const int DigRows = 6;

	internal static bool listening { get { return dlgOnPieceClick != null || dlgOnPanelClick != null; } }

	internal static void raise(Event e, int x, int y)
	{
		onEventDelegateClick click = e == Event.PieceClick ? dlgOnPieceClick : e == Event.PanelClick ? dlgOnPanelClick : null;
		onEventDelegate plain = e == Event.BoardStabilize ? dlgOnBoardStabilize : e == Event.GameStart ? dlgOnGameStart : e == Event.DigRoll ? dlgOnDigRoll : null;
		if (click != null) click(x, y);
		if (plain != null) plain();
	}

	/// <summary>A new board: what listened to the last one is forgotten.</summary>
	internal static void reset()
	{
		dlgOnPieceClick = null;
		dlgOnPanelClick = null;
		dlgOnBoardStabilize = null;
		dlgOnGameStart = null;
		dlgOnDigRoll = null;
		lastBoard = string.Empty;
		chestCollecting = false;
		digChecking = false;
	}

	/// <summary>On a dig level whose top rows are dug out (no solid front panel left there), the board rolls up to six
	/// rows: everything moves up, the top rows go, the next rows of the level's roll come in at the bottom with the
	/// dig treasures that lie in them, and dlgOnDigRoll is raised.</summary>
	public static void makeNewDigPanels()
	{
		GameManager gm = JMFUtils.gm;
		WinningConditions wc = JMFUtils.wc;
		GamePanelScript panel = Object.FindObjectOfType<GamePanelScript>();
		int w = gm.boardWidth, h = gm.boardHeight;
		int rolled = wc.curDigLevel - (h - 1);
		int rows = Mathf.Min(DigRows, panel.roll_defaultPanelArray.Length / w - rolled);
		if (rows <= 0 || gm.count(b => b.arrayRef[1] >= h - rows && b.frontPanel != null && b.frontPanel.pndDef.isSolid(b.frontPanel)) > 0) return;
		foreach (Board b in gm.board)
		{
			if (b.arrayRef[1] < h - rows) continue;
			if (b.piece != null) b.piece.destroy();
			foreach (BoardPanel bp in new[] { b.defaultPanel, b.backPanel, b.frontPanel })
			{
				if (bp != null && bp.panelObj != null) Object.Destroy(bp.panelObj);
			}
		}
		for (int y = h - 1; y >= 0; y--)
		{
			for (int x = 0; x < w; x++)
			{
				Board to = gm.board[x, y];
				if (y >= rows)
				{
					Board from = gm.board[x, y - rows];
					to.defaultPanel = move(from.defaultPanel, to);
					to.backPanel = move(from.backPanel, to);
					to.frontPanel = move(from.frontPanel, to);
					if (from.piece != null) from.piece.moveTo(to);
					continue;
				}
				int i = (rolled + rows - 1 - y) * w + x;
				BoardLayout bl = gm.layout;
				to.defaultPanel = new BoardPanel(bl.defaultPanelScripts[panel.roll_defaultPanelArray[i]], panel.roll_defaultPanelStrength[i] - 1, to);
				to.defaultPanel.initPanel();
				to.backPanel = GameManager.newPanel(bl.backPanelScripts, panel.roll_backPanelArray[i], panel.roll_backPanelStrength[i], to);
				to.frontPanel = new BoardPanel(bl.frontPanelScripts[Mathf.Max(0, panel.roll_frontPanelArray[i])], panel.roll_frontPanelStrength[i] - 1, to);
				placeTreasure(wc, to, wc.curDigLevel + rows - y);
				if (panel.roll_frontPanelArray[i] > 0) to.frontPanel.initPanel();
				else to.frontPanel = GameManager.newPanel(bl.frontPanelScripts, 0, 0, to);
				if (to.isFillable() && panel.roll_pieceArray[i] >= 0) to.reset(bl.pieceScripts[panel.roll_pieceArray[i]], panel.roll_colorArray[i] < 0 ? Random.Range(0, gm.NumOfActiveType) : panel.roll_colorArray[i]);
			}
		}
		wc.curDigLevel += rows;
		raise(Event.DigRoll, 0, 0);
		gm.notifyBoardHasChanged();
	}

	static BoardPanel move(BoardPanel bp, Board to)
	{
		if (bp == null) return null;
		bp.master = to;
		if (bp.panelObj != null) bp.panelObj.transform.SetParent(to.cell.transform, false);
		return bp;
	}

	/// <summary>The dig treasure at this depth of the cell's column, if the level has one, goes on its front panel.</summary>
	static void placeTreasure(WinningConditions wc, Board b, int depth)
	{
		LevelWinCondition lwc = wc.lwc;
		for (int t = 0; t < lwc.digTreasurePositions.Length; t++)
		{
			if ((int)lwc.digTreasurePositions[t].x != b.arrayRef[0] || (int)lwc.digTreasurePositions[t].y != depth) continue;
			b.frontPanel.treasureType = lwc.digTreasureType[t];
			b.frontPanel.tag = b.arrayRef[0] + "_" + depth;
			wc.nextTreasureLevelIndex++;
		}
	}
}
