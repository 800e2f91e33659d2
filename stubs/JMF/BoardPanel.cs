// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using UnityEngine;

/// <summary>One panel layer (default, back or front) of a board cell.</summary>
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

	public void initPanel()
	{
		throw new System.NotImplementedException();
	}

	public void setType(PanelDefinition def, int strength, bool refresh)
	{
		throw new System.NotImplementedException();
	}

	public void gotHit()
	{
		throw new System.NotImplementedException();
	}

	public void destroyPanel()
	{
		throw new System.NotImplementedException();
	}
}
