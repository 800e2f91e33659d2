/*
 * Lets a loading panel be dismissed from anywhere: closeLoading hides the popup panel's top entry
 * only when that entry carries a LoadingPanelScript.
 */
using UnityEngine;

public class LoadingPanelScript : MonoBehaviour
{

	public void show()
	{
	}

	public void hide()
	{
	}

	public static void closeLoading()
	{
		if (GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showObjs.Count > 0)
		{
			LoadingPanelScript loadingPanel = GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showObjs.Peek().GetComponent<LoadingPanelScript>();
			if (loadingPanel != null)
			{
				GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
			}
		}
	}
}
