// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of the piece types; subclasses override the hooks they need. The board asks each type in turn:
/// chanceToSpawnThis when a piece enters (else a plain piece of a random colour), matchConditions when a match
/// forms (the first that agrees turns the piece there into it), performPower when one of its pieces is destroyed.
/// Pieces of the coloured types match by skin, the colour.</summary>
public class PieceDefinition : MonoBehaviour
{
	public GameManager gm;
	public GameObject[] skin;

	internal virtual bool colored { get { return false; } }

	public virtual PieceDefinition chanceToSpawnThis(int x, int y) { return null; }
	public virtual void onPieceCreated(GamePiece gp) { }
	public virtual void splashDamage(Board board) { }
	public virtual void onPlayerMove(Board board) { }
	public virtual void onBoardStabilize(Board board) { }
	public virtual void onPieceDestroyed(GamePiece gp) { }
	public virtual void onGameStart(Board board) { }
	public virtual void onPieceClicked(GamePiece gp) { }
	public virtual int skinToUseDuringSpawn(int x, int y) { return 0; }
	public virtual bool performPower(int[] arrayRef) { return false; }
	public virtual bool powerMatched(int posX1, int posY1, int posX2, int posY2, bool execute, PieceDefinition thisPd, PieceDefinition otherPd) { return false; }
	public virtual bool powerMatched(int[] posA, int[] posB, bool execute, GamePiece thisGp, GamePiece otherGp) { return false; }
	public virtual bool matchConditions(int xPos, int yPos, List<Board> linkedCubesX, List<Board> linkedCubesY, List<Board> linkedCubesTRBL, List<Board> linkedCubesTLBR) { return false; }
	public virtual GameObject getSkin(int num) { return skin != null && num >= 0 && num < skin.Length ? skin[num] : null; }
	public virtual void extraPiecePositioning(GameObject thisPiece) { }
	public virtual void checkPattern(int xPos, int yPos, int checkNum) { }
}

/// <summary>The plain coloured piece.</summary>
public class NormalPiece : PieceDefinition
{
	internal override bool colored { get { return true; } }
}

/// <summary>Made by an L, T or five in a line; destroyed, it blasts the cells around it.</summary>
public class BombPiece : PieceDefinition
{
	internal override bool colored { get { return true; } }

	public override bool matchConditions(int xPos, int yPos, List<Board> linkedCubesX, List<Board> linkedCubesY, List<Board> linkedCubesTRBL, List<Board> linkedCubesTLBR)
	{
		return (linkedCubesX.Count >= 3 && linkedCubesY.Count >= 3) || linkedCubesX.Count >= 5 || linkedCubesY.Count >= 5;
	}

	public override bool performPower(int[] arrayRef)
	{
		for (int x = arrayRef[0] - 1; x <= arrayRef[0] + 1; x++)
		{
			for (int y = arrayRef[1] - 1; y <= arrayRef[1] + 1; y++) gm.hit(x, y);
		}
		return true;
	}
}

/// <summary>Made by four in a row; destroyed, it clears its row.</summary>
public class HorizontalPiece : PieceDefinition
{
	internal override bool colored { get { return true; } }

	public override bool matchConditions(int xPos, int yPos, List<Board> linkedCubesX, List<Board> linkedCubesY, List<Board> linkedCubesTRBL, List<Board> linkedCubesTLBR)
	{
		return linkedCubesX.Count == 4;
	}

	public override bool performPower(int[] arrayRef)
	{
		for (int x = 0; x < gm.boardWidth; x++) gm.hit(x, arrayRef[1]);
		return true;
	}
}

/// <summary>Made by four in a column; destroyed, it clears its column.</summary>
public class VerticalPiece : PieceDefinition
{
	internal override bool colored { get { return true; } }

	public override bool matchConditions(int xPos, int yPos, List<Board> linkedCubesX, List<Board> linkedCubesY, List<Board> linkedCubesTRBL, List<Board> linkedCubesTLBR)
	{
		return linkedCubesY.Count == 4;
	}

	public override bool performPower(int[] arrayRef)
	{
		for (int y = 0; y < gm.boardHeight; y++) gm.hit(arrayRef[0], y);
		return true;
	}
}

/// <summary>The treasure of a treasure level: enters at the level's treasure entries, never matches, and is
/// collected when it reaches one of the level's treasure goals.</summary>
public class TreasurePiece : PieceDefinition
{
	public override PieceDefinition chanceToSpawnThis(int x, int y)
	{
		LevelWinCondition lwc = JMFUtils.wc.lwc;
		if (!lwc.isTreasureGame || !lwc.treasureEntry.Contains(new Vector2(x, y))) return null;
		int onBoard = gm.count(b => b.piece != null && b.piece.pd == this);
		bool spawn = onBoard < lwc.maxOnScreen && onBoard + JMFUtils.wc.treasuresCollected < lwc.numOfTreasures;
		return spawn && Random.Range(0, 100) < lwc.chanceToSpawn ? this : null;
	}

	public override int skinToUseDuringSpawn(int x, int y)
	{
		return skin == null ? 0 : Random.Range(0, skin.Length);
	}
}
