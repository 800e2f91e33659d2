/*
 * Gives a Button an idle wobble, a press squash and a delayed click. While bouncing, Update drives
 * the scale from counter. Pointer down stops bouncing and tweens the scale to 0.7; pointer up or
 * exit tweens it back, and on completion bouncing follows idleShake and counter resets.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class JellyButton : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	/// <summary>
	/// Unity的Button有的所有事件（Click,press,down等）
	/// </summary>
	public Button.ButtonClickedEvent onClick;
	/// <summary>
	/// Unity的Button组件
	/// </summary>
	private Button btn;
	private float counter;
	private bool _pressed;
	// 闲置状态下按钮是否会抖动(默认初值)
	public bool idleShake = true;
	// 逻辑层面上的抖动开关,结合idleShake赋予不同的初值
	private bool bouncing = true;
	
	void Start () {
		bouncing = idleShake;
		btn = GetComponent<Button> ();
	}
	
	void Update () {
		if (bouncing && btn.enabled && btn.interactable) {
			// counter值是每帧逐渐增大,确保了是一个平滑的中间帧
			counter += Time.deltaTime;
			// Each axis stays between 1 and 1.1; at counter 0 the scale is (1.05, 1.1, 1). The
			// period is π, so resetting at 10π keeps the motion continuous.
			Vector3 v = new Vector3 ((Mathf.Sin (counter * 2) + 1) / 2 * 0.1f + 1f, (Mathf.Cos (counter * 2) + 1) / 2 * 0.1f + 1f, 1);
			transform.localScale = v;
			// Mathf.PI=3.14
			if (counter > Mathf.PI * 10f) {
				// 越界则重新循环
				counter = 0;
			}
		}
	}
	
	public void OnPointerDown (PointerEventData eventData)
	{
		if (!btn.enabled || !btn.interactable) {
			// 阻止小朋友们触碰
			return;
		}
		
		_pressed = true;
		bouncing = false;
		LeanTween.cancel (btn.gameObject);
		LeanTween.scale (btn.gameObject, new Vector3 (0.7f, 0.7f, 1), 1)
				.setEase (LeanTweenType.easeOutElastic);
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		// 对于可用btn
		if (!btn.enabled || !btn.interactable) {
			return;
		}

		if (_pressed) {
			_pressed = false;
			LeanTween.cancel (btn.gameObject);
			// This target equals the idle scale at counter 0, so bouncing resumes without a jump.
			LeanTween.scale (btn.gameObject, idleShake ? new Vector3 ((Mathf.Sin (0) + 1) / 2 * 0.1f + 1f, (Mathf.Cos (0) + 1) / 2 * 0.1f + 1f, 1) : new Vector3 (1, 1, 1), 1)
					.setEase (LeanTweenType.easeOutElastic)
					.setOnComplete (() => {
				bouncing = idleShake;
				counter = 0f;
			});
		}
	}

	public void OnPointerExit (PointerEventData eventData)
	{
		// 脱离指针范围,默认按键抬起动效
		OnPointerUp (eventData);
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		if (!btn.enabled || !btn.interactable) {
			return;
		}

		// 避免已经没有delegate
		if (onClick != null) {
			// 延时调用监听delegate
			LeanTween.delayedCall (1, () => {
				onClick.Invoke ();
			});  
		}
	}
}
