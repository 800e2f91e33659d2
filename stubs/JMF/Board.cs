// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>One cell of the board: its panels, its piece and its neighbours. x counts from the left, y from the
/// bottom; the cell's object is GameManagerPanel/x_y, holding the piece and panel objects.</summary>
public class Board
{
	public GameManager gm;
	public int[] arrayRef = new int[2];
	public Vector3 position;

	public GamePiece piece;
	public BoardPanel defaultPanel;
	public BoardPanel backPanel;
	public BoardPanel frontPanel;

	public bool isFilled;
	public bool mustWait;

	public Board bottom;
	public Board bottomLeft;
	public Board bottomRight;
	public Board left;
	public Board right;
	public List<Board> allNeighbourBoards = new List<Board>();

	internal Board top;
	internal GameObject cell;

	internal Board(GameManager gm, int x, int y)
	{
		this.gm = gm;
		arrayRef = new int[] { x, y };
		cell = new GameObject(x + "_" + y);
		cell.AddComponent<BoardCell>().board = this;
		cell.transform.SetParent(gm.transform, false);
		cell.transform.localPosition = new Vector3((x - (gm.boardWidth - 1) / 2f) * gm.size, (y - (gm.boardHeight - 1) / 2f) * gm.size, 0);
		position = cell.transform.position;
	}

	/// <summary>The flag of the default and front panels (see PanelDefinition).</summary>
	internal bool allows(System.Func<PanelDefinition, BoardPanel, bool> flag)
	{
		return flag(defaultPanel.pndDef, defaultPanel) && (frontPanel == null || flag(frontPanel.pndDef, frontPanel));
	}

	public bool isFillable()
	{
		return allows((d, p) => d.isFillable(p));
	}

	/// <summary>A match or blast on this cell: the front panel takes the hit, else the back panel, else the default one.</summary>
	public void panelHit()
	{
		if (frontPanel != null) frontPanel.gotHit();
		else if (backPanel != null) backPanel.gotHit();
		else defaultPanel.gotHit();
	}

	/// <summary>Destroys the piece of this cell as a match would, its power firing.</summary>
	public void destroyBox()
	{
		gm.destroyPiece(this);
	}

	/// <summary>Puts a new piece of that type and skin on this cell.</summary>
	public void reset(PieceDefinition pd, int skinNum)
	{
		if (piece != null) piece.destroy();
		piece = new GamePiece(pd, skinNum, this);
		isFilled = true;
		pd.onPieceCreated(piece);
	}
}

/// <summary>The cell's object: a tap on it is the player's tap on the cell.</summary>
public class BoardCell : MonoBehaviour, IPointerClickHandler
{
	internal Board board;

	public void OnPointerClick(PointerEventData eventData)
	{
		board.gm.click(board);
	}
}
