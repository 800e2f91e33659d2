/*
 * Builds the scrollable map for one area (a "panel"): stacked floor images, with a level building
 * in slots on each floor, all read from an XML resource. init records the panel index, clears the
 * shared level-to-floor table, reads saved scores and loads the XML; parseContent queues every
 * sprite it needs and, once the batch load finishes, creates the floors and levels. While
 * building, it fills Game.Instance.levelStars and MainScript.level_floor_Dic and counts the
 * panel's stars. It then picks the floor to show and calls reload, which sizes and scrolls the
 * content and places the mask over the floors above that floor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Xml;

public class BuildScript : MonoBehaviour
{
    /// <summary>
    /// Layout values for one building type, parsed from six semicolon-separated fields of each
    /// root/bt entry and indexed by a level's type.
    /// </summary>
    public struct BuildingParam
    {
        public float imgPosY;
        public float starPosY;
        public float idPosY;
        //动画参数
        public string animID;
        public float animPosY;
        public float animScale;
    }

    public GameObject floorItem;
    public GameObject levelItem;
    public GameObject ferrisWheelItem;

    private GameObject maskObj;
    private int panelIndex = 1;
    /// <summary>
    /// Maps the 1-based level number within this panel to the saved score for that level; readScore
    /// fills it.
    /// </summary>
    private Dictionary<int, int> scoreDic = new Dictionary<int, int>();
    /// <summary>
    /// Height of one floor in UI units; floor offsets are multiples of it, so zero-based floor 5
    /// starts at 5 * 320 = 1600.
    /// </summary>
    private float floorheight = 320;
    /// <summary>
    /// Horizontal slot spacing; createLevel uses (slot - 2) * 225, so slot 2 is centred, slot 1
    /// sits at -225 and slot 3 at +225.
    /// </summary>
    private float levelwidth = 225;
    /// <summary>
    /// Zero-based index of the last floor created; parseContent resets it to -1 and raises it once
    /// per new floor.
    /// </summary>
    private int floorIndex;
    private int levelIndex;

    /// <summary>
    /// Default folder for this panel's sprites; a non-empty "img" attribute on the XML root
    /// replaces it.
    /// </summary>
    private string imgPath = "map/main/misc/building";
    /// <summary>
    /// 1-based floor within this panel that the view scrolls to and that the mask starts above.
    /// </summary>
    private int playFloorIndex = 1;

    /// <summary>
    /// Number of levels before this panel, from the root "prelevels" attribute; adding it to a
    /// local level number gives the level's global number.
    /// </summary>
    private int levelInitCount;
    /// <summary>
    /// Number of saved scores in all panels up to this one; it stays 0 for panels 21 and above.
    /// </summary>
    private int curPlayedLevel;

    public int PlayFloorIndex
    {
        get { return playFloorIndex; }
    }
    private static Dictionary<string, int> ob;


    /// <summary>
    /// Level objects are named "level" plus levelInitCount + local index, so levelindex here must
    /// be that global number; if no object has the name, nothing happens.
    /// </summary>
    public void setLevelStar(int star, int levelindex)
    {
        GameObject obj = GameObject.Find("level" + levelindex);
        if (obj != null)
        {
            obj.GetComponent<LevelScript>().resetStar(star);
        }
    }
    /// <summary>
    /// Loads game data if scores are still null, then copies this panel's score array into scoreDic
    /// with keys starting at 1; three saved entries give keys 1, 2 and 3, and a missing tag leaves
    /// scoreDic empty.
    /// </summary>
    private void readScore()
    {
        if (Game.Instance.scores == null)
        {
            Game.Instance.loadData();
        }
        scoreDic.Clear();
        string scoreTag = getScoreTag(panelIndex);
        if (Game.Instance.scores.ContainsKey(scoreTag) == true)
        {
            EncryptValue[] tempScoreEvs = Game.Instance.scores[scoreTag];
            for (int i = 1; i <= tempScoreEvs.Length; ++i)
            {
                scoreDic.Add(i, tempScoreEvs[i - 1].value);
            }
        }
    }

    #region **** create building ENTRY ****
    /// <summary>
    /// Returns the zero-based index of the last floor, which is one less than the floor count after
    /// a build.
    /// </summary>
    public int getFloorLen()
    {
        return floorIndex;
    }
    /// <summary>
    /// Only stores the value; nothing moves until reload or setImageAtt(int) uses it.
    /// </summary>
    public void setFloorIndex(int index)
    {
        playFloorIndex = index;
    }

    /// <summary>
    /// Looks up the floor recorded for MainScript.curLevelIndex, falling back to 1, then maps it
    /// into this panel's range of 1 to 50. For panel 1 the range is 1..50: floor 1 stays 1, floor 7
    /// stays 7 and floor 60 becomes 50.
    /// </summary>
    private void setFloorIndex()
    {

        int curLevelIndex = MainScript.curLevelIndex.value;

        if (MainScript.level_floor_Dic.ContainsKey(curLevelIndex))
        {
            playFloorIndex = MainScript.level_floor_Dic[curLevelIndex];
        }
        else
        {
            playFloorIndex = 1;
            Debug.Log("------------------+++---");
            Debug.Log("no floor record of level:" + curLevelIndex);
            Debug.Log("------------------+++---");
        }
        int minFloorIndex = (panelIndex - 1) * 50 + 1;
        int maxFloorIndex = panelIndex * 50;
        if (playFloorIndex <= minFloorIndex)
            playFloorIndex = 1;
        else if (playFloorIndex > maxFloorIndex)
            playFloorIndex = 50;
        else
            playFloorIndex = playFloorIndex - (panelIndex - 1) * 50;
        // The result is also shared with MainScript as the slider position.
        MainScript.buildingSliderIndex = playFloorIndex;
        
    }
    /// <summary>
    /// Inverts setImageAtt, which sets offsetMin.y to -(floor - 3.5) * 320. An offset of -1600
    /// gives 5 + 3.5 = 8.5, which Convert.ToInt32 rounds to the even 8. An offset of 0 gives 3.5,
    /// which rounds to 4.
    /// </summary>
    public int getFloorIndex()
    {
        RectTransform rt = gameObject.GetComponent<RectTransform>();
        float offsetMinY = rt.offsetMin.y;
        return (System.Convert.ToInt32(-offsetMinY / floorheight + 3.5f));
    }
    /// <summary>
    /// Panels 1 to 20 count as special and higher panels do not; the flag is passed with holdTrans
    /// to resetActivity.
    /// </summary>
    public void setSpecialPanel(Transform holdTrans)
    {
        bool IsSpecial = true;
        if (MainScript.panelIndex > 20)
            IsSpecial = false;
        
        MainScript.instance.resetActivity(holdTrans, IsSpecial);

    }

    /// <summary>
    /// The mask step reads maskObj, which parseContent assigns just before it calls this method;
    /// before that, the call throws a NullReferenceException.
    /// </summary>
    public void reload()
    {
        setImageAtt();
        setPanelAtt();
        setPanelMaskAtt();
    }
    private void setPanelMaskAtt()
    {
        // The mask covers every floor above the play floor and is at least one screen tall; with
        // floorIndex 9 and playFloorIndex 3 the height is 6 * 320 = 1920.
        float maskHeight = (floorIndex - playFloorIndex) * floorheight;
        if (maskHeight < Screen.height)
            maskHeight = Screen.height;
        Image image = maskObj.GetComponent<Image>();

        float width = image.rectTransform.sizeDelta.x;
        // Floors sit at zero-based index * 320, so the mask's bottom edge meets the floor just
        // above the play floor.
        image.rectTransform.offsetMin = new Vector2(0, playFloorIndex * floorheight);
        image.rectTransform.offsetMax = new Vector2(0, playFloorIndex * floorheight);
        image.rectTransform.sizeDelta = new Vector2(width, maskHeight);
    }
    /// <summary>
    /// Scrolls to the given floor and keeps the current size; the parameter hides the floorIndex
    /// field.
    /// </summary>
    public void setImageAtt(int floorIndex)
    {
        RectTransform rt = gameObject.GetComponent<RectTransform>();
        float width = rt.sizeDelta.x;
        float height = rt.sizeDelta.y;

        // Keeps the target floor about 3.5 floors above the bottom edge. Floor 10 gives 6.5 and an
        // offset of -2080, and floors 1 to 3 clamp to 0, so nothing scrolls.
        float posY = floorIndex - 3.5f;
        posY = posY > 0 ? posY : 0;
        rt.offsetMin = new Vector2(0, -posY * floorheight);
        rt.offsetMax = new Vector2(0, -posY * floorheight);
        rt.sizeDelta = new Vector2(width, height);
    }
    private void setImageAtt()
    {
        // Reserves room for every floor plus the top background plus half a floor; with floorIndex
        // 9 the height is 10.5 * 320 = 3360. It is never smaller than the screen.
        float height = (floorIndex + hasTopBg + 0.5f) * floorheight;
        if (height < Screen.height)
            height = Screen.height;
        RectTransform rt = gameObject.GetComponent<RectTransform>();
        float width = rt.sizeDelta.x;
        float posY = playFloorIndex - 3.5f;
        posY = posY > 0 ? posY : 0;
        rt.offsetMin = new Vector2(0, -posY * floorheight);
        rt.offsetMax = new Vector2(0, -posY * floorheight);

        rt.sizeDelta = new Vector2(width, height);
    }
    /// <summary>
    /// Applies the same height rule as setImageAtt but changes only the height.
    /// </summary>
    private void setPanelAtt()
    {
        RectTransform rt = this.gameObject.transform.GetComponent<RectTransform>();
        float height = (floorIndex + hasTopBg + 0.5f) * floorheight;
        if (height < Screen.height)
            height = Screen.height;
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
    }
    /// <summary>
    /// Set to 1, it adds one floor of height for the top background and makes the build call TopBg.
    /// </summary>
    private int hasTopBg = 1;
    #endregion
    /// <summary>
    /// level_floor_Dic is cleared before the rebuild because parseContent adds its keys with Add,
    /// which throws on a duplicate key.
    /// </summary>
    public void init(int index)
    {
        panelIndex = index;
        MainScript.level_floor_Dic.Clear();
        readScore();

        ResourcesManager.Instance.LoadTextFromResource("initData/maps", "maps", "building" + panelIndex, (content) =>
        {
            parseContent(content);
        }, ".xml");
    }

    /// <summary>
    /// Pushes the digits from the end, so the first character ends up on top: "213" pops as 2, 1,
    /// 3. Any character that is not a digit makes int.Parse throw.
    /// </summary>
    private Stack<int> getBuildPOSs(string POSs)
    {
        Stack<int> tempStack = new Stack<int>();
        for (int i = POSs.Length - 1; i >= 0; --i)
        {
            tempStack.Push(int.Parse(POSs[i].ToString()));
        }
        return tempStack;
    }


    /// <summary>
    /// Reads comma lists of floor backgrounds (a), building images (b), building parameters (bt)
    /// and slot patterns (c), plus ';'-separated level entries (d), each a comma list whose fields
    /// 1 to 4 are the type and three score thresholds.
    /// </summary>
    private void parseContent(string content)
    {
        XmlDocument xml = new XmlDocument();

        xml.LoadXml(content);
        string[] floorBGs = xml.SelectSingleNode("root/a").InnerText.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        string[] buildingIMGs = xml.SelectSingleNode("root/b").InnerText.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

        //------------------增加对建筑基础参数的配置---Start------------------
        string[] buildingParams = xml.SelectSingleNode("root/bt").InnerText.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        BuildingParam[] bParams = new BuildingParam[buildingParams.Length];
        for (int i = 0; i < buildingParams.Length; ++i)
        {
            // Field order is imgPosY;starPosY;idPosY;animID;animPosY;animScale, and all of them
            // except animID must parse as floats.
            string[] tempArr = buildingParams[i].Split(";".ToCharArray());
            BuildingParam temp = new BuildingParam();
            temp.imgPosY = float.Parse(tempArr[0]);
            temp.starPosY = float.Parse(tempArr[1]);
            temp.idPosY = float.Parse(tempArr[2]);
            temp.animID = tempArr[3];
            temp.animPosY = float.Parse(tempArr[4]);
            temp.animScale = float.Parse(tempArr[5]);
            bParams[i] = temp;
        }
        //---END---------
        string[] buildPOSs = xml.SelectSingleNode("root/c").InnerText.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        string[] levels = xml.SelectSingleNode("root/d").InnerText.Split(";".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        XmlNode root = xml.SelectSingleNode("root");
        // The prelevels attribute is required; if it is absent or not an integer, the parse
        // throws.
        levelInitCount = int.Parse(root.Attributes["prelevels"].Value);

        XmlAttribute imgAtt = root.Attributes["img"];
        if (imgAtt != null && imgAtt.Value != string.Empty)
        {
           imgPath=xml.SelectSingleNode("root").Attributes["img"].Value;
        }



        // The count covers panels 1 through panelIndex and is later used to choose locked floor
        // icons and to unlock a panel's first level.
        curPlayedLevel = 0;
        if (panelIndex < 21)
        {
            for (int i = 1; i <= panelIndex; ++i)
            {
                if (Game.Instance.scores.ContainsKey(getScoreTag(i)))
                {
                    curPlayedLevel += Game.Instance.scores[getScoreTag(i)].Length;
                }
            }
        }

        //************icon**begin*******
        if (panelIndex <= 20)
        {
            // Each sprite is queued only if it is not cached yet; cache keys start with the panel
            // index so panels don't collide.
            if (ResourcesManager.Instance.loadFromCache(panelIndex + "_icon") == null)
            {
                ResourcesManager.Instance.batchLoadAdd(panelIndex + "_icon", ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/Sprite/" + imgPath + "/icon", ".png");
            }
            if (ResourcesManager.Instance.loadFromCache(panelIndex + "_icon_dis") == null)
            {
                ResourcesManager.Instance.batchLoadAdd(panelIndex + "_icon_dis", ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/Sprite/" + imgPath + "/icon_dis", ".png");
            }
        }
        //---------begin  ------
        if (ResourcesManager.Instance.loadFromCache(panelIndex + "_levelicon_lock") == null)
        {
            ResourcesManager.Instance.batchLoadAdd(panelIndex + "_levelicon_lock", ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/Sprite/" + imgPath + "/levelicon_lock", ".png");
        }
        // Queues four star sprites, star0 to star3.
        for (int j = 0; j <= 3; ++j)
        {
            if (ResourcesManager.Instance.loadFromCache(panelIndex + "_levelicon_star" + j) == null)
            {
                ResourcesManager.Instance.batchLoadAdd(panelIndex + "_levelicon_star" + j, ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/Sprite/" + imgPath + "/levelicon_star" + j, ".png");
            }
        }
        //-----------end--------
        for (int i = 0; i < floorBGs.Length; ++i)
        {
            if (ResourcesManager.Instance.loadFromCache(panelIndex + "_" + floorBGs[i]) == null)
            {
                ResourcesManager.Instance.batchLoadAdd(panelIndex + "_" + floorBGs[i], ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/Sprite/" + imgPath + "/" + floorBGs[i], ".jpg");
            }
        }
        for (int i = 0; i < buildingIMGs.Length; ++i)
        {
            if (ResourcesManager.Instance.loadFromCache(panelIndex + "_" + buildingIMGs[i]) == null)
            {
                ResourcesManager.Instance.batchLoadAdd(panelIndex + "_" + buildingIMGs[i], ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/sprite/" + imgPath + "/" + buildingIMGs[i], ".png");
            }
        }

        // Everything below runs after the queued loads complete, because createFloor and
        // createLevel read sprites from the cache only.
        ResourcesManager.Instance.batchLoadStart(() =>
        {
            int totalStar = 0;
            int curFloorIndex = -1;
            Stack<int> curBuildPOS = null;
            //创建楼层底板
            floorIndex = -1;
            levelIndex = 0;
            MainScript.maxLevel = levels.Length;//世界关卡数 = 共有的关卡数
            Transform floorTrans = null;
            for (int i = 0; i < levels.Length; ++i)
            {
                // A new floor starts whenever the current slot stack is empty, so each pattern in
                // c sets how many levels a floor holds, and the patterns repeat in turn. With c =
                // "213,12", levels 1-3 use slots 2, 1, 3 on floor 1, levels 4-5 use slots 1, 2 on
                // floor 2, and level 6 starts "213" again.
                if (curBuildPOS == null || curBuildPOS.Count == 0)//是否与下一层为同一种位置配置
                {
                    ++floorIndex;
                    ++curFloorIndex;
                    if (curFloorIndex >= buildPOSs.Length)
                    {
                        curFloorIndex = 0;
                    }
                    curBuildPOS = getBuildPOSs(buildPOSs[curFloorIndex]);
                    // Backgrounds repeat in turn; with three names, zero-based floor 4 uses
                    // background 1.
                    int bgIndex = floorIndex % floorBGs.Length;

                    // levelIndex is the number of levels already placed, so with prelevels 0 the
                    // first floor is never locked, and a floor that begins after three levels is
                    // locked while fewer than three levels have been played.
                    floorTrans = createFloor(floorIndex, floorBGs[bgIndex],
                        curPlayedLevel < levelInitCount + levelIndex);
                    // When the background sprite is not cached, no floor is created and this level
                    // is not built.
                    if (floorTrans == null)
                        continue;
                }
                int curBuildPos = curBuildPOS.Pop();
                ++levelIndex;
                string[] levelstr = levels[i].Split(",".ToCharArray());
                int type = int.Parse(levelstr[1]);
                string score = levelstr[2] + "," + levelstr[3] + "," + levelstr[4];
                // One entry is appended per level before createLevel, which writes its star value
                // at levelIndex - 1.
                Game.Instance.levelStars.Add(new EncryptValue(0));
                createLevel(floorTrans, levelIndex, type, score, buildingIMGs[type], curBuildPos,bParams[type]);
                int tempStar = Game.Instance.levelStars[levelIndex - 1].value;
                // Locked levels hold -1 and are not added to the total.
                totalStar += tempStar >= 0 ? tempStar : 0;
                // Maps each local level number to its 1-based floor; setFloorIndex reads this
                // table.
                MainScript.level_floor_Dic.Add(levelIndex, floorIndex + 1);
                floorTrans.gameObject.SetActive(false);
            }
            // Floor count for this panel.
            MainScript.maxFloor = floorIndex + 1;
            setFloorIndex();
            // Only panel 1 writes the total to the player's star value and recounts the stats
            // based on it.
            if (panelIndex == 1)
            {
                Game.Instance.pstar.value = totalStar;
                Game.Instance.recountPetAttByStar();
            }
            if (hasTopBg == 1)
                TopBg();
            Debug.Log("floorIndex:" + floorIndex);

            // maskObj must be set here because reload reads it.
            maskObj = transform.Find("PanelMask").gameObject;

            reload();
            MainScript.instance.forceChangeFloorView();
        });

    }

    /// <summary>
    /// Returns null if the background sprite is not cached; otherwise it places the floor with its
    /// bottom-left corner at index * 320.
    /// </summary>
    private Transform createFloor(int index, string bgName, bool locked)
    {
        Sprite bgSprite = ResourcesManager.Instance.loadFromCache(panelIndex + "_" + bgName) as Sprite;
        if (bgSprite == null)
        {
            return null;
        }

        Vector2 pos = new Vector2(0, index * floorheight);

        GameObject floorObj = Object.Instantiate(floorItem) as GameObject;
        // The name comes from the floorIndex field, not the index parameter; the only caller
        // passes floorIndex, so the two match.
        floorObj.name = "floor" + (floorIndex + 1);
        floorObj.transform.SetParent(this.transform, false);

        Image image = floorObj.GetComponent<Image>();
        image.rectTransform.pivot = new Vector2(0, 0);
        image.rectTransform.anchorMin = new Vector2(0, 0);
        image.rectTransform.anchorMax = new Vector2(0, 0);
        image.rectTransform.offsetMin = pos;
        image.rectTransform.offsetMax = pos;
        image.rectTransform.sizeDelta = new Vector2(bgSprite.texture.width, bgSprite.texture.height);

        image.sprite = bgSprite;
        GameObject iconObj = floorObj.transform.FindChild("Icon").gameObject;
        if (panelIndex <= 20)
        {
            string iconSrpName = "icon";
            // Locked floors show the icon_dis sprite.
            if (locked)
                iconSrpName = "icon_dis";
            Sprite iconSprite = ResourcesManager.Instance.loadFromCache(panelIndex + "_" + iconSrpName) as Sprite;
            Image iconImg = iconObj.GetComponent<Image>();
            iconImg.rectTransform.pivot = new Vector2(0.5f, 0.5f);
            iconImg.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            iconImg.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            iconImg.rectTransform.sizeDelta = new Vector2(iconSprite.texture.width, iconSprite.texture.height);
            iconImg.sprite = iconSprite;
            Text text = iconObj.transform.FindChild("Text").GetComponent<Text>();
            text.text = (floorIndex + 1).ToString();
        }
        else
        {
            iconObj.SetActive(false);
        }

        // Only the "f2" background gets the ferris wheel prefab. It becomes the first child so it
        // draws behind the rest of the floor, it is offset by (118, 15), and it keeps the prefab's
        // size.
        switch (bgName)
        {
            case "f2":
                if (ferrisWheelItem != null)
                {
                    GameObject fwPrefab = Object.Instantiate(ferrisWheelItem) as GameObject;
                    RectTransform fwRect = fwPrefab.GetComponent<RectTransform>();
                    Vector2 oldSize = fwRect.sizeDelta;
                    fwRect.SetParent(floorObj.transform, false);
                    fwRect.SetAsFirstSibling();
                    fwRect.offsetMin = fwRect.offsetMax = new Vector2(118, 15);
                    fwRect.sizeDelta = oldSize;
                }
                break;
            default:
                break;
        }

        return floorObj.transform;
    }

    /// <summary>
    /// The array holds three entries, so a floor with more than three children whose names contain
    /// "level" throws an IndexOutOfRangeException.
    /// </summary>
    private GameObject[] getLevelObjs(GameObject floorObj)
    {
        GameObject[] levelObjs = new GameObject[3];
        int index = 0;
        for (int i = 0; i < floorObj.transform.childCount; ++i)
        {
            Transform childTrans = floorObj.transform.GetChild(i);
            if (childTrans.name.Contains("level"))
            {
                levelObjs[index] = childTrans.gameObject;
                ++index;
            }
        }
        return levelObjs;
    }

    private void createLevel(Transform floorTrans, int levelIndex, int type, string score, string buildingIMG, int curBuildPos, BuildingParam buildingParam)
    {
        Sprite buildingSp = ResourcesManager.Instance.loadFromCache(panelIndex + "_" + buildingIMG) as Sprite;
        if (buildingSp == null)
        {
            return;
        }

        // X comes from the slot number and Y from the building type's imgPosY.
        Vector2 pos = new Vector2((curBuildPos - 2) * levelwidth, buildingParam.imgPosY);
        GameObject levelObj = Object.Instantiate(levelItem) as GameObject;
        levelObj.transform.SetParent(floorTrans, false);
        // After SetParent the level is the last child; moving it to childCount - 2 keeps the
        // floor's previous last child drawn in front of it.
        levelObj.transform.SetSiblingIndex(floorTrans.childCount - 2);
        levelObj.name = "level" + (levelInitCount + levelIndex);
        Image image = levelObj.GetComponent<Image>();
        image.rectTransform.pivot = new Vector2(0.5f, 0.0f);
        image.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        image.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        image.rectTransform.offsetMin = pos;
        image.rectTransform.offsetMax = pos;
        image.rectTransform.sizeDelta = new Vector2(buildingSp.texture.width, buildingSp.texture.height);
        image.sprite = buildingSp;

        LevelScript levelScript = levelObj.GetComponent<LevelScript>();
        // Stars start at -1 (locked). A scored level gets its rating. A level right after a scored
        // level gets 0. A panel's first level gets 0 if the previous panel's tag has scores and
        // enough levels have been played, or on panel 1 or panels above 20 when the previous tag
        // has no scores.
        int star = -1;
        if (scoreDic.ContainsKey(levelIndex))
        {
            star = getStar(score, scoreDic[levelIndex]);
        }
        else if (scoreDic.ContainsKey(levelIndex - 1))
        {
            star = 0;
        }
        else if (levelIndex == 1)//上个区域最后一关通关，这次的第一关最低为0星
        {
            if (Game.Instance.scores.ContainsKey(getScoreTag(panelIndex - 1)))
            {
                if (curPlayedLevel >= levelInitCount + levelIndex)
                {
                    star = 0;
                }
            }
            if (panelIndex == 1 || panelIndex > 20)
            {
                if (!Game.Instance.scores.ContainsKey(getScoreTag(panelIndex - 1)))
                    star = 0;
            }
        }
        Game.Instance.levelStars[levelIndex - 1].value = star;
        levelScript.init(panelIndex, levelInitCount + levelIndex, star, score, type, buildingParam);
    }
    /// <summary>
    /// Panel 21 uses "WeekMatch" and every other number uses "area_" plus the number, so panel 0
    /// gives "area_0".
    /// </summary>
    public static string getScoreTag(int panelIndex)
    {
        string tempName = string.Empty;
        if (panelIndex == 21)
        {
            tempName = "WeekMatch";
        }
        else
        {
            tempName = "area_" + panelIndex;
        }
        return tempName;
    }
    /// <summary>
    /// With thresholds "100,200,300", a score of 50 gives 0 stars, 150 gives 1, 250 gives 2 and 300
    /// or more gives 3.
    /// </summary>
    private int getStar(string levelScore, int userScore)
    {
        int tempStar = 0;
        string[] thresholds = levelScore.Split(new char[] { ',' });
        if (thresholds.Length >= 2)
        {
            int star1Score = int.Parse(thresholds[0]);
            int star2Score = int.Parse(thresholds[1]);
            int star3Score = int.Parse(thresholds[2]);
            if (userScore >= star1Score && userScore < star2Score)
            {
                tempStar = 1;
            }
            else if (userScore >= star2Score && userScore < star3Score)
            {
                tempStar = 2;
            }
            else if (userScore >= star3Score)
            {
                tempStar = 3;
            }
        }
        return tempStar;
    }

    /// <summary>
    /// Places the top background right above the highest floor at (floorIndex + 1) * 320 and sizes
    /// it to its sprite's texture.
    /// </summary>
    private void TopBg()
    {
        GameObject topImg = transform.FindChild("TopBg").gameObject;
        Image image = topImg.GetComponent<Image>();
        Vector2 pos = new Vector2(0, (floorIndex + 1) * floorheight);
        image.rectTransform.offsetMin = pos;
        image.rectTransform.offsetMax = pos;
        image.rectTransform.sizeDelta = new Vector2(image.sprite.texture.width, image.sprite.texture.height);
    }
}
