/*
 * One row in a team ranking list. init fills the rank, name, member count and score, choosing the
 * season or week score by list type. A click opens TeamInfoPanel for that team.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ZDMatchListItemScript : MonoBehaviour, IPointerClickHandler {
    private ZDDataManager.TeamData data;

    // Use this for initialization
    public void init(ZDDataManager.TeamData data, int type) {
        this.data = data;
        transform.FindChild("Num").GetComponent<Text>().text = data.num.ToString();
        transform.FindChild("Name").GetComponent<Text>().text = data.name;
        transform.FindChild("Count").GetComponent<Text>().text = "成员：" + data.count + "人";
        // Only type 0, the season list, shows seasonScore; the week list and search results (types
        // 1 and 2) show weekScore.
        string score = type == 0 ? data.seasonScore.ToString() : data.weekScore.ToString();
        transform.FindChild("Score").GetComponent<Text>().text = "战队积分：" + score;
    }

    public void OnPointerClick(PointerEventData eventData) {
        // When the row is the player's own team and ZDDataManager.myTeam is set, the cached myTeam
        // object is shown instead of this row's data.
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("TeamInfoPanel", data.teamID == Game.Instance.zdid && ZDDataManager.myTeam != null ? ZDDataManager.myTeam : data);
    }
}
