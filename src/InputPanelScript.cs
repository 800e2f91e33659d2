/*
 * Shows a name-entry panel prefilled with the stored player name. On confirm, it posts the typed
 * name to the game server with action "s206", the player id, an empty image string and a digest of
 * those same values joined in order. A reply of "1" stores the name, re-inits the client panel,
 * saves and hides the popup; a "0" reply or a network error changes nothing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class InputPanelScript : MonoBehaviour
{
	public InputPanelScript ()
	{
	}
	
	public void hide ()
	{
		GameObject.Find ("PopupPanel").GetComponent<PopUpPanelScript> ().hideCurrent (null);
	}

	public void show ()
	{
		transform.gameObject.SetActive (true);
		transform.FindChild ("InputField").GetComponent<InputField> ().text = Game.Instance.pname;
	}

	public void confirm ()
	{
		var name = transform.FindChild ("InputField/Text").GetComponent<Text> ().text;
		var pimg = string.Empty;
		updateUserInfo_s206 (name, pimg);
	}

	void updateUserInfo_s206 (string name, string pimg)
	{
		var form = new WWWForm ();
		form.AddField ("a", "s206");
		form.AddField ("p", Game.Instance.pid);
		form.AddField ("r", name);
		form.AddField ("s", pimg);
		var md5 = CommonUtils.md5Digest ("s206" + Game.Instance.pid + name + pimg);
		form.AddField ("c", md5);
		StartCoroutine (updateUserInfo_s206_request (form));
	}

	IEnumerator updateUserInfo_s206_request (WWWForm form)
	{
		var w = new WWW (Game.Instance.serverurl, form);
		yield return w;
		if (w.isDone) {
			if (w.error != null) {
				Debug.Log ("网络连接错误:" + w.error);
			} else {
				if (w.text.Equals ("0")) {
					yield break;
				} else if (w.text.Equals ("1")) {
					Debug.Log (w.text);
					// The name is read again from the field here, so text typed while the request
					// was pending is what gets stored.
					Game.Instance.pname = transform.FindChild ("InputField/Text").GetComponent<Text> ().text; 
					GameObject.Find ("PopupPanel").GetComponent<PopUpPanelScript> ().getObjByName ("ClientPanel").GetComponent<ClientPanelScript> ().init (); 
					Game.Instance.save ();
					hide ();
				}
			}
		}
	}
}
