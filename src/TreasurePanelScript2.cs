/*
 * Shows a reward popup with up to three prize panels, Present1 to Present3, filled from an
 * 11-entry count array. The show overloads store the counts and optional flag, then init clears
 * earlier icons, loads icons into spriteList through a cache on Game.Instance, and sorts nonzero
 * counts into coins (index 0), props (1 to 6) and gear (7 to 10). Each group gets icons in its
 * panel, a count label and a position set by how many panels are shown. clickhide closes the popup
 * and, when the flag is set, also tells PopupPanel to hide its current entry.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TreasurePanelScript2 : MonoBehaviour {
	
	public delegate void Call();

	/// <summary>
	/// Set only by the overloads that take a bool; the others leave the earlier value in place.
	/// </summary>
	private bool isSign;
	private int[] gives = new int[11];  // 数量为ItemType.MAX_count = 11

	private Sprite[] spriteList = new Sprite[11];  // 对应需要用到的icon

    public TreasurePanelScript2() {}
	public void clickhide(){
		if(isSign){
			gameObject.SetActive (false);

			GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent();

		}else{
			gameObject.SetActive (false);
		}
	}

	// 清除动态生成Panel和child
	void clear(){
		for (int i = 1; i <= 3; i++) {
			Transform chest = transform.FindChild("Present" + i);

			// Walking children from last to first keeps indices valid while destroying; only icons
			// built by createGood carry "panel" in their names.
			for(int j = chest.childCount - 1; j >= 0; j--){
				Transform childTran = chest.GetChild(j);
				if(childTran.name.Contains("panel")){
					DestroyImmediate(childTran.gameObject);
				}
			}

			chest.gameObject.SetActive(false);
		}
	}

	public void show(){
        gameObject.SetActive (true);
    }

    public void show(int[] gives, bool clickHide){
		isSign = clickHide;
		this.gives = gives;
        show(gives, string.Empty);
    }

	public void show(int[] gives){
		this.gives = gives;
		show(gives, string.Empty);
	}
	
	public void show(int[] gives, string tip){
		this.gives = gives;
		init(tip);
		gameObject.SetActive (true);

	}

    public void show(int[] gives, string tip, bool signed)
    {
        isSign = signed;
        this.gives = gives;
        show(gives, tip);
    }

    /// <summary>
    /// gives must hold at least 11 entries, since every index from 0 to 10 is read below.
    /// </summary>
    public void init(string tip){
		clear();
        initIcon();
        initTip(tip);
		
		Dictionary<int , int> numOfParams = new Dictionary<int, int>();
		
		List<int> coins = new List<int>();

		List<int> goods = new List<int>();
		
		List<int> gears = new List<int>();  // 发给第三个箱子的装备（最多4个装备）
		
		bool goodNumsDiffer = false;   // 道具数量是否不一致
		int goodnum = -1;
		bool gearNumsDiffer = false;		// 装备数量是否不一致
		int gearnum = -1;

		for (int i = 0; i < 11; i++){  // 共11种物品，逐项检查
			if(gives[i] > 0){  // 找到物品数量数组中数量大于0的物品（找到玩家获得的物品）
				if(i == 0){  // 索引为0时，表示金币
					coins.Add(i);
				}else if(i > 0 && i < 7){  // 索引1-6 道具
					// goodnum keeps the first prop count seen; any later different count sets
					// goodNumsDiffer.
					if(goodnum == -1){
						goodnum = gives[i];
					}else if(goodnum != gives[i]){
						goodNumsDiffer = true;
					}
					
					goods.Add(i);
				}else if(i >= 7 && i < 11){  // 索引7-10 装备
					if(gearnum == -1){
						gearnum = gives[i];
					}else if(gearnum != gives[i]){
						gearNumsDiffer = true;
					}
					
					gears.Add(i);
				}
			}
		}
		
		// 添加物品到奖品栏
		if(coins.Count > 0){ // 金币处理
			createGood(1, 0, 80.0f, new Vector2(0.0f, 25.0f));
		
			numOfParams.Add(1, gives[0]);
		}
		
		if(goods.Count > 0){  // 道具处理
			// When counts differ or there is a single prop, only the first prop's icon is shown at
			// size 80, and the label shows only that prop's count.
			if(goodNumsDiffer || goods.Count == 1){
				createGood(2, goods[0], 80.0f, new Vector2(0.0f, 25.0f));
			}else{
				
				// 按偏移位置，两排
				for(int i = 0;i < goods.Count; i++){
					
					Vector2 offset = new Vector2(-50.0f, 55.0f);
					
					// Three per row, 50 apart: four props give offsets (-50,55), (0,55), (50,55)
					// and (-50,0).
					Vector2 iconOffset = offset + new Vector2(50.0f * (i % 3), -1.0f * 55.0f * (i / 3));
					
					
					createGood(2, goods[i], 50.0f, iconOffset);
				}
				
				
			}
			
			numOfParams.Add(2, gives[goods[0]]);  // 设置奖品栏下方的数量文本
		}
		
		if(gears.Count > 0){ // 装备处理
			
			if(gearNumsDiffer || gears.Count == 1){
				createGood(3, gears[0], 80.0f, new Vector2(0.0f, 25.0f));
			}else{
				
				// 按偏移位置，两排
				for(int i = 0;i < gears.Count; i++){
					
					Vector2 offset = new Vector2(-30.0f, 60.0f);
					
					// Two per row, 60 apart: four gears give offsets (-30,60), (30,60), (-30,0)
					// and (30,0).
					Vector2 iconOffset = offset + new Vector2(60.0f * (i % 2), -1.0f * 60.0f * (i / 2));
					
					
					createGood(3, gears[i], 60.0f, iconOffset);
				}
				
				
			}


			numOfParams.Add(3, gives[gears[0]]);
		}

		// 调整panel位置和数量文本
		int index = 0;

		foreach(KeyValuePair<int, int> kvp in numOfParams){
            Transform chestTran = transform.FindChild("Present" + kvp.Key);
			
			Text numText = chestTran.FindChild("Num").GetComponent<Text>();
			numText.text = "x" + kvp.Value;

            Vector2 panelOffset = new Vector2(0, -28);

			// One panel sits at (0,-28); two go to (-90,-28) and (90,-28); three go to (-185,-28),
			// (0,-28) and (185,-28), by the order index counts them.
			if(numOfParams.Count == 2){
                Vector2 addOffset = new Vector2(-90.0f, 0.0f);

                panelOffset = addOffset + new Vector2(180 * index, -28);
			}else if(numOfParams.Count == 3){
                Vector2 addOffset = new Vector2(-185, 0.0f);

                panelOffset = addOffset + new Vector2(185 * index, -28);
            }

            changePanelPos(kvp.Key, panelOffset);

			chestTran.gameObject.SetActive(true);

            index++;
		}

	}

    // 设置底部Tip文本内容
    void initTip(string tip)
    {
        Transform tipTran = transform.FindChild("Tip");
        Text tipText = tipTran.GetComponent<Text>();

        tipText.text = tip;

    }

    // 动态改变panel大小
    void changePanelBg(int len){
		RectTransform rect = GetComponent<RectTransform>();
		// Height is 70 per entry plus 70, so len 2 gives 300 by 210.
		rect.sizeDelta = new Vector2(300, (len + 1) * 70);
	}

	// 创建奖品图标
	void createGood(int panelIndex, int index, float size, Vector2 offSet){
		Transform chest = transform.FindChild("Present" + panelIndex);
		GameObject chestObj = new GameObject("panel" + panelIndex + "_icon" + index);
		
		Image image = chestObj.AddComponent<Image>();  // 创建Image组件
				
		image.sprite = spriteList[index];  // 设置Image图片
		
        // 设置RectTransform属性
		RectTransform rect = image.GetComponent<RectTransform>();
		rect.anchorMin = new Vector2(0.5f, 0.5f);
		rect.anchorMax = new Vector2(0.5f, 0.5f);
		rect.pivot = new Vector2(0.5f, 0.5f);
		// Equal offsetMin and offsetMax with centered anchors put the icon at offSet from the
		// chest center; sizeDelta then gives it its size.
		rect.offsetMin = offSet;
		
		rect.offsetMax = offSet;
		
		rect.sizeDelta = new Vector2(size, size);
		
		rect.localScale = Vector3.one;
		
		// false keeps the local offsets relative to the chest instead of the world position.
		chestObj.transform.SetParent(chest, false);
	}

    // 改变panel位置
    void changePanelPos(int index, Vector2 offset)
    {
        Transform chest = transform.FindChild("Present" + index);

        // The chest must carry an Image with a sprite, since that texture's size becomes the panel
        // size.
        Image image = chest.GetComponent<Image>();

        RectTransform rect = chest.GetComponent<RectTransform>();

        rect.offsetMin = offset;

        rect.offsetMax = offset;
        // 取sprite的宽高作为奖品panel的长宽
        rect.sizeDelta = new Vector2(image.sprite.texture.width, image.sprite.texture.height);

        rect.localScale = Vector3.one;
    }

	// 初始化图标
    void initIcon()
    {
        // Slots match the gives array: 0 coin, 1 to 6 props, 7 to 10 gear.
        spriteList[0] = getIconSprite("coin", "i18n/zh/sprite/map/main/misc/power/coin");
        spriteList[1] = getIconSprite("addBtn1", "i18n/zh/sprite/InGame/bottom/pop0");
        spriteList[2] = getIconSprite("addBtn2", "i18n/zh/sprite/InGame/bottom/pop1");
        spriteList[3] = getIconSprite("addBtn3", "i18n/zh/sprite/InGame/bottom/pop2");
        spriteList[4] = getIconSprite("addBtn4", "i18n/zh/sprite/InGame/bottom/pop3");
        spriteList[5] = getIconSprite("addBtn5", "i18n/zh/sprite/InGame/bottom/pop4");
        spriteList[6] = getIconSprite("addBtn6", "i18n/zh/sprite/InGame/bottom/pop5");

        spriteList[7] = getIconSprite("tool01", "i18n/zh/sprite/InGame/bottom/tool01");
        spriteList[8] = getIconSprite("tool02", "i18n/zh/sprite/InGame/bottom/tool02");
        spriteList[9] = getIconSprite("tool03", "i18n/zh/sprite/InGame/bottom/tool03");
        spriteList[10] = getIconSprite("tool04", "i18n/zh/sprite/InGame/bottom/tool04");
    }


    // 得到图标，优先使用缓存
    Sprite getIconSprite(string icon, string path)
    {
        Sprite sprite;
        // Sprites are cached on Game.Instance by icon key, so each key is loaded once and shared
        // with other users of levelTypeIcon.
        if (!Game.Instance.levelTypeIcon.ContainsKey(icon))
        {
            sprite = Resources.Load<Sprite>(path);
            Game.Instance.levelTypeIcon.Add(icon, sprite);
        }
        else
        {
            sprite = Game.Instance.levelTypeIcon[icon];
        }

        return sprite;
    }
	
}
