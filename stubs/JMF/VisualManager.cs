// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using UnityEngine;

/// <summary>A floating number shown over the board.</summary>
public class HUDPopUp : MonoBehaviour
{
	public void display(int value)
	{
		throw new System.NotImplementedException();
	}

	public void displayGold(int value)
	{
		throw new System.NotImplementedException();
	}
}

/// <summary>Hands out the board's floating score texts.</summary>
public class VisualManager : MonoBehaviour
{
	public HUDPopUp getNewScoreText(Vector3 position)
	{
		throw new System.NotImplementedException();
	}
}
