/*
 * Base share panel: it slides in and out at a tap, and it shares a screenshot or a link through
 * the Android plugin. Start looks up up to three child buttons and wires them to onShareClicked
 * and to the two virtual share methods. GetCapture grabs the screen, stamps a logo scaled to the
 * screen width across its bottom, and returns the JPG bytes through a callback. Subclasses
 * override GetWXMessage to change the text, and getUrl and codePid build the link parameter from
 * the player's pid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using System;
using System.Security.Cryptography;
using System.Text;

public class SharePanelScript : MonoBehaviour {
    public class WXMessage {
        public string title;
        public string content;
        public string url;
        public byte[] imgBytes;
    }
    private bool showed;
    /// <summary>
    /// The slid-in height, read at Start; both moves are measured from it.
    /// </summary>
    private float originY;

    UnityEngine.UI.Button btnShare;
    UnityEngine.UI.Button wxFriend;
    UnityEngine.UI.Button wxPYQ;
    // Use this for initialization
    void Start() {
        originY = transform.localPosition.y;
        // Each child button is optional; a missing one is simply left unwired.
        Transform trans = transform.FindChild("BtnShare");
        if (trans != null)
            btnShare = trans.GetComponent<UnityEngine.UI.Button>();
        trans = transform.FindChild("WXFriend");
        if (trans != null)
            wxFriend = trans.GetComponent<UnityEngine.UI.Button>();
        trans = transform.FindChild("WXPYQ");
        if (trans != null)
            wxPYQ = trans.GetComponent<UnityEngine.UI.Button>();

        if (btnShare)
            btnShare.onClick.AddListener(onShareClicked);
        if (wxFriend)
            wxFriend.onClick.AddListener(shareToWXFriend);
        if (wxPYQ)
            wxPYQ.onClick.AddListener(shareToWXPYQ);
    }

    // Update is called once per frame
    void Update() {

    }

    public void onShareClicked() {
        if (showed) {
            hide();
        }
        else {
            show();
        }
        // The flag flips after the move starts. Each move ends at a fixed height, so rapid taps
        // do not stack.
        showed = !showed;
    }

    void show() {
        // show slides 140 px below the slid-in height and hide slides back to it.
        float targetY = originY - 140;
        LeanTween.moveLocalY(gameObject, targetY, 0.3f);
    }

    void hide() {
        float targetY = originY;
        LeanTween.moveLocalY(gameObject, targetY, 0.3f);
    }

    public virtual void shareToWXFriend() {
        WXMessage msg = GetWXMessage();
        StartCoroutine(GetCapture((imgBytes) => {
            msg.imgBytes = imgBytes;
            AndroidPluginManager.Instance.wxShareImage(false, msg.title, msg.content, msg.imgBytes);
        }));
    }

    public virtual void shareToWXPYQ() {
        WXMessage msg = GetWXMessage();
        StartCoroutine(GetCapture((imgBytes) => {
            msg.imgBytes = imgBytes;
            AndroidPluginManager.Instance.wxShareImage(true, msg.title, msg.content, msg.imgBytes);
        }));
    }

    public static IEnumerator GetCapture(Action<byte[]> callback) {
        // Waiting for the end of the frame makes ReadPixels read the fully rendered frame.
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, true);
        Texture2D texLogo = ResourcesManager.Instance.loadFromCache("2dlogo") as Texture2D;
        // The logo is scaled to the screen width with its aspect kept: at a screen width of 1080,
        // a 540x100 logo gives a ratio of 2 and becomes 1080x200.
        if (texLogo.width != width) {
            float ratio = (float)width / texLogo.width;
            float logoHeight = texLogo.height * ratio;
            texLogo = ScaleTexture(texLogo, width, Mathf.RoundToInt(logoHeight));
        }

        // Texture y runs upward, so writing at 0,0 puts the logo across the bottom of the capture.
        tex.SetPixels(0, 0, texLogo.width, texLogo.height, texLogo.GetPixels());
        tex.Apply();
        byte[] imagebytes = tex.EncodeToJPG();
        callback(imagebytes);
    }

    /// <summary>
    /// Bilinear resample: each target pixel samples the source at normalized coordinates, so for a
    /// width of 1080, j=540 samples u=0.5.
    /// </summary>
    public static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight) {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
        for (int i = 0; i < result.height; ++i) {
            for (int j = 0; j < result.width; ++j) {
                Color newColor = source.GetPixelBilinear((float)j / result.width, (float)i / result.height);
                result.SetPixel(j, i, newColor);
            }
        }

        result.Apply();
        return result;
    }

    public virtual WXMessage GetWXMessage() {
        WXMessage msg = new WXMessage();
        msg.title = "消消部落";
        msg.content = "快来一起玩吧！ 下载地址：http://www.share-site.example/game_xc/xx.jsp";
        msg.url = getUrl(1);
        return msg;
    }

    public static string getUrl(int type, string mailID = "") {
        string url = "http://www.share-site.example/game_xc/xx.jsp?";
        // The mixed pid is used only for type 3 when a mail ID is passed; every other case uses
        // the plain pid.
        if (type == 3 && mailID != string.Empty) {
            url += "p=" + getPIDMixMailID(mailID);
        }
        else {
            url += "p=" + getPID();
        }
        url += "&t=" + type;
        Debug.Log("url:" + url);
        return url;
    }

    //p=编码后的pid
    //t=分享类型，1通过主图的分享按钮，2战队邀请，3奖励邮件（附带邮件的ID  临时借宿原始pid）
    public static string getPID() {
        string pid = Game.Instance.pid;
        return codePid(pid);
    }

    public static string getPIDMixMailID(string mailID) {
        string pid = mailID + "z" + Game.Instance.pid;
        return codePid(pid);
    }

    /// <summary>
    /// The pid must have at least 4 characters, or Substring throws. For pid "12345678": pfix1 is
    /// "c1234", dign is "4b5678d", and the result is "4b5678d" + 32 hex digest chars + "c1234".
    /// </summary>
    public static string codePid(string pid) {
        string pfix1 = "c" + pid.Substring(0, 4);
        int len = pid.Substring(4).Length;
        string dign = len + "b" + pid.Substring(4) + "d";
        string mdcw = MD5Encrypt(pid, "SHARE_SIGN_KEY_PLACEHOLDER");
        string pidmd = dign + mdcw + pfix1;
        return pidmd;
    }

    /// <summary>
    /// The key is appended to the data before UTF-8 encoding, and the MD5 digest is written as two
    /// lowercase hex digits per byte, giving 32 characters.
    /// </summary>
    public static string MD5Encrypt(string data, string key) {
        byte[] b = Encoding.UTF8.GetBytes(data + key);
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] result = md5.ComputeHash(b);
        StringBuilder ret = new StringBuilder();
        for (int i = 0; i < result.Length; i++) {
            ret.AppendFormat("{0:x2}", result[i]);
        }
        return ret.ToString();
    }
}
