using UnityEngine;

/// <summary>
/// A cell of a domain level (back panel type 0): a match on it takes it for the player, whose sprite (sprites[0]) it
/// then shows; durability 1 marks a taken cell.
/// </summary>
public class DomainPanel : PanelDefinition
{
	public Sprite[] sprites;

	public override bool splashDamage(BoardPanel bp)
	{
		bp.durability = 1;
		return true;
	}

	public override void onPanelCreate(BoardPanel bp)
	{
		if (bp.durability == 1)
		{
			bp.panelObj.AddComponent<SpriteRenderer>().sprite = sprites[0];
		}
	}
}
