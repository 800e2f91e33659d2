using UnityEngine;

public class DishPanel : PanelDefinition
{
}
