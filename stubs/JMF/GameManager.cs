// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using System.Collections.Generic;
using UnityEngine;

public enum GameState
{
	GameActive,
	GameOver
}

/// <summary>Owns the board cells and the panel and piece definitions.</summary>
public class GameManager : MonoBehaviour
{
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

	public void notifyBoardHasChanged()
	{
		throw new System.NotImplementedException();
	}

	public void mergePieces(int[] posA, int[] posB, bool force)
	{
		throw new System.NotImplementedException();
	}
}
