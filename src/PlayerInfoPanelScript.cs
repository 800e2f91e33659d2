using UnityEngine;

public class PlayerInfoPanelScript : MonoBehaviour
{
	public void show()
	{
		throw new System.NotImplementedException();
	}
}
