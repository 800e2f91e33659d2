// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using UnityEngine;

/// <summary>The piece sitting on a board cell; its object is named type and skin (e.g. NormalPiece2).</summary>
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

	internal PieceDefinition pd;
	internal int skin;

	internal GamePiece(PieceDefinition pd, int skin, Board master)
	{
		this.pd = pd;
		this.skin = skin;
		this.master = master;
		makeObject();
	}

	void makeObject()
	{
		GameObject look = pd.getSkin(skin);
		thisPiece = look != null ? (GameObject)Object.Instantiate(look) : new GameObject();
		thisPiece.name = pd.GetType().Name + skin;
		thisPiece.transform.SetParent(master.cell.transform, false);
		thisPiece.transform.localPosition = Vector3.zero;
		pd.extraPiecePositioning(thisPiece);
	}

	public void ChangeState(PieceState newState)
	{
		state = newState;
	}

	/// <summary>Turns the piece into that special type, keeping its colour.</summary>
	public void specialMe(PieceDefinition pd)
	{
		Object.Destroy(thisPiece);
		this.pd = pd;
		makeObject();
		pd.onPieceCreated(this);
	}

	/// <summary>Takes the piece off the board without effects.</summary>
	public void destroy()
	{
		Object.Destroy(thisPiece);
		if (master.piece != this) return;
		master.piece = null;
		master.isFilled = false;
	}

	/// <summary>Takes the piece off the board as collected; the board then refills.</summary>
	public void removePiece()
	{
		pd.onPieceDestroyed(this);
		destroy();
		master.gm.notifyBoardHasChanged();
	}

	internal void moveTo(Board to)
	{
		if (master.piece == this)
		{
			master.piece = null;
			master.isFilled = false;
		}
		master = to;
		to.piece = this;
		to.isFilled = true;
		thisPiece.transform.SetParent(to.cell.transform, false);
		thisPiece.transform.localPosition = Vector3.zero;
	}
}
