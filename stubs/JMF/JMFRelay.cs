// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using UnityEngine;

/// <summary>Board events and shared board state for the game's scripts.</summary>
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

	public static void makeNewDigPanels()
	{
		throw new System.NotImplementedException();
	}
}
