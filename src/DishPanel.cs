using UnityEngine;

/// <summary>
/// A dish hidden under its cell (back panel): each match on the cell uncovers a layer, and the dish is found when the
/// last one breaks.
/// </summary>
public class DishPanel : PanelDefinition
{
	public override bool splashDamage(BoardPanel bp)
	{
		return wear(bp);
	}
}
