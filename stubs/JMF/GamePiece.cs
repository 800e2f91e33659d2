// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using UnityEngine;

/// <summary>The piece sitting on a board cell.</summary>
public class GamePiece
{
	public enum PieceState
	{
		Normal,
		Poisoned
	}

	public Board master;
	public GameObject thisPiece;
	public PieceState state = PieceState.Normal;

	public void ChangeState(PieceState newState)
	{
		throw new System.NotImplementedException();
	}

	public void specialMe(PieceDefinition pd)
	{
		throw new System.NotImplementedException();
	}

	public void destroy()
	{
		throw new System.NotImplementedException();
	}

	public void removePiece()
	{
		throw new System.NotImplementedException();
	}
}
