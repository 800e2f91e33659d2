// Stand-in for the Unity engine (not Unity itself): UnityEvent, the pointer events and the UI components
// (Text, Image, Button, Toggle, Slider, InputField, ScrollRect, Canvas) as the scripts use them.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight,
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
		public float referencePixelsPerUnit = 100f;
	}

	public static class Pointer
	{
		/// <summary>A tap on the object: pointer down, up and click go to the first handler from the object upwards,
		/// as the event system does. False when the object is inactive or nothing handles the click.</summary>
		public static bool Click(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return false;
			PointerEventData data = new PointerEventData();
			Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
			Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
			return Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
		}

		static bool Send<T>(GameObject go, Action<T> call) where T : IEventSystemHandler
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				List<T> handlers = new List<T>();
				foreach (Component c in t.gameObject.components.ToArray())
				{
					if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
				}
				if (handlers.Count == 0) continue;
				foreach (T h in handlers)
				{
					try
					{
						call(h);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
				return true;
			}
			return false;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>A listener set in a view (the inspector's persistent call): a method of a component, with at most one
	/// fixed argument.</summary>
	public sealed class PersistentCall
	{
		public Object target;
		public Type targetType;
		public Transform origin;
		public string method;
		public object argument;
		public bool hasArgument;
	}

	public abstract class UnityEventBase
	{
		internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

		public void AddPersistentListener(PersistentCall call) { persistentCalls.Add(call); }

		public int GetPersistentEventCount() { return persistentCalls.Count; }

		internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
		{
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
			foreach (PersistentCall p in persistentCalls)
			{
				copy.persistentCalls.Add(new PersistentCall
				{
					target = Map(p.target, map),
					targetType = p.targetType,
					origin = (Transform)Map(p.origin, map),
					method = p.method,
					argument = p.argument is Object o ? Map(o, map) : p.argument,
					hasArgument = p.hasArgument,
				});
			}
			return copy;
		}

		static Object Map(Object o, Dictionary<Object, Object> map)
		{
			return o != null && map.TryGetValue(o, out Object m) ? m : o;
		}

		protected void InvokePersistent(object dynamicArgument, bool hasDynamic)
		{
			if (ViewLoader.loading > 0) return;
			foreach (PersistentCall p in persistentCalls.ToArray())
			{
				Object target = p.target;
				// A call with no stored target is looked up each time the event fires: the first
				// component of targetType on the origin or its parents, else any in the scene;
				// Unity's persistent calls use only their serialized target object.
				if (target == null && p.origin != null) target = p.origin.GetComponentInParent(p.targetType) ?? Object.FindObjectOfType(p.targetType);
				if (target == null) continue;
				MethodInfo m = null;
				foreach (MethodInfo candidate in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
				{
					if (candidate.Name == p.method && candidate.GetParameters().Length <= 1 && (m == null || candidate.GetParameters().Length == (p.hasArgument || hasDynamic ? 1 : 0))) m = candidate;
				}
				if (m == null) throw new MissingMethodException(p.targetType.Name, p.method);
				object[] args = null;
				if (m.GetParameters().Length == 1)
				{
					object value = p.hasArgument ? p.argument : dynamicArgument;
					Type pt = m.GetParameters()[0].ParameterType;
					if (value is GameObject g && pt != typeof(GameObject)) value = typeof(Transform).IsAssignableFrom(pt) ? g.transform : (object)g.GetComponent(pt);
					else if (value != null && !pt.IsInstanceOfType(value)) value = Convert.ChangeType(value, pt, System.Globalization.CultureInfo.InvariantCulture);
					args = new[] { value };
				}
				try
				{
					m.Invoke(target, args);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
	}

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { calls.Add(call); }

		public void RemoveListener(UnityAction call) { calls.Remove(call); }

		public void RemoveAllListeners() { calls.Clear(); }

		public void Invoke()
		{
			// While a view is loading (ViewLoader.loading above zero), Invoke does nothing,
			// reaching neither persistent nor added listeners, unlike Unity, whose events fire
			// whenever invoked.
			if (ViewLoader.loading > 0) return;
			InvokePersistent(null, false);
			foreach (UnityAction call in calls.ToArray()) call();
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { calls.Add(call); }

		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }

		public void RemoveAllListeners() { calls.Clear(); }

		public void Invoke(T0 arg0)
		{
			if (ViewLoader.loading > 0) return;
			InvokePersistent(arg0, true);
			foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
	}

	public class UIBehaviour : MonoBehaviour
	{
		public bool IsActive() { return isActiveAndEnabled; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		[SerializeField] Color colorField = Color.white;
		float fadeFrom = 1f;
		float fadeTo = 1f;
		float fadeStart;
		float fadeDuration;
		bool fadeRealTime;

		public virtual Color color { get { return colorField; } set { colorField = value; } }

		public Material material;

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		/// <summary>The alpha that CrossFadeAlpha sets on the graphic's canvas renderer, at this moment of the fade.</summary>
		public float canvasAlpha
		{
			get
			{
				float now = fadeRealTime ? Time.realtimeSinceStartup : Time.time;
				float t = fadeDuration <= 0f ? 1f : (now - fadeStart) / fadeDuration;
				return Mathf.Lerp(fadeFrom, fadeTo, t);
			}
		}

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			fadeFrom = canvasAlpha;
			fadeTo = alpha;
			fadeRealTime = ignoreTimeScale;
			fadeStart = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
			fadeDuration = duration;
		}
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class Text : MaskableGraphic
	{
		public string text = string.Empty;
		public int fontSize = 14;
		public TextAnchor alignment = TextAnchor.UpperLeft;
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] bool interactableField = true;

		public bool interactable { get { return interactableField; } set { interactableField = value; } }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent onClickField = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return onClickField; } set { onClickField = value; } }

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !interactable) return;
			onClickField.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool isOnField;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return isOnField; }
			set
			{
				if (isOnField == value) return;
				isOnField = value;
				onValueChanged.Invoke(value);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !interactable) return;
			isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float valueField;

		/// <summary>
		/// minValue and maxValue are plain fields here, so changing them leaves the current value
		/// unclamped until value is set again, unlike Unity, whose setters re-clamp it.
		/// </summary>
		public float minValue;
		public float maxValue = 1f;
		public bool wholeNumbers;
		public SliderEvent onValueChanged = new SliderEvent();

		public float value
		{
			get { return valueField; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers) v = Mathf.RoundToInt(v);
				if (v == valueField) return;
				valueField = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }

		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string textField = string.Empty;

		public Text textComponent;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public string text
		{
			get { return textField; }
			set
			{
				string v = value ?? string.Empty;
				if (v == textField) return;
				textField = v;
				Text shown = textComponent;
				// When textComponent is unset, the text is copied to a Text on a child named Text,
				// a fallback Unity's InputField does not have.
				if (shown == null)
				{
					Transform child = transform == null ? null : transform.Find("Text");
					if (child != null) shown = child.GetComponent<Text>();
				}
				if (shown != null) shown.text = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
	}
}
