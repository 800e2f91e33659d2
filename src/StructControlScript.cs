/*
 * A floor slider running from 1 to the floor count plus one, kept in step with
 * MainScript.buildingSliderIndex. getSlider must run before show or changeFloor, since slider
 * stays null until then.
 */
using UnityEngine;
using UnityEngine.UI;

public class StructControlScript : MonoBehaviour
{
	private Slider slider;

	public void getSlider()
	{
		slider = transform.FindChild("Slider").GetComponent<Slider>();
		slider.minValue = 1;
		slider.maxValue = MainScript.instance.getFloorLen() + 1;
	}

	public void show()
	{
		slider.value = MainScript.buildingSliderIndex;
	}

	public void changeFloor()
	{
		// The cast truncates: 2.7 gives floor 2.
		MainScript.buildingSliderIndex = (int)slider.value;
		MainScript.instance.changeFloorIndex();
		MainScript.instance.floorViewChanged(MainScript.buildingSliderIndex);
	}

	public void hide()
	{
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
	}
}
