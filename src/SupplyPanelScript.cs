using UnityEngine;

public class SupplyPanelScript : MonoBehaviour
{
	public void show(int moves, bool inGame)
	{
		throw new System.NotImplementedException();
	}
}
