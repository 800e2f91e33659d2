/*
 * Fills a modal mail-detail popup from one mail record and sends its buttons back to actions
 * supplied by the caller. Awake records the centre and size of each of the eight "Gift/PresentN"
 * slots once. show can then shift visible slots left to close gaps without losing the authored
 * layout. show sets the text, picks button labels and visibility by mail type, and for gift-style
 * types parses the comma-separated gift field into per-slot counts. delete and receive close the
 * current popup before invoking the action show stored, so show must run before either button is
 * used.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class MailInfoPanelScript : MonoBehaviour
{
    /// <summary>
    /// Stored by show; receive invokes it after closing the popup.
    /// </summary>
    Action receiveCallback;
    Action deleteCallback;
    /// <summary>
    /// Per-slot gift counts, index-aligned with the PresentN children; rewritten on every gift-type
    /// show.
    /// </summary>
    int[] gives;

    int givesMaxCount = 8;
    /// <summary>
    /// Authored centre of each present slot, captured once so repeated shows shift from the
    /// original position rather than compounding earlier shifts.
    /// </summary>
    List<Vector2> offsets;
    List<Vector2> sizes;
    void Awake()
    {
        gives = new int[givesMaxCount];
        offsets = new List<Vector2>();
        sizes = new List<Vector2>();
        for (int i = 0; i < givesMaxCount; i++)
        {
            RectTransform presentRect = transform.FindChild("Gift/Present" + i) as RectTransform;
            // The centre is offsetMin plus half the size; e.g. offsetMin (-200, -40) with size
            // (80, 80) gives (-160, 0).
            offsets.Add(new Vector2(presentRect.offsetMin.x + presentRect.sizeDelta.x / 2, presentRect.offsetMin.y + presentRect.sizeDelta.y / 2));
            sizes.Add(new Vector2(presentRect.sizeDelta.x, presentRect.sizeDelta.y));
        }
    }

    public void show(MailDataManager.MailData mailData,Action confirmCallback,Action deleteCallback)
    {
        Text content = transform.FindChild("Content").GetComponent<Text>();
        // Turns literal backslash-n sequences in the stored text into real line breaks.
        content.text = mailData.content.Replace(@"\n", "\n");
        Text sender = transform.FindChild("Sender").GetComponent<Text>();
        sender.text = mailData.senderName;
        this.receiveCallback = confirmCallback;
        this.deleteCallback = deleteCallback;
        //set button deleteBtn, getBtn
        Button deleteBtn = transform.FindChild("DeleteBtn").GetComponent<Button>();
        Button getBtn = transform.FindChild("GetBtn").GetComponent<Button>();
        Button shareBtn = transform.FindChild("ShareBtn").GetComponent<Button>();
        // All three buttons are reset here because the panel object is reused between mails and a
        // previous type may have hidden one.
        getBtn.gameObject.SetActive(true);
        deleteBtn.gameObject.SetActive(true);
        shareBtn.gameObject.SetActive(false);
        // Only GIFT and SYSTEM_AWARD set this; it decides both gift parsing and whether the Gift
        // group is shown at all.
        bool isGetType = false;
        switch (mailData.type)
        {
            case MailDataManager.MailType.COMMON_MAIL:  //常规邮件
            case MailDataManager.MailType.RESPONSE:  //响应邮件
                getBtn.GetComponentInChildren<Text>().text = "已阅";
                deleteBtn.gameObject.SetActive(false);
                break;
            case MailDataManager.MailType.GIFT:  //赠送体力
                getBtn.GetComponentInChildren<Text>().text = "领取";
                isGetType = true;
                break;
            case MailDataManager.MailType.REQUEST:  //请求体力
                getBtn.GetComponentInChildren<Text>().text = "同意";
                break;
            case MailDataManager.MailType.FRIEND_INVITE:  //好友邀请
                getBtn.GetComponentInChildren<Text>().text = "同意";
                break;
            case MailDataManager.MailType.SYSTEM_AWARD:  //系统邮件
                getBtn.GetComponentInChildren<Text>().text = "领取";
                isGetType = true;
                deleteBtn.gameObject.SetActive(false);
                break;
        }
        
        if (isGetType)
        {
            // Empty or non-numeric entries count as 0; e.g. "5,,abc,2" yields 5,0,0,2, and the
            // remaining slots are cleared below.
            string[] giftCounts=mailData.gift.Split(',');
            for (int i = 0; i < giftCounts.Length && i < gives.Length; i++)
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
            // Clears slots past the parsed entries so counts from an earlier mail do not linger.
            for (int i = giftCounts.Length; i < gives.Length; i++)
            {
                gives[i] = 0;
            }


            for (int i = 0; i < givesMaxCount; i++)
            {
                if (gives.Length > i && gives[i] > 0)
                {
                    this.transform.FindChild("Gift/Present" + i).gameObject.SetActive(true);
                    this.transform.FindChild("Gift/Present" + i + "/Num").GetComponent<Text>().text = "" + gives[i];
                    // Called only for visible slots and after gives is fully filled, since
                    // changePos reads the earlier entries.
                    changePos(i);
                }
                else
                {
                    this.transform.FindChild("Gift/Present" + i).gameObject.SetActive(false);
                }
            }
        }
        this.transform.FindChild("Gift").gameObject.SetActive(isGetType);
    }

    public void hide()
    {
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
    }

    public void delete()
    {
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
        if (this.deleteCallback != null)
        {
            this.deleteCallback();
        }
    }

    public void receive()
    {
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
        if (this.receiveCallback != null)
        {
            this.receiveCallback();
        }
    }

    /// <summary>
    /// Re-anchors a visible slot by shifting it 60 units left for each empty slot before it, which
    /// packs presents toward the left. Example: counts 3,0,0,4 put slot 3 at its stored centre
    /// minus 120 in x.
    /// </summary>
    private void changePos(int index)
    {
        Transform present = this.transform.FindChild("Gift/Present"+index);
        int moveNum = 0;
        for (int i = 0; i < index; i++)
        {
            if (gives[i] <= 0)
            {
                moveNum++;
            }
        }
        RectTransform presentRect = present.GetComponent<RectTransform>();
        // Setting both offsets to the centre collapses the rect to a point; the next line restores
        // the stored size around it.
        presentRect.offsetMin=presentRect.offsetMax=new Vector2(offsets[index].x-60*moveNum,offsets[index].y);
        presentRect.sizeDelta = new Vector2(sizes[index].x, sizes[index].y);
    }
}
