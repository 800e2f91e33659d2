using UnityEngine;

public class PopChestPanel : PanelDefinition
{
}
