/*
 * Drives a pet-selection panel from the shared Game singleton. init fills in the account and name
 * fields, gives each pet slot its head image and lock badge, then calls reset to redraw the detail
 * area for the selected index. Choosing or unlocking a pet goes through changePet, which always
 * redraws. Only when that pet is unlocked does it also write the choice back to Game, refresh the
 * main UI, save locally and post an s204 form to the server. Head sprites come from the
 * ResourcesManager cache under the key "pet" plus the pet type, or are loaded and then cached.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ClientPanelScript : MonoBehaviour
{
    /// <summary>
    /// Upper bound of the star counter, rebuilt by getAllStar each time the unlocked view is drawn.
    /// </summary>
    private int all_star;
    /// <summary>
    /// Index into Game.Instance.pets of the pet in the detail area; it can point at a locked pet
    /// that is only being viewed, since changePet copies it to curpet_index only for unlocked pets.
    /// </summary>
    private int petIndex;

    public void Start()
    {
    }

    public void hide()
    {
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
    }

    public void show()
    {
        init();
    }

    public void init()
    {
        // Starting from the game's current pet makes the detail area open on the pet in use.
        petIndex = Game.Instance.curpet_index;

        transform.Find("ClientInfo/Account/Text").GetComponent<Text>().text = Game.Instance.pid;
        transform.Find("ClientInfo/Name/Text").GetComponent<Text>().text = Game.Instance.pname;

        for (int i = 0; i < Game.Instance.pets.Length; i++)
        {
            Pet petInfo = Game.Instance.pets[i];

            // Slots are named UserHead1, UserHead2 and so on, so pet i maps to slot i+1 and the
            // scene needs one slot for every pet.
            Transform imgTrans = transform.Find("BottomPanel/Pets/Content/UserHead" + (i + 1) + "/Image");

            //加载用户头像
            Sprite cachedSprite = ResourcesManager.Instance.loadFromCache("pet" + petInfo.type.value) as Sprite;
            if (cachedSprite == null)
            {
                // On a cache miss the sprite loads asynchronously; the callback sets this slot's
                // image and caches the sprite under the same key that later lookups use.
                ResourcesManager.Instance.LoadSpriteFromResource("i18n", "i18n", "zh/sprite/map/main/misc/clientInfo/pet" + petInfo.type.value, 
                    (Sprite sprite) => {
                            // imgTrans and petInfo are declared inside the loop body, so each
                            // callback writes to its own slot.
                            imgTrans.GetComponent<Image>().sprite = sprite;
                            ResourcesManager.Instance.cacheObject("pet" + petInfo.type.value, sprite);
                    }, ".png");
            }
            else
            {
                imgTrans.GetComponent<Image>().sprite = cachedSprite;
            }

            // The badge shows only when locked is exactly 1.
            imgTrans.parent.Find("lock").gameObject.SetActive(petInfo.locked.value == 1);
        }

        reset();
    }

    private void reset()
    {
        Pet petInfo = Game.Instance.pets[petIndex];

        if (petInfo != null)
        {
            // The head is replaced only on a cache hit; otherwise it keeps the sprite it already
            // had.
            Sprite cachedSprite = ResourcesManager.Instance.loadFromCache("pet" + petInfo.type.value.ToString()) as Sprite;
            if (cachedSprite != null)
            {
                transform.Find("UserHead/head").GetComponent<Image>().sprite = cachedSprite;
            }

            transform.Find("UserHead/head").gameObject.SetActive(true);
        }

        //锁定状态
        if (petInfo.locked.value == 0)
        {
            // A locked value of 0 is the unlocked state, which shows stats and account info; any
            // other value shows the unlock price instead.
            transform.Find("AttackInfo").gameObject.SetActive(true);
            transform.Find("ClientInfo").gameObject.SetActive(true);
            transform.Find("UnlockInfo").gameObject.SetActive(false);

            //重置攻击信息
            getAllStar();
            // Example: pstar 10 and scores holding arrays of lengths 4 and 2 give all_star 3*(4+2)
            // = 18, shown as "10/18".
            transform.Find("AttackInfo/Star/Text").GetComponent<Text>().text = Game.Instance.pstar.value + "/" + all_star;
            transform.Find("AttackInfo/Att/Text").GetComponent<Text>().text = Game.Instance.baseAttack.value.ToString();
        }
        else
        {
            transform.Find("AttackInfo").gameObject.SetActive(false);
            transform.Find("ClientInfo").gameObject.SetActive(false);
            transform.Find("UnlockInfo").gameObject.SetActive(true);
            transform.Find("UnlockInfo/Button/num").GetComponent<Text>().text = getUnlockGold(petIndex).ToString();
        }

        //泡泡信息
        for (int i = 0; i < 6; i++)
        {
            // There are six pop rows, Panel1 to Panel6, read from Game.Instance.pops[i] and
            // petInfo.adds[i], so both need at least six entries.
            int popItemLevel = Game.Instance.pops[i].value;
            bool haveThisPopItem = petInfo.adds[i].value != -1;

            transform.Find("PopInfo/Panel" + (i + 1) + "/InPanel/num").GetComponent<Text>().text = popItemLevel.ToString();
            // An adds value of -1 means the pet lacks that skill, giving an empty bonus and a
            // no-skill label; a value of 15 shows "+15" and the attack label.
            transform.Find("PopInfo/Panel" + (i + 1) + "/IconPanel/Power").GetComponent<Text>().text = haveThisPopItem ? "+" + petInfo.adds[i].value : string.Empty;
            transform.Find("PopInfo/Panel" + (i + 1) + "/IconPanel/Desc").GetComponent<Text>().text = haveThisPopItem ? "攻击力" : "暂无此技能";
        }
    } 

    public void changePetIndex(int index)
    {
        changePet(index);
    }

    private void changePet(int index, bool forceChange = false)
    {
        // Indexes at or past the end of the pet array are ignored.
        if (Game.Instance.pets.Length <= index)
        {
            return;
        }

        // forceChange lets unlockPet commit the index it is already showing once that pet becomes
        // unlocked.
        if (index != petIndex || forceChange)
        {
            // petIndex must be set before reset, because reset reads it.
            petIndex = index;
            reset();
            //如果锁定或者未解锁，不换宠物。

            if (Game.Instance.pets[index].locked.value == 0)
            {
                // The commit order is: Game fields, then the main UI rebuild, then the local save,
                // then the server post, which reads phead.
                Game.Instance.curpet_index = petIndex;
                // phead holds the pet type as a string and goes to the server as field "u".
                Game.Instance.phead = Game.Instance.pets[petIndex].type.value.ToString();
                MainScript.instance.initUiData();
                Game.Instance.save();
                s204_savePlayerInfo();
            }
        }
    }

    public void changeName() 
    {
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("InputPanel");
    }

    public void unlockPet()
    {
        Debug.Log("解锁宠物：" + petIndex);
        // Short of gold, the store opens and nothing changes; otherwise gold is charged, life is
        // refilled, the slot's badge is hidden, the pet is marked unlocked and the selection is
        // committed.
        int unlockGold = getUnlockGold(petIndex);

        if (Game.Instance.gold.value < unlockGold)
        {
            GameObject tobj = GameObject.Find("PopupPanel");
            tobj.GetComponent<PopUpPanelScript>().show("StorePanel");
        }
        else
        {
            Game.Instance.gold.change(-unlockGold);
            Game.Instance.life.value = Game.Instance.maxlife.value;//恢复满血
            transform.Find("BottomPanel/Pets/Content/UserHead" + (petIndex + 1) + "/lock").gameObject.SetActive(false);
            Game.Instance.pets[petIndex].locked.value = 0;            
            // The index is unchanged, so forceChange is needed to reach the commit step.
            changePet(petIndex, forceChange:true);
        }
    }

    /// <summary>
    /// Fixed price by index, e.g. index 2 costs 3200; index 0 and any index outside 1..7 cost 0. It
    /// also plays the button-click sound on every call, including the calls from reset.
    /// </summary>
    private int getUnlockGold(int index)
    {
        int gold = 0;
        //0 卫宁 = null
        switch (index)
        {
            case 0:
                break;
            //1 艾珂 = 100xp
            case 1:
                gold = 100;
                break;
            //2 蝎子 = 3200xp
            case 2:
                gold = 3200;
                break;
            //3 阿林 = 3600xp
            case 3:
                gold = 3600;
                break;
            //4 阿匹 = 6000xp
            case 4:
                gold = 6000;
                break;
            //5 卡卡 = 6400xp
            case 5:
                gold = 6400;
                break;
            //6 卡密 = 8500xp
            case 6:
                gold = 8500;
                break;
            //7 妮塔 = 9000xp
            case 7:
                gold = 9000;
                break;
        }
        HnAudioPlayer.instance.playSoundBtnClick();

        return gold;
    }

    private void getAllStar()
    {
        // Cleared first so that repeated redraws do not add up.
        all_star = 0;
        foreach (var stage in Game.Instance.scores)
        {
            // Each element of every value array counts for three stars.
            all_star += 3 * stage.Value.Length;
        }
    }
    public void s204_savePlayerInfo()
    {
        // Sends action "s204" with the player id, account, password, name, head and
        // Game.Instance.ToString(true), plus a signature in "c"; the request runs as a coroutine
        // and the caller does not wait for it.
        WWWForm form = new WWWForm();
        form.AddField("a", "s204");
        form.AddField("p", Game.Instance.pid);
        form.AddField("r", Game.Instance.account);
        form.AddField("s", Game.Instance.psw);
        form.AddField("t", Game.Instance.pname);
        form.AddField("u", Game.Instance.phead);
        form.AddField("v", Game.Instance.ToString(true));
        // The signature covers only the action, id, account and password, not the name, head or
        // state fields.
        string md5 = CommonUtils.md5Digest("s204" + Game.Instance.pid + Game.Instance.account + Game.Instance.psw);
        form.AddField("c", md5);
        StartCoroutine(s204_savePlayerInfo_request(form));
    }

    private IEnumerator s204_savePlayerInfo_request(WWWForm form)
    {
        Debug.Log("向服务器发送请求：" + Game.Instance.serverurl);
        WWW w = new WWW(Game.Instance.serverurl, form);
        // Polls up to four times, one second apart, so a reply that arrives after about four
        // seconds is logged as a failure.
        int waittime = 0;
        while (!w.isDone && waittime < 4)
        {
            waittime++;
            Debug.Log("waiting response:" + UnityEngine.Time.time);
            yield return new WaitForSeconds(1);
        }
        Debug.Log("www 响应");
        // Success means the request finished without an error; the response body is never read.
        if (w.isDone && w.error == null)
        {
            Debug.Log("修改头像成功。");
        }
        else
        {
            Debug.Log("修改头像失败。");
        }
    }
}
