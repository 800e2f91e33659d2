using UnityEngine;

public class JailPanel : PanelDefinition
{
}
