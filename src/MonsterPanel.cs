using UnityEngine;

public class MonsterPanel : PanelDefinition
{
}
