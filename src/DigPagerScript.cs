using UnityEngine;
using UnityEngine.UI;

/*
 * 블럭삭제 게임 페이지 매김.
 */

public class DigPagerScript: MonoBehaviour
{
	public Sprite dot_mark;
	public Sprite dot_cur;
	GameObject[] dots; // 점.

	int curIndex = -1;
	
	void Awake(){
		if (MainScript.lwc.isDigGame){
			// The handler removes itself in init, so the dots are built once.
			JMFRelay.dlgOnGameStart += init;
		} else {
			// 필요없다고 한다면, 사라짐.
			Destroy(gameObject);
		}
	}

	void init() {
		JMFRelay.dlgOnGameStart -= init;

		// 폭판을 순회할 수 있게 한, 점(페이지)를 만든다.

		GamePanelScript gamepanel = FindObjectOfType<GamePanelScript> ();
		int roll_filled = gamepanel.roll_defaultPanelArray.Length;
		// Integer division floors, so there is always at least one page; e.g. 100 filled rows with
		// boardWidth 8 give 1 + 100/48 = 3 dots.
		int numDot = 1 + roll_filled / (JMFUtils.gm.boardWidth * 6); // 최대한 페이지로 나눔.
		dots = new GameObject[numDot];

		RectTransform rt = transform as RectTransform;
		// Splitting the width into numDot + 1 gaps leaves equal margins at both ends, with dots
		// placed on the inner gap boundaries.
		float width = rt.sizeDelta.x / (numDot + 1);

		for (int i = 0; i < numDot; i++) {
			GameObject go = new GameObject ();
			Image img = go.AddComponent<Image> ();
			img.sprite = dot_mark;
			dots [i] = go;
			go.transform.SetParent (transform, false);

			RectTransform img_rt = go.GetComponent<RectTransform> ();

			img_rt.offsetMax = img_rt.offsetMin = new Vector2 (width * (i + 1) - rt.sizeDelta.x / 2, 0); // 가운데를 기준으로 좌우로 위치를 정함.

			img_rt.sizeDelta = new Vector2 (
				dot_mark.texture.width, 
				dot_mark.texture.height); // 그리고 크기들은 균일하게.
		}

		nextPage ();
		JMFRelay.dlgOnDigRoll += nextPage;
	}

	void OnDestroy() {
		JMFRelay.dlgOnGameStart -= init;
		JMFRelay.dlgOnDigRoll -= nextPage;
	}

	/**
	 * 페이지. 
	 */
	void nextPage() {
		
		// curIndex starts at -1, so the first call only lights dot 0; past the last dot there is
		// none to clear.
		if (curIndex >= 0 && curIndex < dots.Length) {
			dots [curIndex].GetComponent<Image> ().sprite = dot_mark;
		}

		curIndex++;

		// Rolls beyond the last page push curIndex past the array; after that, every dot stays
		// unmarked.
		if (curIndex < dots.Length) {
			dots [curIndex].GetComponent<Image> ().sprite = dot_cur;
		}
	}
}
