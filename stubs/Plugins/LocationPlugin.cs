// Stand-in for the device's location SDK (not the real SDK): it reports the device's position that the host set
// (the start takes it from the setting GAME_LOCATION); without one there is no fix.
using UnityEngine;

public class LocationPlugin
{
	/// <summary>The fix as the game keeps it, degrees times 10000; null when there is none.</summary>
	public int[] LastFix()
	{
		if (!Input.location.isEnabledByUser) return null;
		LocationInfo fix = Input.location.lastData;
		return new int[] { Mathf.CeilToInt(fix.latitude * 10000), Mathf.CeilToInt(fix.longitude * 10000) };
	}
}
