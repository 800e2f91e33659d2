using UnityEngine;

/// <summary>
/// The board's opponent on a domain level: LevelWinCondition sets a new one as JMFRelay.curAI when it reads a domain
/// goal. No script asks anything of it.
/// </summary>
public class BaseAI
{
}
