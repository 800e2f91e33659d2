// Replacement of the platform SDK's keyword filter (not the original): tells whether a text holds a word of the
// word list keywords.txt beside the program.
using System;
using System.IO;

namespace PlatformSDK.Scripts
{
	public static class KeywordsFilter
	{
		static string[] words;

		public static bool hasKeyword(string text)
		{
			if (words == null)
			{
				string file = Path.Combine(AppContext.BaseDirectory, "PlatformSDK", "keywords.txt");
				words = File.Exists(file) ? Array.FindAll(File.ReadAllLines(file), w => w.Trim().Length > 0 && !w.StartsWith("#")) : new string[0];
			}
			foreach (string w in words)
			{
				if (text.IndexOf(w.Trim(), StringComparison.OrdinalIgnoreCase) >= 0) return true;
			}
			return false;
		}
	}
}
