// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using UnityEngine;

/// <summary>Base of the panel types; subclasses override the hooks they need.</summary>
public class PanelDefinition : MonoBehaviour
{
	public GameObject[] skin;

	public virtual void onPanelCreate(BoardPanel bp) { }
	public virtual void onPanelDestroy(BoardPanel bp) { }
	public virtual bool splashDamage(BoardPanel bp) { return false; }
	public virtual bool allowsGravity(BoardPanel bp) { return false; }
	public virtual bool isMatchable(BoardPanel bp) { return false; }
	public virtual bool isSwitchable(BoardPanel bp) { return false; }
	public virtual bool isDestructible(BoardPanel bp) { return false; }
	public virtual bool isStealable(BoardPanel bp) { return false; }
	public virtual bool isFillable(BoardPanel bp) { return false; }
	public virtual bool isSolid(BoardPanel bp) { return false; }
	public virtual void playAudioVisuals(BoardPanel bp) { }
}

public class BasicPanel : PanelDefinition { }

public class EmptyPanel : PanelDefinition { }

public class ShadedPanel : PanelDefinition { }

public class BoxPanel : PanelDefinition { }

public class FrostPanel : PanelDefinition { }

public class FirePanel : PanelDefinition { }
