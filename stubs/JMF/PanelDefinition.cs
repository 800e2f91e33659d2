// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using UnityEngine;

/// <summary>Base of the panel types; subclasses override the hooks they need. The framework reads the flags of a
/// cell's default and front panels: allowsGravity (its piece may fall out), isMatchable (its piece may match),
/// isSwitchable (its piece may be swapped), isDestructible (a match or blast destroys its piece, else only the panel
/// is hit), isFillable (the cell holds a piece), isSolid (matches beside the cell hit the panel). splashDamage is one
/// hit: true when the panel took it (a panel below durability 0 is destroyed).</summary>
public class PanelDefinition : MonoBehaviour
{
	public GameObject[] skin;

	public virtual void onPanelCreate(BoardPanel bp) { }
	public virtual void onPanelDestroy(BoardPanel bp) { }
	public virtual bool splashDamage(BoardPanel bp) { return false; }
	public virtual bool allowsGravity(BoardPanel bp) { return true; }
	public virtual bool isMatchable(BoardPanel bp) { return true; }
	public virtual bool isSwitchable(BoardPanel bp) { return true; }
	public virtual bool isDestructible(BoardPanel bp) { return true; }
	public virtual bool isStealable(BoardPanel bp) { return true; }
	public virtual bool isFillable(BoardPanel bp) { return true; }
	public virtual bool isSolid(BoardPanel bp) { return false; }
	public virtual void playAudioVisuals(BoardPanel bp) { }

	/// <summary>One hit off the durability, as the damageable panels take it.</summary>
	internal static bool wear(BoardPanel bp)
	{
		bp.durability -= 1;
		return true;
	}
}

/// <summary>The plain floor: no object of its own; as a back or front panel of type 0 it stands for none.</summary>
public class BasicPanel : PanelDefinition { }

/// <summary>No cell: nothing sits, falls or matches here.</summary>
public class EmptyPanel : PanelDefinition
{
	public override bool allowsGravity(BoardPanel bp) { return false; }
	public override bool isMatchable(BoardPanel bp) { return false; }
	public override bool isSwitchable(BoardPanel bp) { return false; }
	public override bool isStealable(BoardPanel bp) { return false; }
	public override bool isFillable(BoardPanel bp) { return false; }
}

/// <summary>Back panel cleared by matches on its cell, one layer a hit.</summary>
public class ShadedPanel : PanelDefinition
{
	public override bool splashDamage(BoardPanel bp) { return wear(bp); }
}

/// <summary>Front panel filling its cell, broken by matches beside it.</summary>
public class BoxPanel : PanelDefinition
{
	public override bool splashDamage(BoardPanel bp) { return wear(bp); }
	public override bool allowsGravity(BoardPanel bp) { return false; }
	public override bool isMatchable(BoardPanel bp) { return false; }
	public override bool isSwitchable(BoardPanel bp) { return false; }
	public override bool isFillable(BoardPanel bp) { return false; }
	public override bool isSolid(BoardPanel bp) { return true; }
}

/// <summary>Front panel freezing its piece in place until matches on it break the ice.</summary>
public class FrostPanel : PanelDefinition
{
	public override bool splashDamage(BoardPanel bp) { return wear(bp); }
	public override bool allowsGravity(BoardPanel bp) { return false; }
	public override bool isSwitchable(BoardPanel bp) { return false; }
	public override bool isDestructible(BoardPanel bp) { return false; }
}

/// <summary>Back panel burning under its cell, put out by matches on it.</summary>
public class FirePanel : PanelDefinition
{
	public override bool splashDamage(BoardPanel bp) { return wear(bp); }
}
