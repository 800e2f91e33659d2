/*
 * Translates text into the current language. It finds the text's position in the "zh" list, loaded
 * from an XML resource, and returns the entry at that position in the current language's list;
 * text without a match comes back unchanged. The first lookup loads the data, keeping only the
 * default and current languages, so matching works only when "zh" is one of them.
 * getLocalizationAssetName separately builds per-language resource paths.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class Language
{
	public const string EN = "en";
	public const string ZH = "zh";
	public const string JA = "ja";
	public const string ES = "es";
	public const string DE = "de";
	public const string FR = "fr";
	public const string KO = "ko";
	
	public enum ResourceType
	{
		ANIM,
		FONT,
		SPRITE,
		SOUND,
		STORY
	}
	protected static string localizationDataPath = "data/languages";

	/// <summary>
	/// 通过原文获取对应当前语言的译文
	/// </summary>
	/// <param name="origin"></param>
	/// <returns>没有找到对应译文则返回原文</returns>
	public static string getString(string origin) {
		if (Game.Instance.isDefaultLanguage()) {
			return origin;
		}

		// Entries are stored with newlines written as a literal backslash-n, so "a\nb" is searched
		// as "a\\nb" here and converted back after the translated entry is picked.
		string target = origin.Replace ("\n", "\\n");
		int index = getIndexOfOriginString (target);
		if (index == -1) {
			return origin;
		}

		if(!localStringDict.ContainsKey(Game.Instance.language)) {
			return origin;
		}

		List<string> list = localStringDict[Game.Instance.language];
		// A translation list shorter than the source list leaves the later entries untranslated,
		// returning the source text.
		if (list.Count <= index) {
			return origin;
		}

		target = list [index];
		target = target.Replace ("\\n", "\n");
		return target;

	}
	protected static Dictionary<string, List<string>> localStringDict; 
	/// <summary>
	/// key是语言，值是原文到该语言译文的转换表，存在localStringDict[zh][0]表示找中文的第0个台词String对应的译文语言
	/// </summary>
	public static void initLocalization () {
		localStringDict = new Dictionary<string, List<string>> ();
		XmlDocument doc = new XmlDocument ();
		TextAsset ta = Resources.Load<TextAsset> (localizationDataPath);
		if (ta == null) {
			return;
		}
		doc.LoadXml (ta.text);
		XmlNode node;
		node = doc.SelectSingleNode ("root/data");
		// Nodes are walked from last to first while entries within each language keep document
		// order; if a language node repeats, the earlier one in the document is processed last and
		// replaces the later one's entries.
		for (int i = node.ChildNodes.Count - 1; i >= 0; --i) {
			XmlNode child = node.ChildNodes [i];
			string languageName = child.Name;
			if (languageName != Game.Instance.def_language && languageName != Game.Instance.language) {
				continue;
			}
			List<string> list;
			if(localStringDict.ContainsKey(languageName)) {
				list = localStringDict[languageName];
				list.Clear();
			} else {
				list = new List<string>();
			}
			foreach(XmlNode s in child.ChildNodes) {
				list.Add(s.InnerText);
			}
			localStringDict[languageName] = list;
		}
	}

	protected static int getIndexOfOriginString (string origin) {
		if (localStringDict == null) {
			initLocalization ();
		}
		if (!localStringDict.ContainsKey (ZH)) {
			return -1;
		}
		List<string> list = localStringDict [ZH];
		return list.IndexOf (origin);
	}

	/// <summary>
	/// 返回资源对应ab包的资源名
	/// </summary>
	/// <param name="originName">原始资源名</param>
	/// <returns></returns>
	public static string getLocalizationAssetName(string originName, ResourceType type) {
		string typeStr = string.Empty;
		switch (type) {
		case ResourceType.ANIM:
			typeStr = "Anims";
			break;
		case ResourceType.FONT:
			typeStr = "Fonts";
			break;
		case ResourceType.SPRITE:
			typeStr = "Sprite";
			break;
		case ResourceType.SOUND:
			typeStr = "Sounds";
			break;
		case ResourceType.STORY:
			typeStr = "Stories";
			break;
		}

		// A type with no case keeps typeStr empty, so no extra slash is added. For example,
		// language "ja", SOUND and "bgm" give "i18n/ja/Sounds/bgm".
		if (typeStr != string.Empty) {
			typeStr = typeStr + "/";
		}
		return "i18n/" + Game.Instance.language + "/" + typeStr + originName;
	}
}
