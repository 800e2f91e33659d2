// Replacement of the LeanTween package (not the original): the tweens that the game's scripts call. Each tween really
// changes its value over its time on the frame loop, then calls back.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	linear,
	easeInQuart,
	easeInQuint,
	easeOutBack,
	easeOutElastic,
}

public class LTDescr
{
	internal GameObject target;
	internal float time;
	internal float delay;
	internal float elapsed;
	internal bool started;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action onStart;
	internal Action<float> onUpdate;
	internal Action onComplete;

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setEase(LeanTweenType ease)
	{
		this.ease = ease;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		this.delay = delay;
		return this;
	}

	internal static float Ease(LeanTweenType type, float t)
	{
		switch (type)
		{
		case LeanTweenType.easeInQuart:
			return t * t * t * t;
		case LeanTweenType.easeInQuint:
			return t * t * t * t * t;
		case LeanTweenType.easeOutBack:
			const float s = 1.70158f;
			t -= 1f;
			return t * t * ((s + 1f) * t + s) + 1f;
		case LeanTweenType.easeOutElastic:
			if (t <= 0f || t >= 1f) return t;
			return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
		default:
			return t;
		}
	}
}

public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTween runner;

	public static void init(int maxSimultaneousTweens)
	{
		// The count is ignored: tweens sit in a list that grows as needed, unlike LeanTween, whose
		// init sizes its fixed tween pool to that count.
		Runner();
	}

	static void Runner()
	{
		if (runner != null) return;
		GameObject go = new GameObject("~LeanTween");
		DontDestroyOnLoad(go);
		runner = go.AddComponent<LeanTween>();
		tweens.Clear();
	}

	void Update()
	{
		foreach (LTDescr d in tweens.ToArray())
		{
			if (!tweens.Contains(d)) continue;
			if (!ReferenceEquals(d.target, null) && d.target == null)
			{
				tweens.Remove(d);
				continue;
			}
			d.elapsed += Time.deltaTime;
			if (d.elapsed < d.delay) continue;
			if (!d.started)
			{
				d.started = true;
				d.onStart?.Invoke();
			}
			float t = d.time <= 0f ? 1f : Mathf.Clamp01((d.elapsed - d.delay) / d.time);
			d.onUpdate?.Invoke(LTDescr.Ease(d.ease, t));
			if (t >= 1f)
			{
				tweens.Remove(d);
				d.onComplete?.Invoke();
			}
		}
	}

	static LTDescr Add(GameObject target, float time, Action<LTDescr> setup)
	{
		Runner();
		LTDescr d = new LTDescr { target = target, time = time };
		setup(d);
		tweens.Add(d);
		return d;
	}

	static LTDescr Vector(GameObject target, float time, Func<Vector3> from, Vector3 to, Action<Vector3> apply)
	{
		return Add(target, time, d =>
		{
			Vector3 start = Vector3.zero;
			d.onStart = () => start = from();
			d.onUpdate = t => apply(Vector3.LerpUnclamped(start, to, t));
		});
	}

	static LTDescr Alpha(Graphic g, GameObject target, float to, float time)
	{
		return Add(target, time, d =>
		{
			float start = 0f;
			d.onStart = () => start = g == null ? 0f : g.color.a;
			d.onUpdate = t =>
			{
				if (g == null) return;
				Color c = g.color;
				c.a = Mathf.LerpUnclamped(start, to, t);
				g.color = c;
			};
		});
	}

	public static LTDescr alpha(RectTransform rectTrans, float to, float time)
	{
		return Alpha(rectTrans.GetComponent<Image>(), rectTrans.gameObject, to, time);
	}

	public static LTDescr textAlpha(RectTransform rectTransform, float to, float time)
	{
		return Alpha(rectTransform.GetComponent<Text>(), rectTransform.gameObject, to, time);
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Vector(gameObject, time, () => t.localScale, to, v => t.localScale = v);
	}

	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
	{
		return scale(rectTrans.gameObject, to, time);
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Vector(gameObject, time, () => t.position, to, v => t.position = v);
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Vector(gameObject, time, () => t.localPosition, to, v => t.localPosition = v);
	}

	static LTDescr MoveLocalAxis(GameObject gameObject, bool x, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, d =>
		{
			float start = 0f;
			d.onStart = () => start = x ? t.localPosition.x : t.localPosition.y;
			d.onUpdate = k =>
			{
				Vector3 p = t.localPosition;
				if (x) p.x = Mathf.LerpUnclamped(start, to, k);
				else p.y = Mathf.LerpUnclamped(start, to, k);
				t.localPosition = p;
			};
		});
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		return MoveLocalAxis(gameObject, true, to, time);
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		return MoveLocalAxis(gameObject, false, to, time);
	}

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return Add(null, 0f, d =>
		{
			d.delay = delayTime;
			d.onComplete = callback;
		});
	}

	public static void cancel(GameObject gameObject)
	{
		tweens.RemoveAll(d => d.target == gameObject && d.target != null);
	}
}
