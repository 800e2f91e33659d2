// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using System;
using UnityEngine;

public enum animType
{
	MONSTERAPEAR,
	MONSTERHURT,
	CONVERTSPEC,
	ROCKHIT,
	TREASURECOLLECTED
}

/// <summary>The board's effect animations.</summary>
public class AnimationManager : MonoBehaviour
{
	public void doAnim(animType type, int[] arrayRef)
	{
		throw new NotImplementedException();
	}

	public void doAnim(animType type, int x, int y)
	{
		throw new NotImplementedException();
	}

	public void doShootAnim(Vector3 from, Vector3 to, int type, bool flag, Action onComplete)
	{
		throw new NotImplementedException();
	}

	public void bossShootAnim(Vector3 from, Vector3 to, int type, bool flag, Action onComplete)
	{
		throw new NotImplementedException();
	}

	public void doMonsterCastAnim(Vector3 from, Vector3 to, BossControl.AttackType attackType, Action onComplete)
	{
		throw new NotImplementedException();
	}

	public void doScoreStarAnim(Vector3 from, Vector3 to, Action onComplete, float delay)
	{
		throw new NotImplementedException();
	}

	public void doPopFlyAnim(Vector3 from, Vector3 to, int popIndex, Action onComplete)
	{
		throw new NotImplementedException();
	}

	public void doCoinFlyAnim(Vector3 from, Vector3 to, Action onComplete)
	{
		throw new NotImplementedException();
	}

	public void doChestCollectAnim(int treasureType)
	{
		throw new NotImplementedException();
	}

	public void commonSpriteFlyAnim(Sprite sprite, Vector3 from, Vector3 to, Action onComplete)
	{
		throw new NotImplementedException();
	}
}
