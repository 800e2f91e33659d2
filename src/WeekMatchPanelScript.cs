/*
 * Week-match popup panel. show displays a loading popup, waits one second, reads the match data
 * with readZhandui_s401, then rebuilds the season and week team lists and sets the buttons for the
 * player's team and the match status. Three tabbed panels share one layout: Panel0 for the season
 * list, Panel1 for the week list, Panel2 for search results. selectPanel switches between them,
 * and createObj stacks list rows 120 units apart. goMatch checks the match state again before
 * entering, and ShowTip shows a short floating message that fades out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeekMatchPanelScript : MonoBehaviour {
    public GameObject listItem;
    private Vector3 tipPos;
    /// <summary>
    /// Vertical spacing of list rows in createObj, also used to size the scroll content.
    /// </summary>
    private float interval = 120;

    // Use this for initialization
    public void Start () {
        Transform txt = transform.FindChild("Tips");
        tipPos = txt.localPosition;
        // The tip starts invisible at zero alpha and zero scale until ShowTip brings it in; tipPos
        // keeps its resting position so each tip restarts from there.
        txt.GetComponent<Text>().color = new Color(0, 0, 0, 0);
        txt.transform.localScale = new Vector3(0, 0, 1);
    }

    void init() {
        Text txtNoMatch = transform.FindChild("txtNoMatch").GetComponent<Text>();
        // A zdid of "0" is treated as having no team: only the BtnZD button is shown, and the
        // match buttons and text are hidden.
        if (Game.Instance.zdid != "0") {
            transform.FindChild("BtnZD").gameObject.SetActive(false);
            transform.FindChild("BtnMyTeam").gameObject.SetActive(true);

            // Statuses 0 and 2 hide the go-match button and show a notice; only status 1 allows
            // entering. Any other value leaves the buttons as they were.
            switch (ZDDataManager.matchStatus) {
                case 0:
                    txtNoMatch.text = "比赛即将开始\n请查看周赛规则";
                    transform.FindChild("BtnGoMatch").gameObject.SetActive(false);
                    txtNoMatch.gameObject.SetActive(true);
                    break;
                case 1:
                    transform.FindChild("BtnGoMatch").gameObject.SetActive(true);
                    txtNoMatch.gameObject.SetActive(false);
                    break;
                case 2:
                    txtNoMatch.text = "本期周赛已结束\n请等待下期周赛";
                    transform.FindChild("BtnGoMatch").gameObject.SetActive(false);
                    txtNoMatch.gameObject.SetActive(true);
                    break;
            }
        }
        else {
            txtNoMatch.gameObject.SetActive(false);
            transform.FindChild("BtnZD").gameObject.SetActive(true);
            transform.FindChild("BtnMyTeam").gameObject.SetActive(false);
            transform.FindChild("BtnGoMatch").gameObject.SetActive(false);
        }
        transform.FindChild("title/Text").GetComponent<Text>().text = ZDDataManager.matchNum + "期周赛";
    }

    void createObj(GameObject objPrefer, List<ZDDataManager.TeamData> data, int index) {
        int count = data.Count;

        Transform content = transform.FindChild("Panel" + index + "/ScrollView/Content");
        RectTransform rect = content.GetComponent<RectTransform>();
        // The content is at least as tall as its viewport. With 5 rows and a 400-high viewport,
        // the height is max(400, 600) = 600 and the content is shifted by -300.
        float height = Math.Max(content.parent.GetComponent<RectTransform>().rect.height, count * interval);
        rect.offsetMin = new Vector2(0, -height / 2);
        rect.offsetMax = new Vector2(0, -height / 2);
        rect.sizeDelta = new Vector2(0, height);
        for (int i = 0; i < count; i++) {
            ZDDataManager.TeamData datum = data[i];
            GameObject obj = Instantiate(objPrefer) as GameObject;
            obj.GetComponent<ZDMatchListItemScript>().init(datum, index);
            switch (index) {
                case 0:
                    obj.name = "season_" + datum.leaderPID;
                    break;
                case 1:
                    obj.name = "week_" + datum.leaderPID;
                    break;
            }
            RectTransform itemRect = obj.GetComponent<RectTransform>();
            // Row i is pushed down by i*120, so row 3 sits at -360. Passing false to SetParent
            // keeps these offsets local to the content.
            itemRect.offsetMin = -i * new Vector2(0, interval);
            itemRect.offsetMax = -i * new Vector2(0, interval);
            obj.transform.SetParent(content, false);
        }
    }

    public void hide() {
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent();
    }

    public void show(bool refresh = true) {
        if (refresh) {
            GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("LoadingPanel");
            // selectPanel(1) runs right after the request is issued inside the delayed call; it
            // does not wait for the callback.
            LeanTween.delayedCall(1, () => {
                ZDDataManager.Instance.readZhandui_s401((succ, info) => {
                    if (succ) {
                        refreshData();
                        init();
                    }
                    else
                        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(() => {
                            GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("CommonConfirmPanel", "无法连接服务器\n请检查网络情况！", null, null);
                        });
                });
                selectPanel(1);
            });
        }
        else init();
    }

    public void createTeam() {
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("TeamCreatePanel");
    }

    public void showMyTeam() {
        if (ZDDataManager.myTeam != null)
            GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("TeamInfoPanel", ZDDataManager.myTeam);
    }

    public void showRule() {
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("WeekMatchRulePanel");
    }

    public void goMatch() {
        // The match number is saved before the refresh so that a new match that started in the
        // meantime can be detected.
        int curNum = ZDDataManager.matchNum;
        ZDDataManager.Instance.readZhandui_s401((succ, info) => {
            if (succ) {
                switch (ZDDataManager.matchStatus) {
                    case 0:
                    case 2:
                        init();
                        break;
                    case 1:
                        // A changed match number sends the player to scene 0 whichever confirm
                        // button is pressed.
                        if (ZDDataManager.matchNum != curNum) {
                            Action action = () => {
                                Application.LoadLevel(0);
                            };
                            GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("CommonConfirmPanel", "新的周赛已经开始，请重新登录游戏！", action, action);
                        }
                        else {
                            FindObjectOfType<FuncBoxControlScript>().ReSelectPanel(21);
                            MainScript.isWeekMatch = true;
                            hide();
                        }
                        break;
                }
            }
            else
                ShowTip(info, 1, Color.red);
        });
    }

    public void ShowTip(string content, float time, Color color) {
        Text txtTip = transform.FindChild("Tips").GetComponent<Text>();
        // Cancelling the running tweens lets a new tip restart cleanly from tipPos instead of
        // finishing the previous animation.
        LeanTween.cancel(txtTip.gameObject);
        txtTip.text = content;
        txtTip.color = color;
        txtTip.transform.localPosition = tipPos;
        txtTip.CrossFadeAlpha(1, 0.2f, true);
        LeanTween.scale(txtTip.gameObject, new Vector3(1, 1, 1), 0.2f);
        // The tip rises to local y 60 over time seconds, then fades and shrinks back to zero over
        // 0.2 seconds.
        LeanTween.moveLocalY(txtTip.gameObject, 60, time).setOnComplete(() => {
            txtTip.CrossFadeAlpha(0, 0.2f, true);
            LeanTween.scale(txtTip.gameObject, new Vector3(0, 0, 1), 0.2f);
        });
    }

    public void searchPid() {
        Transform pidTrans = transform.FindChild("txtSearchPid");
        if (pidTrans != null) {
            string pid = pidTrans.GetComponent<InputField>().text;
            Debug.Log("Search pid:" + pid);
            // The checks run in order: empty input, then the player's own team ID, then teams
            // already cached by ID or by name. Only input that passes all of them is sent to the
            // server search.
            if (pid == string.Empty) {
                ShowTip("请输入搜索内容", 1, Color.red);
                return;
            }
            if (ZDDataManager.myTeam != null && pid == ZDDataManager.myTeam.teamID) {
                ShowTip("请点击我的战队", 1, Color.red);
                return;
            }
            if (ZDDataManager.teams.ContainsKey(pid)) {
                ShowTip("已经缓存了该队信息，ID", 1, Color.red);
                return;
            }
            if (ZDDataManager.teamsName.ContainsKey(pid)) {
                ShowTip("已经缓存了该队信息，Name", 1, Color.red);
                return;
            }

            ZDDataManager.Instance.searchZhandui_s406(pid, (succ, info) => {
                if (succ) {
                    List<ZDDataManager.TeamData> datas = ZDDataManager.getListFromString(info);
                    clearItems(2);
                    createObj(listItem, datas, 2);
                    selectPanel(2);
                }
                else {
                    ShowTip(info, 1, Color.red);
                }
            });
        }
    }

    string getKeys(Hashtable hash) {
        string s = string.Empty;
        foreach (var key in hash.Keys) {
            s += key.ToString() + ",";
        }
        if (s.Length > 1)
            s = s.Remove(s.Length - 1);
        Debug.Log("s:" + s);
        return s;
    }

    public void selectPanel(int index) {
        // Exactly one of Panel0 to Panel2 stays active, and its tab button is made
        // non-interactive. A missing Btn child is skipped, but a missing Panel child throws.
        for (int i = 0; i < 3; i++) {
            transform.FindChild("Panel" + i).gameObject.SetActive(index == i);
            Transform btnTrans = transform.FindChild("Btn" + i);
            if (btnTrans)
                btnTrans.GetComponent<Button>().interactable = (index != i);
        }
    }

    void clearItems(int index) {
        Transform content = transform.FindChild("Panel" + index + "/ScrollView/Content");
        while (content != null && content.childCount > 0) {
            Transform obj = content.GetChild(0);
            // Destroy takes effect only at the end of the frame, so the child is unparented first.
            // Without this, childCount would never drop and the loop would not end.
            obj.SetParent(null, false);
            Destroy(obj.gameObject);
        }
    }

    void refreshData() {
        clearItems(0);
        clearItems(1);
        createObj(listItem, ZDDataManager.seasonList, 0);
        createObj(listItem, ZDDataManager.weekList, 1);
        // ZDDataManager.version must parse as a long, or long.Parse throws.
        transform.FindChild("Info/Time").GetComponent<Text>().text = new DateTime((long.Parse(ZDDataManager.version) + 62135625600000) * 10000).ToString("yyyy/MM/dd HH:mm:ss");
    }
}
