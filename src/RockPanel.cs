/*
 * Defines an immovable rock panel that blocks gravity, matching, swapping, filling and stealing,
 * and loses one durability on each splash hit. When a panel carries a treasure type, onPanelCreate
 * adds a chest sprite as its first child, and that sprite becomes more opaque as durability falls.
 * onPanelDestroy removes the sprite if durability is still zero or above. In a dig game with
 * durability below zero, it instead detaches the chest and flies it to the screen centre. It then
 * rolls tiered rewards, applies them to Game.Instance at once and staggers their fly animations.
 * It sets JMFRelay.chestCollecting for the whole sequence and clears it only after the last
 * animation has started.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ROCK, 不可移动，固态，全属性免疫，不可交换，无法匹配，有质量，每次受击耐久度-1，耐久度为0时崩溃，触发各种事件。
/// </summary>
[AddComponentMenu("JMF/Panels/RockPanel")]
public class RockPanel : PanelDefinition
{
    /// <summary>
    /// Chest sprite prefabs. When this is null, treasure panels show no chest and the collection
    /// path in onPanelDestroy is skipped.
    /// </summary>
    public GameObject[] treasureObj;

    public override void onPanelCreate(BoardPanel bp)
    {
        base.onPanelCreate(bp);
        // A treasureType of -1 or lower means the panel holds no chest.
        if(treasureObj != null && bp.treasureType > -1)
        {
            // Treasure sprites are picked by the position of treasureType among the
            // digTreasureDefines keys, the order in which treasureObj was filled; treasureType must
            // be one of those keys.
            var idx = new List<int>(JMFUtils.wc.lwc.digTreasureDefines.Keys).IndexOf(bp.treasureType);
            GameObject obj = Instantiate(treasureObj[idx]) as GameObject;
            Color c = (obj.renderer as SpriteRenderer).color;
            obj.renderer.sortingLayerName = "Default";
            obj.renderer.sortingOrder = 3;
            // Alpha is (3 - durability) * 0.25, clamped to 0..1. Durability 3 gives 0, 2 gives
            // 0.25, 1 gives 0.5 and 0 gives 0.75, so the chest shows more as the rock is worn
            // down. Values above 3 stay invisible.
            c.a = Mathf.Min(1, Mathf.Max(0.0f,(3 - bp.durability)*0.25f));
            (obj.renderer as SpriteRenderer).color = c;
            // Passing false keeps the prefab's local transform under the panel, and z -3 then puts
            // the chest in front of the rock.
            obj.transform.SetParent(bp.panelObj.transform, false);
            obj.transform.localPosition = new Vector3(0, 0, -3);
        }
    }

    public override void onPanelDestroy(BoardPanel bp)
    {
        base.onPanelDestroy(bp);

        // The chest is expected to be child 0, because onPanelCreate parents it there. The
        // childCount check keeps GetChild from throwing when no chest was created.
        if(treasureObj != null && bp.treasureType > -1 && bp.panelObj != null && bp.panelObj.transform.childCount > 0)
        {
            // If durability has not gone below zero, the panel is being removed without being
            // broken through, so the chest is simply discarded.
            if(bp.durability >= 0)
            {
                Destroy(bp.panelObj.transform.GetChild(0).gameObject);
            }
            else if(JMFUtils.wc.lwc.isDigGame && bp.durability < 0)
            {
                // This stays true until the final delayed call at the end of the reward sequence,
                // which spans about 1.5 s plus 0.15 s per reward.
                JMFRelay.chestCollecting = true;
                //播放宝箱被收集了
                var chest = bp.panelObj.transform.GetChild(0).gameObject;
                // Reparenting to the board's parent lets the chest outlive the panel object. Scale
                // is set explicitly afterwards because the panel's scale no longer applies.
                chest.transform.SetParent(bp.panelObj.transform.parent);
                Vector3 chestPos = chest.transform.localPosition;
                chestPos.z = 0;
                chest.transform.localPosition = chestPos;
                chest.transform.localScale = new Vector3(JMFUtils.wc.lwc.panelScale, JMFUtils.wc.lwc.panelScale, 1);
                Color c = (chest.renderer as SpriteRenderer).color;
                c.a = 1;
                (chest.renderer as SpriteRenderer).color = c;
                chest.renderer.sortingLayerName = "Effect";
                chest.renderer.sortingOrder = 99;
                //记录当前宝箱为某个游戏加成过
                JMFUtils.wc.curDigTreasure[bp.treasureType]++;
                // Both tweens last 0.5 s: the chest doubles in size while moving to the world
                // origin, keeping its z.
                Vector3 toScale = chest.transform.localScale * 2;
                LeanTween.scale(chest, toScale, 0.5f).setEase(LeanTweenType.easeOutElastic);
                LeanTween.move(chest, new Vector3(0, 0f, chest.transform.position.z), 0.5f).setOnComplete(() => 
                {
                    // Everything below runs once, when the move tween completes.
                    Destroy(chest);
                    //播放宝箱动画
                    bp.master.gm.animScript.doChestCollectAnim(bp.treasureType);

                    JMFUtils.gm.audioScript.chestOpenFx.play();
                    //宝箱实际开启
                    string funcName = MainScript.levelName + "_chest_" + bp.tag;
                    // The open record is keyed by level name and panel tag. Only a first open
                    // grants an item reward, further down.
                    bool isFirstOpen = !Game.Instance.funcIsOpened(funcName);
                    if(isFirstOpen)
                    {
                        Game.Instance.openFunc(funcName);
                        Debug.Log("首次开启宝箱:"+funcName);
                    }
                    else
                    {
                        Debug.Log("开启宝箱:"+funcName);
                    }
                    //得到持久性数据
                    int hightestAeraLevel = 0;
                    string tag = BuildScript.getScoreTag(1);
                    if(Game.Instance.lastAreaLevel.ContainsKey(tag))
                        hightestAeraLevel = Game.Instance.lastAreaLevel[tag].value;
                    
                    // Example: curLevelIndex 23 gives (2 + 1) * 10 = 30, so isFull is true only
                    // when the highest area level exceeds 30. When it is true, every crystal
                    // reward is cut to 1 below.
                    bool isFull = (Mathf.FloorToInt(MainScript.curLevelIndex.value / 10.0f) + 1) * 10 < hightestAeraLevel;
                    if(!isFull)Debug.Log("尚未通过boss关，高奖励");

                    Debug.Log("chest reward counting....");
                    //得到奖励组合
                    int treaType = bp.treasureType;
                    int gold = 0;
                    int minPop = 0;
                    int maxPop = 0;
                    int minPopNum = 0;
                    int maxPopNum = 0;

                    int[] pops = new int[]{0, 0, 0, 0, 0, 0};

                    int minItem = 0;
                    int itemMinNum = 0;
                    int itemMaxNum = 0;
                    int[] items = new int[]{0, 0, 0, 0};

                    // Tiers 0 to 3 are set here. Any other value leaves every bound at zero, so
                    // Random.Range(0, 1) yields no crystal slots and no items.
                    switch(treaType)
                    {
                        case 0://Wood
                        minPop = 1;
                        maxPop = 2;
                        minPopNum = 1;
                        maxPopNum = 3;

                        minItem = 1;
                        itemMinNum = 1;
                        itemMaxNum = 1;

                        break;

                        case 1://Silver
                        minPop = 3;
                        maxPop = 4;
                        minPopNum = 2;
                        maxPopNum = 3;

                        minItem = 1;
                        itemMinNum = 1;
                        itemMaxNum = 1;

                        break;

                        case 2://Golden
                        minPop = 5;
                        maxPop = 5;
                        minPopNum = 2;
                        maxPopNum = 3;

                        minItem = 1;
                        itemMinNum = 1;
                        itemMaxNum = 1;

                        break;

                        case 3://Platinum
                        minPop = 6;
                        maxPop = 6;
                        minPopNum = 3;
                        maxPopNum = 4;

                        minItem = 1;
                        itemMinNum = 1;
                        itemMaxNum = 1;

                        break;
                    }

                    Debug.Log("chest reward filling....");
                    //填充奖励所需数据
                    List<int> reserved = new List<int>();

                    int tmpPow = 0;
                    for(int i = 0; i < pops.Length; i++)
                    {
                        // Slots already holding 99 or more are reserved up front so they are never
                        // chosen.
                        int tmp = Game.Instance.pops[i].value;
                        if(tmp >= 99)
                        reserved.Add(i);

                        tmpPow += tmp;
                    }

                    // The integer Random.Range excludes its maximum, hence the +1. For example,
                    // Silver fills 3 or 4 distinct slots.
                    int fillNum = UnityEngine.Random.Range(minPop, maxPop + 1);

                    for(int i = 0; i < fillNum; i++)
                    {
                        // Once all six slots are reserved, the loop stops; otherwise the retry
                        // loop below would never find a free slot.
                        if(reserved.Count >= pops.Length)
                        {
                            break;
                        }
                        int j = UnityEngine.Random.Range(0, pops.Length);

                        while(reserved.Contains(j))
                        {
                            j = UnityEngine.Random.Range(0, pops.Length);
                        }

                        pops[j] = UnityEngine.Random.Range(minPopNum, maxPopNum + 1);

                        //保证存储的晶石数<99
                        pops[j] = Mathf.Min(pops[j], Mathf.Max(0, 99 - Game.Instance.pops[j].value));

                        reserved.Add(j);
                    }

                    if(isFirstOpen)
                    {
                        // The reserved list is reused so that item rewards also land in distinct
                        // slots.
                        reserved.Clear();
                        for(int i = 0; i < minItem; i++)
                        {
                            int j = UnityEngine.Random.Range(0, items.Length);

                            while(reserved.Contains(j))
                            {
                                j = UnityEngine.Random.Range(0, items.Length);
                            }

                            items[j] = UnityEngine.Random.Range(itemMinNum, itemMaxNum + 1);

                            reserved.Add(j);
                        }
                    }
                    else
                    {
                        gold = 0;
                    }

                    //填充结束

                    Transform toolPanel = GameObject.Find("ToolPanel").transform;
                        
                    //开始给予奖励
                    Vector3 from = new Vector3(0,0,0);

                    Debug.Log("chest reward saving....");

                    // t staggers the reward animations by 0.15 s after a 1 s lead-in. For example,
                    // three crystal rewards start at 1.0, 1.15 and 1.3 s, and the items continue
                    // from there.
                    float t = 0;
                    for(int i = 0; i < pops.Length; i++)
                    {
                        if(pops[i] > 0)
                        {
                            int p = pops[i];
                            if(isFull)p = 1;

                            // Copies are captured because the lambdas run later, when the shared
                            // loop variable i would already have moved on.
                            int tmpIdx = i;
                            // The stored count changes right away; the fly animation is only
                            // visual.
                            Game.Instance.pops[i].change(p);
                            Transform popObj = toolPanel.FindChild("powerbar/"+tmpIdx);
                            Vector3 to = popObj.position; 
                            LeanTween.delayedCall(1 + t, () =>{
                                JMFUtils.gm.animScript.doPopFlyAnim(from, to, tmpIdx, () => {
                                    HUDPopUp score = JMFUtils.vm.getNewScoreText(to);
                                    if(score != null)
                                    score.display(p);

                                    var countText = popObj.parent.FindChild("num/"+tmpIdx).GetComponentInChildren<UnityEngine.UI.Text>();
                                    // The counter text is refreshed only if it is already showing
                                    // something.
                                    if(countText.text != string.Empty)
                                        countText.text = Game.Instance.pops[tmpIdx].value.ToString();
                                });
                            });
                            t += 0.15f;
                        }
                    }

                    for(int i = 0; i < items.Length; i++)
                    {
                        if(items[i] > 0)
                        {
                            int itemId = i;
                            int p = items[i];
                            // As with crystals, the item count is saved state and changes before
                            // its animation plays.
                            Game.Instance.items[i].number.change(p);
                            Transform tool = toolPanel.FindChild("toolpanel/"+itemId);
                            Vector3 to = tool.position; 
                            LeanTween.delayedCall(1 + t, () =>{
                                Sprite s = tool.FindChild("icon").GetComponent<UnityEngine.UI.Image>().sprite;
                                JMFUtils.gm.animScript.commonSpriteFlyAnim(s, from, to, () => {
                                    HUDPopUp score = JMFUtils.vm.getNewScoreText(to);
                                    if(score != null)
                                    score.display(p);

                                    tool.GetComponent<GameToolsScript>().reset();
                                });
                            });
                            t += 0.15f;
                        }
                    }

                    if(gold > 0)
                    {
                        Game.Instance.gold.change(gold);

                        LeanTween.delayedCall(1 + t, () =>{
                            Vector3 to = toolPanel.FindChild("MiddlePanel").transform.position; 
                            JMFUtils.gm.animScript.doCoinFlyAnim(from, to, () => {

                                HUDPopUp score = JMFUtils.vm.getNewScoreText(to);
                                if(score != null)
                                score.displayGold(gold);

                            });
                        });
                    }

                    //宝箱信息清除
                    Game.Instance.save();
                    // Clearing the type makes the treasureType guards in both callbacks skip this
                    // panel from now on.
                    bp.treasureType = -1;

                    // This fires 0.5 s after the last reward animation starts, which is when
                    // collection is considered finished.
                    LeanTween.delayedCall(1 + t + 0.5f, () =>{
                        JMFRelay.chestCollecting = false;

                        // New dig panels are requested only in a dig game, when no dig check is
                        // running and curMoved is false.
                        if(JMFUtils.wc.lwc.isDigGame && !JMFRelay.digChecking && !JMFUtils.gm.curMoved)
                            JMFRelay.makeNewDigPanels();
                    });

                });
            }
        }
    }

    /// <summary>
    /// Always returns true. Durability may drop below zero, and that negative value is what
    /// onPanelDestroy treats as the chest being broken out.
    /// </summary>
    public override bool splashDamage(BoardPanel bp)
    {
        playAudioVisuals(bp);
        bp.durability -= 1;
        return true;
    }

    /// <summary>
    /// Rock properties: no gravity, matching, swapping, stealing or filling, not destructible
    /// through isDestructible, and solid.
    /// </summary>
    public override bool allowsGravity(BoardPanel bp){ return false; }
    public override bool isMatchable(BoardPanel bp){ return false; }
    public override bool isSwitchable(BoardPanel bp){ return false; }
    public override bool isDestructible(BoardPanel bp){ return false; }
    public override bool isStealable(BoardPanel bp){ return false; }
    public override bool isFillable(BoardPanel bp){ return false; }
    public override bool isSolid(BoardPanel bp){ return true; }

    public override void playAudioVisuals(BoardPanel bp)
    {
        bp.master.gm.audioScript.rockPanelHitFx.play();
        // The hit animation is placed at the position given by the master's arrayRef entries 0 and
        // 1.
        bp.master.gm.animScript.doAnim(animType.ROCKHIT, bp.master.arrayRef[0], bp.master.arrayRef[1]);
    }
}
