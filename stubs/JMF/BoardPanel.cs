// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using UnityEngine;

/// <summary>One panel layer (default, back or front) of a board cell. Durability 0 takes one more hit.</summary>
public class BoardPanel
{
	public Board master;
	public PanelDefinition pndDef;
	public int durability;
	public GameObject panelObj;
	public int treasureType = -1;
	public string tag = string.Empty;

	public BoardPanel(PanelDefinition def, int strength, Board owner)
	{
		pndDef = def;
		durability = strength;
		master = owner;
	}

	/// <summary>Makes the panel's object in its cell (the skin for its durability, named type and durability; the
	/// plain floor has none), then lets its type set it up.</summary>
	public void initPanel()
	{
		if (!(pndDef is BasicPanel))
		{
			GameObject look = pndDef.skin != null && pndDef.skin.Length > 0 ? pndDef.skin[Mathf.Clamp(durability, 0, pndDef.skin.Length - 1)] : null;
			panelObj = look != null ? (GameObject)Object.Instantiate(look) : new GameObject();
			panelObj.name = pndDef.GetType().Name + durability;
			panelObj.transform.SetParent(master.cell.transform, false);
			panelObj.transform.localPosition = Vector3.zero;
		}
		pndDef.onPanelCreate(this);
	}

	public void setType(PanelDefinition def, int strength, bool refresh)
	{
		pndDef = def;
		durability = strength;
		if (!refresh) return;
		if (panelObj != null) Object.Destroy(panelObj);
		panelObj = null;
		initPanel();
	}

	public void gotHit()
	{
		if (!pndDef.splashDamage(this)) return;
		if (durability < 0) destroyPanel();
		else setType(pndDef, durability, true);
	}

	public void destroyPanel()
	{
		pndDef.onPanelDestroy(this);
		if (panelObj != null) Object.Destroy(panelObj);
		if (master.frontPanel == this) master.frontPanel = null;
		if (master.backPanel == this) master.backPanel = null;
	}
}
