// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of the piece types; subclasses override the hooks they need.</summary>
public class PieceDefinition : MonoBehaviour
{
	public GameManager gm;
	public GameObject[] skin;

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
	public virtual GameObject getSkin(int num) { return null; }
	public virtual void extraPiecePositioning(GameObject thisPiece) { }
	public virtual void checkPattern(int xPos, int yPos, int checkNum) { }
}

public class BombPiece : PieceDefinition { }

public class HorizontalPiece : PieceDefinition { }

public class VerticalPiece : PieceDefinition { }

public class TreasurePiece : PieceDefinition { }
