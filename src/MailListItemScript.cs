/*
 * One row of the mail list: shows a numbered, truncated title and a type label, and wires its OK
 * button according to mail type. Clicking the row opens the MailInfoPanel popup with actions that
 * either run the same OK flow or delete the mail locally. The OK flow marks the mail read on the
 * server. By type it then removes the mail, claims gift counts into game state, sends stamina
 * back, or accepts a friend invite through a further server call. Each success path removes the
 * mail from MailDataManager's list, saves, and asks the parent MailPanelScript to rebuild the
 * list. Failures restore the button and show the server message as a tip.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using PlatformSDK.Scripts;

public class MailListItemScript : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Titles longer than this are cut to this many characters plus an ellipsis.
    /// </summary>
    const int titleLength = 12;
    private MailDataManager.MailData data;
    private Button btnOK;

    /// <summary>
    /// Gift counts parsed from data.gift in init; getGift applies index 0 to life, 1 to gold and 2
    /// to 7 to props.
    /// </summary>
    int[] gives;
    // Use this for initialization
    public void init(int num, MailDataManager.MailData data)
    {
        // init must run once right after instantiation, before any click; num is the 1-based list
        // position.
        this.data = data;
        this.transform.FindChild("Num").GetComponent<Text>().text = "" + num;
        string title=MailPanelScript.getMailTitle(data);
        // E.g. a 20-character title becomes its first 12 characters followed by "...".
        this.transform.FindChild("Title").GetComponent<Text>().text = title.Length>titleLength? title.Substring(0, titleLength)+"...":title;
        this.transform.FindChild("Type").GetComponent<Text>().text = MailPanelScript.getMailTypeDesc(data.type);

        // A fresh array, so slots beyond the entries in the gift field stay 0; empty or
        // non-numeric entries also become 0.
        gives = new int[8];
        string[] giftCounts = data.gift.Split(',');
        if (giftCounts!=null&&giftCounts.Length>0)
        {
            for (int i=0;i<giftCounts.Length && i<gives.Length;i++)
            {
                int value;
                if (giftCounts[i] != string.Empty && int.TryParse(giftCounts[i], out value))
                {
                    gives[i] = value;
                }
                else
                {
                    gives[i] = 0;
                }
            }
        }

        this.btnOK = this.transform.FindChild("btnOK").GetComponent<Button>();
        // The label is set before wiring so each type starts with its normal text.
        setButtonText();
        switch (data.type)
        {
            case MailDataManager.MailType.COMMON_MAIL:  //常规邮件
                {
                    // Common mails get no row button; they are handled only through the detail
                    // popup.
                    this.btnOK.interactable = false;
                    btnOK.gameObject.SetActive(false);
                    break;
                }
            case MailDataManager.MailType.GIFT:  //赠送体力
                {
                    btnOK.onClick.AddListener(onOK);
                    break;
                }
            case MailDataManager.MailType.REQUEST:  //请求体力
                {
                    btnOK.onClick.AddListener(onOK);
                    break;
                }
            case MailDataManager.MailType.RESPONSE:  //响应邮件
                {
                    btnOK.onClick.AddListener(onOK);
                    break;
                }
            case MailDataManager.MailType.FRIEND_INVITE:  //好友邀请
                {
                    btnOK.onClick.AddListener(onOK);
                    break;
                }
            case MailDataManager.MailType.SYSTEM_AWARD:  //系统邮件
                {
                    // System awards open the detail popup instead of claiming directly, so this
                    // button acts like clicking the row.
                    btnOK.onClick.AddListener(() =>
                    {
                        OnPointerClick(null);
                    });
                    break;
                }
        }
            
    }

    /// <summary>
    /// Restores the normal label for the mail type; onOK's callbacks and the failure paths call it
    /// to replace the in-progress text. COMMON_MAIL leaves the label unchanged.
    /// </summary>
    private void setButtonText()
    {
        switch (data.type)
        {
            case MailDataManager.MailType.COMMON_MAIL:  //常规邮件
                {
                    break;
                }
            case MailDataManager.MailType.GIFT:  //赠送体力
                {
                    this.btnOK.GetComponentInChildren<Text>().text = "领取";
                    break;
                }
            case MailDataManager.MailType.REQUEST:  //请求体力
                {
                    this.btnOK.GetComponentInChildren<Text>().text = "同意";
                    break;
                }
            case MailDataManager.MailType.RESPONSE:  //响应邮件
                {
                    this.btnOK.GetComponentInChildren<Text>().text = "已阅";
                    break;
                }
            case MailDataManager.MailType.FRIEND_INVITE:  //好友邀请
                {
                    this.btnOK.GetComponentInChildren<Text>().text = "同意";
                    break;
                }
            case MailDataManager.MailType.SYSTEM_AWARD:  //系统邮件
                {
                    this.btnOK.GetComponentInChildren<Text>().text = "查看";
                    break;
                }
        }
    }

    /// <summary>
    /// Also invoked with null by the SYSTEM_AWARD button, so eventData must not be relied on here.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        Action confirmCallback = () =>
        {
            this.onOK();
        };
        // Deletion is local only: the mail is removed from the list and saved, then the whole list
        // is rebuilt, which destroys this row.
        Action deleteCallback = () =>
        {
            Debug.Log("删除邮件：" + data.id);
            MailDataManager.Instance.mails.Remove(data);
            MailDataManager.Instance.save();
            this.GetComponentInParent<MailPanelScript>().show();
        };
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("MailInfoPanel", new object[] { data,confirmCallback,deleteCallback });

    }

    public void onOK()
    {
        // Stays disabled until the server answers so a second click cannot send another request;
        // the failure branches re-enable it.
        this.btnOK.interactable = false;
        this.btnOK.GetComponentInChildren<Text>(true).text = "处理中";
        HnAudioPlayer.instance.playSoundGiftTip();
        // All type-specific work waits for this read acknowledgement; if it fails, no local state
        // changes.
        MailDataManager.Instance.mailReaded_s206(data.id, (succ, info) => {
            if (succ)
            {
                switch (data.type)
                {
                    case MailDataManager.MailType.COMMON_MAIL:  //常规邮件
                        {
                            MailDataManager.Instance.mails.Remove(data);
                            MailDataManager.Instance.save();
                            this.GetComponentInParent<MailPanelScript>().show();
                            setButtonText();
                            this.btnOK.interactable = true;
                            break;
                        }
                    case MailDataManager.MailType.GIFT:  //赠送体力
                        {
                            Debug.Log("领取体力：" + data.id);
                            getGift();
                            break;
                        }
                    case MailDataManager.MailType.REQUEST:  //请求体力
                        {
                            Debug.Log("同意赠送体力：" + data.id);
                            sendPower();
                            break;
                        }
                    case MailDataManager.MailType.RESPONSE:  //响应邮件
                        {
                            MailDataManager.Instance.mails.Remove(data);
                            MailDataManager.Instance.save();
                            this.GetComponentInParent<MailPanelScript>().show();
                            setButtonText();
                            this.btnOK.interactable = true;
                            break;
                        }
                    case MailDataManager.MailType.FRIEND_INVITE:  //好友邀请
                        {
                            Debug.Log("通过好友邀请：" + data.id);
                            acceptFriend();
                            break;
                        }
                    case MailDataManager.MailType.SYSTEM_AWARD:  //系统邮件
                        {
                            Debug.Log("领取系统奖励：" + data.id);
                            getGift();
                            break;
                        }
                }
            }
            else
            {
                setButtonText();
                this.btnOK.interactable = true;
                this.transform.GetComponentInParent<MailPanelScript>().ShowTip(info, 1, Color.red);
                return;
            }
        });
    }

    /// <summary>
    /// Asks the server to accept the sender's invite; on success info carries the new friend's
    /// serialized record, which is added only if its pid is not already known.
    /// </summary>
    private void acceptFriend()
    {
        MailDataManager.Instance.agreeFriendInvite_s302(data.senderID, (succ, info) =>
        {
            if (succ)
            {
                MailDataManager.Instance.mails.Remove(data);
                MailDataManager.Instance.save();
                this.GetComponentInParent<MailPanelScript>().show();
                // An empty info means no friend record came back, so only the mail is removed.
                if (info != string.Empty)
                {
                    FriendDataManager.FriendData newFriend = FriendDataManager.FriendData.fromString(info);
                    // friendIDs is kept alongside friends to block duplicates; both must be
                    // updated together.
                    if (!FriendDataManager.Instance.friendIDs.Contains(newFriend.pid))
                    {
                        FriendDataManager.Instance.friends.Add(newFriend);
                        FriendDataManager.Instance.friendIDs.Add(newFriend.pid);
                    }
                }
            }
            else
            {
                setButtonText();
                this.btnOK.interactable = true;
                this.transform.GetComponentInParent<MailPanelScript>().ShowTip(info, 1, Color.red);
                return;
            }
        });
    }

    /// <summary>
    /// Sends stamina to the sender of a REQUEST mail and removes the request on success.
    /// </summary>
    private void sendPower()
    {
        MailDataManager.Instance.giveLife_s305(data.senderID, (succ, info) =>
        {
            if (succ)
            {
                MailDataManager.Instance.mails.Remove(data);
                MailDataManager.Instance.save();
                this.GetComponentInParent<MailPanelScript>().show();
            }
            else
            {
                setButtonText();
                this.btnOK.interactable = true;
                this.transform.GetComponentInParent<MailPanelScript>().ShowTip(info, 1, Color.red);
                return;
            }
        });

    }

    /// <summary>
    /// Applies the parsed gift counts to game state, saves, refreshes the main UI, then removes the
    /// mail and rebuilds the list. For SYSTEM_AWARD it also offers a share prompt when
    /// AndroidPluginManager's wxPluginObj is set.
    /// </summary>
    private void getGift()
    {
        if (gives!=null&&gives.Length>0)
        {
            for (int i=0;i<gives.Length;i++)
            {
                if (gives[i] > 0)
                {
                    switch (i)
                    {
                        case 0:  //power
                            {
                                // Life is added first and then clamped: with life 4, max 5 and a
                                // gift of 3 it becomes 7, is set back to 5, and a tip is shown.
                                Game.Instance.life.change(gives[0]);
                                if (Game.Instance.life.value >= Game.Instance.maxlife.value)
                                {
                                    Game.Instance.life.value = Game.Instance.maxlife.value;
                                    this.transform.GetComponentInParent<MailPanelScript>().ShowTip("体力已满", 1, Color.red);
                                }
                                break;
                            }
                        case 1: //money
                            {
                                Game.Instance.gold.change(gives[1]);
                                break;
                            }
                        default:  //prop
                            {
                                // Indices 2 to 7 map to pops[0] to pops[5]; the guard only matters
                                // if gives ever has more than eight slots.
                                if (i > 1 && i < 8)
                                {
                                    Game.Instance.pops[i-2].change(gives[i]);
                                }
                                break;
                            }
                    }
                }
            }
            // Runs even when every count is zero, because it sits inside the length check rather
            // than the per-item test.
            Game.Instance.save();
            MainScript.instance.initUiData();
        }
        MailDataManager.Instance.mails.Remove(data);
        MailDataManager.Instance.save();
        this.GetComponentInParent<MailPanelScript>().show();
        if (data.type == MailDataManager.MailType.SYSTEM_AWARD && AndroidPluginManager.Instance.wxPluginObj != null)
        {
            Action confirmCallback = () =>
            {
                string description = "我拿到礼物了！来分享我的喜悦吧！";
                string tagName = "";
                string link = SharePanelScript.getUrl(3, data.id);

                Texture2D logoTexture = ResourcesManager.Instance.loadFromCache("moneyShareLogo") as Texture2D;
                // The cached logo is copied into a new RGB24 texture so it can be encoded as PNG;
                // the copy is destroyed right after encoding.
                Texture2D thumbTexture = new Texture2D(logoTexture.width, logoTexture.height, TextureFormat.RGB24, false);
                thumbTexture.SetPixels(0, 0, logoTexture.width, logoTexture.height, logoTexture.GetPixels());
                thumbTexture.Apply();
                byte[] tagThumb = thumbTexture.EncodeToPNG();
                Destroy(thumbTexture);

                AndroidPluginManager.Instance.wxShareUrl(true, description, tagName, link, tagThumb);
            };
            // Sharing happens only if the player confirms; the cancel action is null, so nothing
            // runs on cancel.
            GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("CommonConfirmPanel", new object[] { "真是太棒了！\n发送到朋友圈吧！\n让大家分享你的快乐！", confirmCallback, null });
        }
    }
}
