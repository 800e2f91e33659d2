using UnityEngine;

public class LosePanelScript : MonoBehaviour
{
	public void show()
	{
		throw new System.NotImplementedException();
	}
}
