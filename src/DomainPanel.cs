using UnityEngine;

public class DomainPanel : PanelDefinition
{
	public Sprite[] sprites;
}
