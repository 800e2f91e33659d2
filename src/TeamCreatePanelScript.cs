/*
 * Team-creation popup: Start fills a default name from the player name and a random four-digit
 * password, and prepares a hidden tip. createTeam checks that the name is non-empty and free of
 * filtered words, then calls ZDDataManager's create request. Success closes the popup and reshows
 * WeekMatchPanelScript; failure shows the server message as a tip.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Security.Cryptography;
using PlatformSDK.Scripts;

public class TeamCreatePanelScript : MonoBehaviour {
    Vector3 tipPos;
	// Use this for initialization
	public void Start () {
        Transform txtTip = this.transform.FindChild("Tips");
        // Stores the local position, which ShowTip restores through localPosition.
        tipPos = txtTip.localPosition;
        txtTip.GetComponent<Text>().color = new Color(0, 0, 0, 0);
        txtTip.transform.localScale = new Vector3(0, 0, 1);

        InputField txtName = this.transform.FindChild("inputName").GetComponent<InputField>();
        txtName.text = Game.Instance.pname+"战队";
        InputField txtPwd = this.transform.FindChild("inputPassword").GetComponent<InputField>();
        txtPwd.text = "" + secureRange(1000, 9999);
    }

    /// <summary>
    /// Returns a value from min up to but not including max; for 1000 and 9999 that is 1000 to
    /// 9998.
    /// </summary>
    private static int secureRange(int min, int max)
    {
        byte[] bytes = new byte[4];
        new RNGCryptoServiceProvider().GetBytes(bytes);
        return min + (int)(BitConverter.ToUInt32(bytes, 0) % (uint)(max - min));
    }

    public void ShowTip(string content, float time, Color color)
    {
        Text txtTip = this.transform.FindChild("Tips").GetComponent<Text>();
        LeanTween.cancel(txtTip.gameObject);
        txtTip.text = content;
        txtTip.color = color;
        txtTip.transform.localPosition = tipPos;
        txtTip.CrossFadeAlpha(1, 0.2f, true);
        LeanTween.scale(txtTip.gameObject, new Vector3(1, 1, 1), 0.2f);
        LeanTween.moveLocalY(txtTip.gameObject, 60, time).setOnComplete(() =>
        {
            txtTip.CrossFadeAlpha(0, 0.2f, true);
            LeanTween.scale(txtTip.gameObject, new Vector3(0, 0, 1), 0.2f);
        });
    }

    public void show()
    {
        this.transform.FindChild("Top").GetComponentInChildren<Text>().text = Language.getString("战队创建人：") + Game.Instance.pname;
    }

    public void hide()
    {
        // The week-match panel is reshown only once the popup finishes hiding, through the
        // callback.
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(() =>
        {
            FindObjectOfType<WeekMatchPanelScript>().show(false);
        });
    }

    public void createTeam()
    {
        InputField name = this.transform.FindChild("inputName").GetComponent<InputField>(), pass = this.transform.FindChild("inputPassword").GetComponent<InputField>();
        if (name.text == string.Empty)
        {
            // Only an exactly empty name is rejected here; the keyword filter runs next.
            ShowTip("战队名称不能为空",1, Color.red);
            return;
        }
        if (KeywordsFilter.hasKeyword(name.text))
        {
            ShowTip("战队名称不能使用敏感词", 1, Color.red);
            return;
        }
        ZDDataManager.Instance.createZhandui_s402(name.text, pass.text, (succ, info) => {
            if (succ)
            {
                hide();
            }
            else
            {
                ShowTip(info, 1, Color.red);
            }
                
        });
    }
}
