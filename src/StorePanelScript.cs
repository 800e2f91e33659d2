using UnityEngine;

public class StorePanelScript : MonoBehaviour
{
	public void show()
	{
		throw new System.NotImplementedException();
	}
}
