using UnityEngine;

public class PlayPanelScript : MonoBehaviour
{
	public void show(bool retry)
	{
		throw new System.NotImplementedException();
	}
}
