/*
 * One row in the team member list. init fills the member's number, head sprite, name and score,
 * tints the player's own row, and hides the invite and delete buttons where they do not apply.
 * invite and delete hand this row to the TeamMembersPanelScript found under the same root.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZDMemberListItemScript : MonoBehaviour {
    [HideInInspector]
    public ZDDataManager.TeamMember data;
    public static float interval = 120;
    TeamMembersPanelScript membersPanel;
    public void init(ZDDataManager.TeamMember data) {
        // invite and delete use this panel reference, so init must run before either is called.
        membersPanel = transform.root.GetComponentInChildren<TeamMembersPanelScript>();
        this.data = data;
        transform.FindChild("Num").GetComponent<Text>().text = data.num.ToString();
        transform.FindChild("head").GetComponent<Image>().sprite = ResourcesManager.Instance.loadFromCache("pet" + data.headImg) as Sprite;
        transform.FindChild("Name").GetComponent<Text>().text = data.name;
        transform.FindChild("Score").GetComponent<Text>().text = "个人积分：" + data.weekScore;
        if (data.pid == Game.Instance.pid)
            transform.FindChild("bg").GetComponent<Image>().color = new Color(1f, 0.89f, 0.88f);
        // The invite button is hidden for the player's own row, for members already invited, and
        // for members who are already friends.
        if (data.pid == Game.Instance.pid || FriendDataManager.Instance.invited(data.pid) || FriendDataManager.Instance.friendIDs.Contains(data.pid))
            transform.FindChild("btnInvite").gameObject.SetActive(false);
        // The delete button shows only on other members' rows, and only when the player is the
        // team leader. ZDDataManager.myTeam must be set here, because its leaderPID is read.
        if (data.pid == Game.Instance.pid || ZDDataManager.myTeam.leaderPID != Game.Instance.pid)
            transform.FindChild("btnDelete").gameObject.SetActive(false);
    }

    public void invite() {
        membersPanel.inviteFriend(this);
    }

    public void delete() {
        membersPanel.removeMember(this);
    }
}
