using UnityEngine;

public class ChestPanel : PanelDefinition
{
}
