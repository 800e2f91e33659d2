using UnityEngine;

public class StructControlScript : MonoBehaviour
{
	public void getSlider()
	{
		throw new System.NotImplementedException();
	}

	public void show()
	{
		throw new System.NotImplementedException();
	}
}
