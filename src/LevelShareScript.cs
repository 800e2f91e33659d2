/*
 * Shares a full-screen capture with the current level number through the Android plugin's
 * wxShareImage call, and hides its own button when no wx plugin object exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelShareScript : MonoBehaviour {

    void Awake() {
        if (AndroidPluginManager.Instance.wxPluginObj == null)
            gameObject.SetActive(false);
    }

    public void shareToWXPYQ() {
        Button shareButon = GetComponent<Button>();
        // The button stays disabled from the tap until the share call returns in the capture
        // callback, which blocks repeated captures.
        shareButon.interactable = false;
        CoroutineHelper.StartCoroutine(SharePanelScript.GetCapture((imgBytes) => {
            string title = "消消部落第" + MainScript.curLevelIndex.value + "关！";
            string content = string.Empty;
            AndroidPluginManager.Instance.wxShareImage(true, title, content, imgBytes);
            shareButon.interactable = true;
        }));
    }
}
