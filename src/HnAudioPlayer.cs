/*
 * Gives the game's clips to the base controller through a singleton: the first Awake stores the
 * static instance and calls init. Music methods swap the clip with setMusic and then Play, while
 * the stop methods use Pause, which fades the source to silence but leaves it playing. Effect
 * methods forward one clip each to playSoundFx, with its volume and optional delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HnAudioPlayer : HnAudioControler
{
    public AudioClip bgMusic1;//登录界面背景音乐
    public AudioClip bgMusic2;//游戏界面背景音乐
    public AudioClip btnclick;
    public AudioClip clickOpen;
    public AudioClip popwin;
    public AudioClip closewin;
    public AudioClip qiandao;
    public AudioClip usepower;
    public AudioClip win;
    public AudioClip lose;
    public AudioClip tip;


    public static HnAudioPlayer instance;
    /// <summary>
    /// Counts steps of the playMain cycle that picks which clip plays next.
    /// </summary>
    int mainbgtime;

    void Awake()
    {
        // Only the first component becomes instance and calls init; any later one leaves both
        // untouched.
        if (instance == null)
        {
            instance = this;
            init();
        }
    }

   
   
    #region 登录界面背景音乐控制

    /// <summary>
    /// 播放登录界面背景音乐
    /// </summary>
    public void playLoginMusic()
    {
        setMusic(bgMusic1);
        Play();
    }

    IEnumerator playBgMusic2(float waittime)
    {
        if (waittime > 0)
        {

            yield return new WaitForSeconds(waittime);

        }
        setMusic(bgMusic2);
        Play();
    }

    /// <summary>
    /// 停止登录界面背景音乐
    /// </summary>
    public void stopLoginMusic()
    {
        // Fades to volume 0 over 0.5 s; the source keeps playing silently.
        Pause(0.5f);
    }
    #endregion



    #region 游戏界面背景音乐控制
    /// <summary>
    /// 播放游戏界面背景音乐
    /// </summary>
    public void playMainMusic()
    {
        // Returns only while bgMusic2 is heard. A source muted by Pause still reports playing,
        // so that alone does not count.
        if (bgMusicSource.isPlaying && bgMusicSource.clip == bgMusic2 && bgMusicSource.volume > 0)
            return;
        setMusic(bgMusic2);
        // Restarts bgMusic2 from its beginning with a 0.5 s fade-in.
        Play(0, 0.5f);
    }

    /// <summary>
    /// Trace: count 0 fades out and plays bgMusic2 once. Counts 1 to 5 play bgMusic1 once. Count 5
    /// resets to 0 and waits 24 s; otherwise the count increments and the next step waits 27.201 s.
    /// </summary>
    IEnumerator playMain(float waittime)
    {
        if (waittime > 0)
        {
            yield return new WaitForSeconds(waittime);
        }

        if (mainbgtime == 0)
        {
            StartCoroutine(FadeAudio(2, Fade.Out));
            // Waits out the 2 s fade before the current clip is stopped.
            yield return new WaitForSeconds(2);
            stopMusic();
            setMusic(bgMusic2);
            PlayOnce(0, 0.5f);
        }
        else
        {
            // setMusic also stops the source, so it is skipped when bgMusic1 is already set.
            if (bgMusicSource.clip != bgMusic1)
                setMusic(bgMusic1);
            PlayOnce(0, 0);
        }

        if (mainbgtime == 5)
        {
            mainbgtime = 0;
            StartCoroutine(playMain(24));
        }
        else
        {
            mainbgtime++;

            StartCoroutine(playMain(27.201f));
        }

    }

    /// <summary>
    /// 停止游戏界面背景音乐
    /// </summary>
    public void stopMainMusic()
    {
        Pause(1);
    }
    #endregion

    #region 音效

    /// <summary>播放按钮点击音效</summary>
    public void playSoundBtnClick()
    {
        playSoundFx(btnclick);
    }

    /// <summary>播放礼物提示音效</summary>
    public void playSoundGiftTip()
    {
        playSoundFx(tip);
    }

    /// <summary>播放打开框框音效</summary>
    public void playPopWindow()
    {
        // Passes 2 as the PlayOneShot volume scale, above the default of 1.
        playSoundFx(clickOpen, 2);
    }

    /// <summary>播放关闭框框音效</summary>
    public void playCloseWindow()
    {
        playSoundFx(closewin);
    }


    public void playUsePower(float waittime = 0)
    {
        // The delay goes to the base method, which checks repeats at request time.
        playSoundFx(usepower, 0.8f, waittime);
    }

    public void playQianDao()
    {
        playSoundFx(qiandao);
    }



    public void playWin()
    {
        playSoundFx(win);
    }

    public void playLose()
    {
        playSoundFx(lose);
    }

    #endregion

}
