using UnityEngine;

public class BaseAI
{
}
