/*
 * Drives the pause popup: its music and sound toggles, its navigation buttons, and a level report
 * sent when the player retries from pause. Start looks up the audio player and the two toggles and
 * shows the saved settings on them. Each toggle handler copies the toggle state into
 * Game.Instance, updates the Off overlay, the tip text and the AudioPlayer, then saves. show and
 * hide pause and resume the game through WinningConditions. PauseRetryLevel posts the report in a
 * coroutine and opens the play panel without waiting for the reply.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PausePanelScript : MonoBehaviour
{
  AudioPlayer ap;  
  Toggle musicToggle;
  Toggle soundToggle;
  
  void Awake()
  {
  }
  
  // Use this for initialization
  void Start ()
  {
    init();  
  }	  
  
  private void init()
  {
    GameObject go = GameObject.Find("GameManagerPanel");
    if(null != go) {
      // ap stays null when the GameManagerPanel object is absent, and resetMusic and resetSound
      // then skip their audio steps.
      ap = go.GetComponent<AudioPlayer>();
    }
    
    musicToggle = GameObject.Find("PopupCanvas").transform.FindChild("PopupPanel").FindChild("PausePanel/MusicPanel/Music").GetComponent<Toggle>();
    musicToggle.isOn = Game.Instance.musicIsOn;
    soundToggle = GameObject.Find("PopupCanvas").transform.FindChild("PopupPanel").FindChild("PausePanel/MusicPanel/Sound").GetComponent<Toggle>();
    soundToggle.isOn = Game.Instance.soundIsOn;
  }
  
  //重置音乐配置      
  private void resetMusic(bool on){
    HnAudioPlayer.instance.playSoundBtnClick();
    
    Transform popPanel = GameObject.Find("PopupCanvas").transform.FindChild("PopupPanel");
    
    Transform btn_open_music = popPanel.FindChild("PausePanel/MusicPanel/Music");
    if(btn_open_music){
      Transform btn_open_off = btn_open_music.FindChild("Off");
      if(null != btn_open_off){
        // The Off child is visible only while the setting is off.
        btn_open_off.gameObject.SetActive(!on);
      }
      
      Transform desTxt = btn_open_music.parent.FindChild("MusicTip");      
      if(null != desTxt){         
        desTxt.GetComponent<Text>().text = on?"音乐已开启":"音乐已关闭";
      }
      
      if(null != ap) {
        // Music is paused only when a clip is actually playing. Turning music on calls Play in
        // every case, and turning it off with nothing playing only clears enableMusic.
        if(null != ap.bgmPlayer.audio.clip && ap.bgmPlayer.audio.isPlaying && !on) {
          ap.bgmPlayer.audio.Pause();
          ap.enableMusic = false;
        }else if(on) {
          ap.bgmPlayer.audio.Play();
          ap.enableMusic = true;
        }else{
          ap.enableMusic = false;
        }
      }
    }
  }
  
  //重置音效配置
  private void resetSound(bool on){
    HnAudioPlayer.instance.playSoundBtnClick();
    
    Transform popPanel = GameObject.Find("PopupCanvas").transform.FindChild("PopupPanel");
    
    Transform btn_open_sound = popPanel.FindChild("PausePanel/MusicPanel/Sound");
    if(btn_open_sound){
      Transform btn_open_off = btn_open_sound.FindChild("Off");
      if(null != btn_open_off){
        btn_open_off.gameObject.SetActive(!on);
      }
      
      Transform desTxt = btn_open_sound.parent.FindChild("SoundTip");      
      if(null != desTxt){         
        desTxt.GetComponent<Text>().text = on?"音效已开启":"音效已关闭";
      }
      
      if(null != ap)
      {
        // Sound effects are switched by the flag alone, with no playback to stop.
        ap.enableSoundFX = on;
      }
    }
  }
  
  public void BackToMain()
  {
    // Marks the level as failed before loading the main scene.
    MainScript.initLevel();
    MainScript.isFail = true;
    Application.LoadLevel("main");
  }
  
  //to next stage
  public void Next()
  {
    Application.LoadLevel("main");
  }    
  
  public void RetryLevel()
  {
    PopUpPanelScript ppc = GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>();
    // Retrying reopens PlayPanel through the popup manager, not by loading a scene.
    ppc.show("PlayPanel",true);            
  }
	
  public void PauseRetryLevel(){
    // The report is sent before the play panel opens, and the request coroutine is not awaited.
    sendDataToServer();
    RetryLevel();
  }
  
  //切换背景音乐
  public void ToggleMusic(){
    bool on = musicToggle.isOn;
    Game.Instance.musicIsOn = on;
    resetMusic(on);
    Game.Instance.save();
  }
  
  //切换游戏音效
  public void ToggleSound(){
    bool on = soundToggle.isOn;
    Game.Instance.soundIsOn = on;
    resetSound(on); 
    Game.Instance.save();
  }
  
  public void show() {
    Object.FindObjectOfType<WinningConditions>().game_pause();
  }
  
  public void hide()
  {
    Object.FindObjectOfType<WinningConditions>().game_continue();

    GameObject goPopup = GameObject.Find("PopupPanel");
    PopUpPanelScript ppps = goPopup.GetComponent<PopUpPanelScript>();
    ppps.hideCurrent(null);
  }
  
  //暂停和重试，会提交通关记录
  private void sendDataToServer() {
    // Builds a ';'-separated record of a leading 0, level index, real level type, 2 as the outcome
    // field, time, the comma-joined tool use counts, 0 for hints, allowed moves and total moves.
    // Total moves counts each supply used as 5 moves, so 20 moves with 2 supplies gives 30.
    string str = "0";
    str += ";" + MainScript.curLevelIndex.value;
    str += ";" + MainScript.lwc.realLevelType;
    //3.user is winning
    str += ";" + 2;
    //5.spendTime
    str += ";" + JMFUtils.wc.winTime;
    //6.useTools
    str += ";" + getStr(JMFUtils.wc.useTools);
    //7.hintUsed
    str += ";" + 0;
    //8.allowedMoves
    str += ";" + JMFUtils.wc.lwc.allowedMoves;
    //9.totoalMoves
    str += ";" + (JMFUtils.gm.moves + JMFUtils.wc.supplyUsed * 5);
    Debug.Log("lose info:" + str);

    //4.verification
    WWWForm form = new WWWForm();    
    form.AddField ("a", "s201");
    form.AddField ("p", Game.Instance.pid);
    form.AddField ("r", str);
    
    // The check field is an MD5 digest of the action value followed by the player id.
    string verification = CommonUtils.md5Digest("s201" + Game.Instance.pid);
    form.AddField ("c", verification);
    
    StartCoroutine (sendDataToServer_request (form));   
  }
  
  /// <summary>
  /// Joins the values with commas and drops the trailing one, so {1,0,2} gives "1,0,2"; a null or
  /// empty array gives an empty string.
  /// </summary>
  private string getStr(int[] list){
    string str = string.Empty;
    if(null != list){
      for(int i=0;i<list.Length;i++){
        str += ""+list[i]+",";
      }
      if(str.Length > 0){
        str = str.Substring(0,str.Length-1);
      }
    }
    return str;
  }
  
  private IEnumerator sendDataToServer_request(WWWForm form)
  {
    Debug.Log("向服务器发送请求（提交通关信息）："+Game.Instance.serverurl);      
    WWW w = new WWW (Game.Instance.serverurl,form);      
    yield return w;
    // Only a reply body of exactly "1" counts as saved; any other body, or a network error, is
    // only logged.
    if (w.isDone) {
      if(null != w.error) {
        Debug.Log("网络连接错误:"+w.error);
      }else {
        if(w.text.Equals("1")){
          Debug.Log("通关信息保存成功");          
        }else{          
          Debug.Log("通关信息保存失败，需要将通关信息缓存在本地");
        }
      }
    }
  }
}
