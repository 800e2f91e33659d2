/*
 * Confirmation popup: show stores the message text and two callbacks, and confirm or hide closes
 * the current popup through PopupPanel, then runs the matching callback if it is not null.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonConfirmScript : MonoBehaviour 
{
	private System.Action confirmCallback;
	private System.Action cancelCallback;

	public void show(string content, System.Action confirmCallback, System.Action cancelCallback)
	{
        // Defaults are centered text, and a font size of 0 keeps the current size.
        show(content, confirmCallback, cancelCallback, TextAnchor.MiddleCenter, 0);
	}

    public void show(string content, System.Action confirmCallback, System.Action cancelCallback, TextAnchor align, int fontSize)
    {
        Text contentText = transform.FindChild("Text").GetComponent<Text>();
        contentText.alignment = align;
        if (fontSize > 0)
        {
            contentText.fontSize = fontSize;   
        }

        transform.FindChild("Text").GetComponent<Text>().text = content;
        // Each call replaces the earlier callbacks, so only the latest show's actions can fire.
        this.confirmCallback = confirmCallback;
        this.cancelCallback = cancelCallback;
    }

	public void hide()
	{
		// The popup is closed before the callback runs.
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
		if(cancelCallback != null){
			cancelCallback();
		}
	}

	public void confirm()
	{
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(null);
		if(confirmCallback != null){
			confirmCallback();
		}
	}
}
