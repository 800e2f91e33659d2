// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using System.Collections.Generic;
using UnityEngine;

/// <summary>One cell of the board: its panels, its piece and its neighbours.</summary>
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

	public bool isFillable()
	{
		throw new System.NotImplementedException();
	}

	public void panelHit()
	{
		throw new System.NotImplementedException();
	}

	public void destroyBox()
	{
		throw new System.NotImplementedException();
	}

	public void reset(PieceDefinition pd, int skinNum)
	{
		throw new System.NotImplementedException();
	}
}
