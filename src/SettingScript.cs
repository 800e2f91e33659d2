/*
 * Settings popup that keeps the music and sound toggles in sync with Game.Instance.musicIsOn and
 * soundIsOn. It applies changes to the audio players, saves them, and opens the player info popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingScript : MonoBehaviour {

	AudioPlayer ap;

	private Toggle musicToggle;
	private Toggle soundToggle;
	
	// Use this for initialization
	void Awake () {
		
		// The AudioPlayer is optional: when GameManagerPanel is absent, ap stays null and the
		// toggles change only the settings and HnAudioPlayer.
		GameObject obj = GameObject.Find("GameManagerPanel");
		if(obj != null){
			ap = obj.GetComponent<AudioPlayer>();
		}

	}
	void Start () {
		musicToggle = transform.Find("ToggleMusic").GetComponent<Toggle>();
		soundToggle = transform.Find("ToggleSound").GetComponent<Toggle>();
		
		reset();
	}
	void reset(){
		musicToggle.isOn = Game.Instance.musicIsOn;
		soundToggle.isOn = Game.Instance.soundIsOn;
		
		// Each toggle's Off child is shown while its setting is off.
		musicToggle.transform.FindChild("Off").gameObject.SetActive(!musicToggle.isOn);
		soundToggle.transform.FindChild("Off").gameObject.SetActive(!soundToggle.isOn);
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void ToggleMusic(){
		HnAudioPlayer.instance.playSoundBtnClick();
		
		// The toggle's new state becomes the stored setting before audio is updated, and
		// Game.Instance.save persists it at the end.
		Game.Instance.musicIsOn = musicToggle.isOn;
		Transform offTrans = musicToggle.transform.FindChild("Off");
		if(offTrans != null){
			offTrans.gameObject.SetActive(!musicToggle.isOn);
		}
        if (ap != null)
        {
            ap.toggleBGM();
        }
		if (Game.Instance.musicIsOn)
		{
			HnAudioPlayer.instance.playMainMusic();
		}
		else
		{
			HnAudioPlayer.instance.stopMusic();
		}
                
        Game.Instance.save();
    }
	public void ToggleSound(){
		HnAudioPlayer.instance.playSoundBtnClick();
		
		Game.Instance.soundIsOn = soundToggle.isOn;
		Transform offTrans = soundToggle.transform.FindChild("Off");
		if(offTrans != null){
			offTrans.gameObject.SetActive(!soundToggle.isOn);
		}
		if(ap != null){
			// Sound effects on the scene's AudioPlayer follow the toggle.
			ap.enableSoundFX = soundToggle.isOn;
		}
        Game.Instance.save();
    }
	public void openPlayerInfoPanel(){
		HnAudioPlayer.instance.playSoundBtnClick();
		
		GameObject PopupPanel = GameObject.Find("PopupPanel");
		PopupPanel.GetComponent<PopUpPanelScript>().showModal("PlayerInfoPanel");
	}
}
