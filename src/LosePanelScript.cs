using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when a level is lost: the level and the score reached. Its buttons retry the level, go back to the map, or
/// open BuyPowerPanel to buy the lives a retry needs.
/// </summary>
public class LosePanelScript : MonoBehaviour
{
	public void show()
	{
		HnAudioPlayer.instance.playLose();
		transform.FindChild("level").GetComponent<Text>().text = "第" + MainScript.curLevelIndex.value + "关";
		transform.FindChild("score").GetComponent<Text>().text = JMFUtils.gm.score.ToString();
	}
}
