/*
 * Drives one level-select button. init stores the level's data and raises its number label, and
 * resetStar shows either a lock, which disables the button, or a star sprite plus an optional
 * Spine animation. Update replays that animation's "m1" clip at random 3–8 second intervals. A
 * click stores the level's settings in MainScript's static fields and builds a LevelWinCondition.
 * Its callback parses the scores and opens the "PlayPanel" popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LevelScript : MonoBehaviour
{
	private int panelIndex = 1;
	private int levelIndex = -1;
	private string score;
	private int type = -1;

	private BuildScript.BuildingParam buildingParam;

	
	private float animTime = 5;
	private SkeletonAnimation anim;
	
	/// <summary>
	/// Nothing runs until resetStar has created anim. The first replay comes once animTime, which
	/// resetStar sets to a random 3–8 seconds, runs out.
	/// </summary>
	void Update () {
		if (anim != null) {
			animTime -= Time.deltaTime;
			if (animTime < 0) {
				anim.state.ClearTracks();
				anim.state.SetAnimation(0, "m1", false);
				animTime = UnityEngine.Random.Range(3f, 8f);
			}
		}
	}

	public void init (int panelIndex, int levelIndex, int star, string score, int type, BuildScript.BuildingParam buildingParam) {
		this.panelIndex = panelIndex;
		this.levelIndex = levelIndex;
		this.score = score;
		this.type = type;
		this.buildingParam = buildingParam;
		
		
		Text textObj = this.transform.Find ("Text").GetComponent<Text>();
		textObj.text = (levelIndex).ToString();
		
		RectTransform rtt = this.transform.Find ("Text").transform as RectTransform;
		// Equal offsetMin and offsetMax shift the label vertically by idPosY without stretching
		// it, and the size is then fixed at 100x50.
		Vector2 offsetVector = new Vector2(0, buildingParam.idPosY);
		rtt.offsetMin = offsetVector;
		rtt.offsetMax = offsetVector;
		rtt.sizeDelta = new Vector2(100, 50);
		
		resetStar (star);
	}

	/// <summary>
	/// Resets the star.
	/// </summary>
	/// <param name="star">Star.</param>
	public void resetStar (int star) {
		Transform lockObj = this.transform.Find ("Lock");
		Transform starObj = this.transform.Find ("Star");
		Image iconImg = base.GetComponent<Image> ();
		// Star -1 marks a locked level. Sprite names combine the panel and star count, so panel 2
		// with 3 stars loads "2_levelicon_star3", and a locked level loads "2_levelicon_lock".
		if (star == -1) {
			string lockName = panelIndex + "_levelicon_lock";
			Sprite tempSprite0 = ResourcesManager.Instance.loadFromCache (lockName) as Sprite;
			if (tempSprite0) {
				lockObj.GetComponent<Image>().sprite = tempSprite0;
			}
			starObj.gameObject.SetActive (false);

			RectTransform rtt = lockObj.transform as RectTransform;
			Vector2 offsetVector = new Vector2(0, buildingParam.starPosY);
			rtt.offsetMax = offsetVector;
			rtt.offsetMin = offsetVector;
			// The icon is sized to its texture's pixel dimensions only when the sprite was found
			// in the cache.
			if (tempSprite0) {
				rtt.sizeDelta = new Vector2 (tempSprite0.texture.width, tempSprite0.texture.height);
			}
			
			lockObj.gameObject.SetActive (true);
			base.GetComponent<Button>().interactable = false;
		} else {
			iconImg.material = null;

			string starName = panelIndex + "_levelicon_star" + star;
			Sprite tempSprite = ResourcesManager.Instance.loadFromCache (starName) as Sprite;
			if (tempSprite) {
				starObj.GetComponent<Image>().sprite = tempSprite;
			}
			lockObj.gameObject.SetActive (false);
			RectTransform rtt = starObj.transform as RectTransform;
			Vector2 offsetVector = new Vector2(0, buildingParam.starPosY);
			rtt.offsetMax = offsetVector;
			rtt.offsetMin = offsetVector;
			if (tempSprite) {
				rtt.sizeDelta = new Vector2 (tempSprite.texture.width, tempSprite.texture.height);
			}
			starObj.gameObject.SetActive (true);
			animTime = UnityEngine.Random.Range(3f, 8f);
			if (buildingParam.animID != String.Empty) {
				anim = SpineUtil.CreateMonster(buildingParam.animID, transform, buildingParam.animScale, "Default", 3);
				RectTransform rtt2 = anim.transform as RectTransform;
				Vector2 offsetVector2 = new Vector2(0, buildingParam.animPosY);
				rtt2.offsetMax = offsetVector2;
				rtt2.offsetMin = offsetVector2;
			}
		}
	}

	/// <summary>
	/// 点击当前关卡按钮，按照关卡相应设置重置游戏
	/// </summary>
	public void loadLevel () {
		if (HnAudioPlayer.instance != null) {
			HnAudioPlayer.instance.playSoundBtnClick ();
		}
		// Levels above MainScript.maxLevel are ignored, though the click sound has already played.
		if (MainScript.maxLevel < levelIndex) {
			return;
		}
		setLevelAtt ();
	}

	/// <summary>
	/// 设置关卡数据
	/// </summary>
	void setLevelAtt () {
		Debug.Log ("levelName:" + levelIndex);
		string levelName = levelIndex.ToString ();
		// Pads to five digits, so level 42 becomes "00042"; longer numbers stay as they are.
		for (int i = levelName.Length; i <5; i++) {
			levelName = levelName.Insert(0, "0");
		}
		
		Debug.Log ("load level:" + levelName + "~~~levelscore:" + score);
		
		MainScript.curLevelIndex.value = levelIndex;
		
		MainScript.levelName = levelName;
		
		MainScript.levelScore = score;
		
		MainScript.levelType = type;
		
		if (MainScript.lwc != null) {
			MainScript.lwc.clear ();
		}
		
		MainScript.lwc = new LevelWinCondition(levelName, delegate {
			// The score string must hold three comma-separated integers, so "1000,2000,3000" sets
			// the target to 1000 and the milestones to 2000 and 3000. Fewer parts or non-numeric
			// text throws.
			string[] scoreArr = MainScript.levelScore.Split (',');
			MainScript.lwc.scoreToReach = int.Parse (scoreArr[0]);
			MainScript.lwc.scoreMilestone2 = int.Parse (scoreArr[1]);
			MainScript.lwc.scoreMilestone3 = int.Parse (scoreArr[2]);
			
			// The play panel opens 0.2 seconds after the condition finishes loading.
			LeanTween.delayedCall (0.2f, delegate() {
				GameObject popupPanel = GameObject.Find ("PopupPanel");
				popupPanel.GetComponent<PopUpPanelScript>().show ("PlayPanel");
			});
		});
		// Loading starts only after the new instance is stored, so the callback's MainScript.lwc
		// refers to this condition.
		MainScript.lwc.load();
	}
}
