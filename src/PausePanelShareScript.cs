/*
 * Overrides the SharePanelScript share actions for the pause popup. Each share hides the current
 * popup and takes the capture in the hide callback, then reopens PausePanel. The message title
 * carries the current level number, and the link is built with share type 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class PausePanelShareScript : SharePanelScript {
    public override void shareToWXFriend() {
        // The capture starts only after hideCurrent calls back, so the screenshot is taken once
        // the popup has been hidden.
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(() => {
            WXMessage msg = GetWXMessage();
            CoroutineHelper.StartCoroutine(GetCapture((imgBytes) => {
                msg.imgBytes = imgBytes;
                // The first argument is false here and true in shareToWXPYQ; this is the only
                // difference between the two methods.
                AndroidPluginManager.Instance.wxShareImage(false, msg.title, msg.content, msg.imgBytes);
                GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("PausePanel");
            }));
        });
    }
    public override void shareToWXPYQ() {
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(() => {
            WXMessage msg = GetWXMessage();
            CoroutineHelper.StartCoroutine(GetCapture((imgBytes) => {
                msg.imgBytes = imgBytes;
                AndroidPluginManager.Instance.wxShareImage(true, msg.title, msg.content, msg.imgBytes);
                GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("PausePanel");
            }));
        });
    }

    public override WXMessage GetWXMessage() {
        WXMessage msg = new WXMessage();
        msg.title = "消消部落第" + MainScript.curLevelIndex.value + "关！";
        msg.content = "You can you up！";
        msg.url = getUrl(1);
        return msg;
    }
}
