// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using UnityEngine;

/// <summary>Shared references to the board's managers.</summary>
public static class JMFUtils
{
	public static GameManager gm;
	public static WinningConditions wc;
	public static VisualManager vm;
	public static bool isPooling = false;
}
