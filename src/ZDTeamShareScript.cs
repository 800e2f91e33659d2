/*
 * Shares a team invitation as a link instead of a screenshot. The message carries the team's name
 * and password, the cached teamShareLogo encoded as PNG, and a link built with share type 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZDTeamShareScript : SharePanelScript {
    public override void shareToWXFriend() {
        WXMessage msg = GetWXMessage();
        AndroidPluginManager.Instance.wxShareUrl(false, msg.title, msg.content, msg.url, msg.imgBytes);
    }
    public override void shareToWXPYQ() {
        WXMessage msg = GetWXMessage();
        AndroidPluginManager.Instance.wxShareUrl(true, msg.title, msg.content, msg.url, msg.imgBytes);
    }

    public override WXMessage GetWXMessage() {
        Texture2D tex = ResourcesManager.Instance.loadFromCache("teamShareLogo") as Texture2D;
        // The logo is copied into a new RGB24 texture, which has no alpha channel, before PNG
        // encoding. The copy is destroyed as soon as it is encoded.
        Texture2D newTex = new Texture2D(tex.width, tex.height, TextureFormat.RGB24, false);
        newTex.SetPixels(0, 0, tex.width, tex.height, tex.GetPixels());
        newTex.Apply();
        byte[] bytes = newTex.EncodeToPNG();
        Destroy(newTex);

        WXMessage msg = new WXMessage();
        // ZDDataManager.myTeam must be set, because its name and psw go into the title.
        msg.title = "快来加入我的战队：" + ZDDataManager.myTeam.name + "\n密码：" + ZDDataManager.myTeam.psw;
        msg.content = string.Empty;
        msg.url = getUrl(2);
        msg.imgBytes = bytes;
        return msg;
    }
}
