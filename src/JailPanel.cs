using UnityEngine;

/// <summary>
/// A jail over its piece (front panel): the piece can neither fall nor be swapped, and a match on it breaks a bar of
/// the jail instead of the piece; the piece is free once the last bar breaks.
/// </summary>
public class JailPanel : PanelDefinition
{
	public override bool splashDamage(BoardPanel bp)
	{
		return wear(bp);
	}

	public override bool allowsGravity(BoardPanel bp){ return false; }
	public override bool isSwitchable(BoardPanel bp){ return false; }
	public override bool isDestructible(BoardPanel bp){ return false; }
}
