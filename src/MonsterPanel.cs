using UnityEngine;

/// <summary>
/// A monster on its cell (front panel type 7): its object holds the MonsterControl filled from the level's monster
/// definition for the cell. It blocks the cell; matches beside it hurt it, and the panel breaks once it is dead.
/// </summary>
public class MonsterPanel : PanelDefinition
{
	public override void onPanelCreate(BoardPanel bp)
	{
		GamePanelScript.MonsterDefine def = FindObjectOfType<GamePanelScript>().GetMonsterDef(bp.master.arrayRef[0], bp.master.arrayRef[1]);
		MonsterControl control = bp.panelObj.GetComponentInChildren<MonsterControl>();
		control.arrayRef = bp.master.arrayRef;
		control.monsterID = def.id;
		control.monsterLife.value = def.life.value;
		control.curLife.value = def.life.value;
		control.animScale = def.scale;
		control.attackType = (BossControl.AttackType)def.attackType;
	}

	public override void onPanelDestroy(BoardPanel bp)
	{
		if (bp.panelObj.GetComponentInChildren<MonsterControl>().monsterID == JMFUtils.wc.lwc.monsterID)
			JMFUtils.wc.monstersKilled++;
	}

	public override bool splashDamage(BoardPanel bp)
	{
		MonsterControl control = bp.panelObj.GetComponentInChildren<MonsterControl>();
		if (!control.isDead())
			return false;
		control.playAnim(BossControl.AnimType.Die);
		bp.durability = -1;
		return true;
	}

	public override bool allowsGravity(BoardPanel bp){ return false; }
	public override bool isMatchable(BoardPanel bp){ return false; }
	public override bool isSwitchable(BoardPanel bp){ return false; }
	public override bool isDestructible(BoardPanel bp){ return false; }
	public override bool isStealable(BoardPanel bp){ return false; }
	public override bool isFillable(BoardPanel bp){ return false; }
	public override bool isSolid(BoardPanel bp){ return true; }
}
