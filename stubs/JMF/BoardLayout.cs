// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using UnityEngine;

/// <summary>The level layout: definition lists and one entry per cell for each layer.</summary>
public class BoardLayout : MonoBehaviour
{
	public PanelDefinition[] defaultPanelScripts;
	public PanelDefinition[] backPanelScripts;
	public PanelDefinition[] frontPanelScripts;
	public PieceDefinition[] pieceScripts;

	public int[] defaultPanelArray;
	public int[] defaultPanelStrength;
	public int[] backPanelArray;
	public int[] backPanelStrength;
	public int[] frontPanelArray;
	public int[] frontPanelStrength;
	public int[] pieceArray;
	public int[] colorArray;
	public int[] pieceStateArray;
}
