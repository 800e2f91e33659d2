// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using UnityEngine;
using UnityEngine.UI;

/// <summary>Runs a level's goals, timing and end of game.</summary>
public class WinningConditions : MonoBehaviour
{
	public LevelWinCondition lwc;
	public BossControl bossControl;

	public bool startGameImmediately = true;
	public bool specialTheLeftovers = true;
	public bool popSpecialsBeforeEnd = true;

	public float winTime;
	public int[] useTools = new int[0];
	public int supplyUsed;

	public int curDigLevel;
	public int[] curDigTreasure = new int[4];
	public int nextTreasureLevelIndex;

	public int spriteSpawned;

	public Image dishSprite;
	public Image treasureSprite;

	public void game_pause()
	{
		throw new System.NotImplementedException();
	}

	public void game_continue()
	{
		throw new System.NotImplementedException();
	}

	public void startThisGame()
	{
		throw new System.NotImplementedException();
	}

	public bool canSpawnSprite()
	{
		throw new System.NotImplementedException();
	}
}
