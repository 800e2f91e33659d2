using System.Text;
using UnityEngine;

public class Item
{
	/// <summary>
	/// The identifier.
	/// 道具id
	/// </summary>
	public string id;
	/// <summary>
	/// The image URL.
	/// 道具图标url
	/// </summary>
	public string imgUrl;
	/// <summary>
	/// The number.
	/// 道具数量
	/// </summary>
	public EncryptValue number;

	/// <summary>
	/// The per level.
	/// 每关使用上限
	/// </summary>
	public EncryptValue usePerLevel;

	/// <summary>
	/// The used.
	/// 已使用
	/// </summary>
	public EncryptValue used;

	public Item (string id, string url, int usePerLevel, int number)
	{
		this.id = id;
		this.imgUrl = url;
		this.number = new EncryptValue (number);
		this.usePerLevel = new EncryptValue (usePerLevel);
		this.used = new EncryptValue (0);
	}

	/// <summary>
	/// Yields "id,number", for example "3,5"; imgUrl and the per-level counts are left out.
	/// </summary>
	public override string ToString ()
	{
		StringBuilder sb = new StringBuilder (string.Empty);
		sb.Append (id);
		sb.Append (",");
		sb.Append (number.value);
		return sb.ToString ();
	}

	public bool canUse ()
	{
		// Only the per-level cap is checked, not the remaining number; a usePerLevel of 0 means
		// never usable.
		return used.value < usePerLevel.value;
	}

	public void use ()
	{
		// Does not check canUse itself; callers must.
		number.change (-1);
		used.change(1);
	}
}
