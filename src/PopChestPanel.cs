using UnityEngine;

/// <summary>
/// A chest of crystals: opened as ChestPanel is, it gives one crystal of a random kind, keeping the stock under 99.
/// </summary>
public class PopChestPanel : ChestPanel
{
	protected override void give()
	{
		int i = Random.Range(0, Game.Instance.pops.Length);
		Game.Instance.pops[i].change(Mathf.Min(1, Mathf.Max(0, 99 - Game.Instance.pops[i].value)));
		GameObject.Find("ToolPanel").transform.FindChild("powerbar/num/" + i).GetComponent<UnityEngine.UI.Text>().text = Game.Instance.pops[i].value.ToString();
	}
}
