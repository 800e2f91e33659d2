// Stand-in for the device's location SDK (not the real SDK): the position comes from the setting GAME_LOCATION,
// "latitude,longitude" in degrees; without it there is no fix.
using System;
using System.Globalization;

public class LocationPlugin
{
	public static string Position = Environment.GetEnvironmentVariable("GAME_LOCATION");

	/// <summary>The fix as the game keeps it, degrees times 10000; null when there is none.</summary>
	public int[] LastFix()
	{
		if (string.IsNullOrEmpty(Position)) return null;
		string[] parts = Position.Split(',');
		return new int[] {
			(int)Math.Ceiling(double.Parse(parts[0], CultureInfo.InvariantCulture) * 10000),
			(int)Math.Ceiling(double.Parse(parts[1], CultureInfo.InvariantCulture) * 10000)
		};
	}
}
