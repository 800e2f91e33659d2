using UnityEngine;

public class SignPanelScript : MonoBehaviour
{
	public void show()
	{
		throw new System.NotImplementedException();
	}
}
