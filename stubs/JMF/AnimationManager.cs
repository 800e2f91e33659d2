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

/// <summary>The board's effect animations, plain: an effect is an object named after it in its cell for its time; a
/// flight calls back when its time is up.</summary>
public class AnimationManager : MonoBehaviour
{
	const float EffectTime = 0.5f;
	const float FlyTime = 0.4f;

	public void doAnim(animType type, int[] arrayRef)
	{
		doAnim(type, arrayRef[0], arrayRef[1]);
	}

	public void doAnim(animType type, int x, int y)
	{
		effect(type.ToString(), JMFUtils.gm.board[x, y].cell.transform);
	}

	public void doShootAnim(Vector3 from, Vector3 to, int type, bool flag, Action onComplete)
	{
		LeanTween.delayedCall(FlyTime, onComplete);
	}

	public void bossShootAnim(Vector3 from, Vector3 to, int type, bool flag, Action onComplete)
	{
		LeanTween.delayedCall(FlyTime, onComplete);
	}

	public void doMonsterCastAnim(Vector3 from, Vector3 to, BossControl.AttackType attackType, Action onComplete)
	{
		LeanTween.delayedCall(FlyTime, onComplete);
	}

	public void doScoreStarAnim(Vector3 from, Vector3 to, Action onComplete, float delay)
	{
		LeanTween.delayedCall(delay + FlyTime, onComplete);
	}

	public void doPopFlyAnim(Vector3 from, Vector3 to, int popIndex, Action onComplete)
	{
		LeanTween.delayedCall(FlyTime, onComplete);
	}

	public void doCoinFlyAnim(Vector3 from, Vector3 to, Action onComplete)
	{
		LeanTween.delayedCall(FlyTime, onComplete);
	}

	public void doChestCollectAnim(int treasureType)
	{
		effect("CHEST" + treasureType, transform);
	}

	public void commonSpriteFlyAnim(Sprite sprite, Vector3 from, Vector3 to, Action onComplete)
	{
		LeanTween.delayedCall(FlyTime, onComplete);
	}

	static void effect(string name, Transform where)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(where, false);
		Destroy(go, EffectTime);
	}
}
