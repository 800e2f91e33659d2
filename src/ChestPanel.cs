using UnityEngine;

/// <summary>
/// A level's chest (default panel type 5): it fills its cell, and a match beside it or a blast on it opens it once its
/// durability is spent, giving one tool. The level keeps it opened ("levelName_chest"), so later plays show no cell
/// there; the hammer has no effect on it.
/// </summary>
public class ChestPanel : PanelDefinition
{
	public override bool splashDamage(BoardPanel bp)
	{
		return bp.durability >= 0 && wear(bp);
	}

	public override void onPanelDestroy(BoardPanel bp)
	{
		Game.Instance.openFunc(MainScript.levelName + "_chest");
		bp.master.gm.audioScript.chestOpenFx.play();
		bp.master.gm.animScript.doChestCollectAnim(0);
		give();
		Game.Instance.save();
	}

	protected virtual void give()
	{
		int id = Random.Range(0, Game.Instance.items.Length);
		Game.Instance.items[id].number.change(1);
		GameObject.Find("ToolPanel").transform.FindChild("toolpanel/" + id).GetComponent<GameToolsScript>().reset();
	}

	public override bool allowsGravity(BoardPanel bp){ return false; }
	public override bool isMatchable(BoardPanel bp){ return false; }
	public override bool isSwitchable(BoardPanel bp){ return false; }
	public override bool isStealable(BoardPanel bp){ return false; }
	public override bool isFillable(BoardPanel bp){ return false; }
	public override bool isSolid(BoardPanel bp){ return bp.durability >= 0; }
}
