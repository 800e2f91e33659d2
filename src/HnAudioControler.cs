/*
 * Plays one looping background-music AudioSource and, on a separate AudioSource of the same
 * GameObject, short one-shot effects. init must run before the music methods, which use
 * bgMusicSource directly: setMusic stores the clip, and Play restarts it at maxVolume or fades it
 * in through coroutines. Pause mutes or fades to volume 0 while the source keeps playing, and
 * Resume raises the volume back to maxVolume. Most music calls first stop every coroutine on the
 * component, so a new fade cancels one in progress. Effects go through playSoundFx, which drops a
 * clip requested again within 0.1 s, tracked in a dictionary shared by all instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// basic audio control,this can be instead of SimpleAudioEngine
/// </summary>
public class HnAudioControler : MonoBehaviour
{
    protected AudioClip curBgMusic;
    protected AudioSource bgMusicSource;
    protected AudioSource soundFXSource;
    /// <summary>
    /// Ceiling for music volume: fades run between 0 and this value, and Resume treats reaching it
    /// as already resumed.
    /// </summary>
    protected float maxVolume = 0.4f;
    /// <summary>
    /// Maps a clip's instance id to the realtimeSinceStartup of its last accepted play; being
    /// static, the timestamps are shared across every instance and subclass.
    /// </summary>
    protected static Dictionary<int, float> fxSoundCached = new Dictionary<int, float>();

    public enum Fade
    {
        In,
        Out
    }



    public delegate void FadeCompleted();

    /// <summary>
    /// init the component.It has called in Awake function 
    /// </summary>
    public void init()
    {
        if (bgMusicSource == null)
        {
            bgMusicSource = this.gameObject.GetComponent<AudioSource>();
            if (bgMusicSource == null)
            {
                bgMusicSource = this.gameObject.AddComponent<AudioSource>();
            }
        }

        bgMusicSource.playOnAwake = false;
        bgMusicSource.loop = true;

        bgMusicSource.volume = maxVolume;
    }

    public void setMusic(AudioClip music)
    {
        // The new clip does not start here; it waits for a Play call.
        bgMusicSource.Stop();
        curBgMusic = music;
        bgMusicSource.clip = curBgMusic;
    }

    public void stopMusic()
    {
        bgMusicSource.Stop();
        curBgMusic = null;
    }

    /// <summary>
    /// for background music 
    /// </summary>
    public void Play()
    {
        Play(0, 0);
    }


    /// <summary>
    /// for background music 
    /// </summary>
    /// <param name="fadeInTime">fade in time.</param>
    public void Play(float fadeInTime)
    {
        Play(0, fadeInTime);
    }

    public void PlayOnce(float waittime, float fadeInTime)
    {
        Play(waittime, fadeInTime, false);
    }
    /// <summary>
    /// for background music 
    /// </summary>
    /// <param name="waittime">wait time.</param>
    public void Play(float waittime, float fadeInTime, bool isloop = true)
    {
        if (Game.Instance.musicIsOn)
        {
            bgMusicSource.Stop();
            // Reassigns curBgMusic so that a clip set by setMusic, or null after stopMusic, takes
            // effect.
            bgMusicSource.clip = curBgMusic;
            bgMusicSource.loop = isloop;

            // Also cancels delayed effects still waiting in playSoundFX, since they run as
            // coroutines on this component.
            StopAllCoroutines();
            // Only when both values are zero does the music start at once at full volume;
            // PlayOnce(0, 0) takes this path with looping off.
            if (waittime == 0 && fadeInTime == 0)
            {
                bgMusicSource.volume = maxVolume;
                bgMusicSource.Play();
            }
            else
                StartCoroutine(playAndFade(waittime, fadeInTime, Fade.In, null));
        }
    }



    IEnumerator playAndFade(float waittime, float timer, Fade fadeType, FadeCompleted completedFunc = null)
    {
        if (waittime > 0)
        {
            yield return new WaitForSeconds(waittime);
        }
        // Playback starts before the fade, so a fade-in is audible from near zero volume.
        bgMusicSource.Play();

        StartCoroutine(FadeAudio(timer, fadeType, completedFunc));
    }

    /// <summary>
    /// for background music 
    /// </summary>
    /// <param name="time">fade out time.</param>
    public void Pause(float time = 0, FadeCompleted completedFunc = null)
    {
        if (Game.Instance.musicIsOn)
        {
            // Volume 0 counts as already paused; the callback still runs immediately.
            if (bgMusicSource == null || bgMusicSource.volume == 0)
            {
                if (completedFunc != null)
                    completedFunc();
                return;
            }


            StopAllCoroutines();

            // Muting instead of stopping keeps the playback position, so Resume only needs to
            // raise the volume.
            if (time == 0)
                bgMusicSource.volume = 0;
            else
                StartCoroutine(FadeAudio(time, Fade.Out, completedFunc));

        }
        else
        {
            // With music turned off, the source is fully stopped instead of muted.
            bgMusicSource.Stop();
            if (completedFunc != null)
                completedFunc();
        }
    }

    public void Resume(float waittime = 0, float time = 0)
    {
        if (Game.Instance.musicIsOn)
        {
            // A source that Pause only muted is still playing, so it is not restarted here.
            if (!bgMusicSource.isPlaying)
                bgMusicSource.Play();
            // At full volume there is nothing to do, and running coroutines are left alone.
            if (bgMusicSource.volume == maxVolume)
                return;
            StopAllCoroutines();
            if (waittime == 0 && time == 0)
                bgMusicSource.volume = maxVolume;
            else
                StartCoroutine(resumeAndFade(waittime, time, Fade.In));
        }
    }

    IEnumerator resumeAndFade(float waittime, float timer, Fade fadeType)
    {
        if (waittime > 0)
        {
            yield return new WaitForSeconds(waittime);
        }
        StartCoroutine(FadeAudio(timer, fadeType, null));
    }

    /// <summary>
    /// Fades the background music volume.
    /// </summary>
    /// <param name="timer">time.</param>
    /// <param name="fadeType">FadeType.</param>
    public IEnumerator FadeAudio(float timer, Fade fadeType, FadeCompleted completedFunc = null)
    {
        // A partial volume becomes the fade start. For example, fading in from 0.2 goes 0.2 to
        // 0.4; from exactly 0 or maxVolume, the default start for the direction is used.
        float start = fadeType == Fade.In ? 0f : maxVolume;
        if (bgMusicSource.volume != 0 && bgMusicSource.volume != maxVolume)
            start = bgMusicSource.volume;
        float end = fadeType == Fade.In ? maxVolume : 0;
        if (timer > 0)
        {
            float elapsed = 0;
            // Volume is updated once every two fixed timesteps. The final step can push
            // elapsed/timer past 1, and Mathf.Lerp clamps it, so the volume ends exactly at end.
            float changetime = 2 * Time.fixedDeltaTime;
            while (elapsed <= timer)
            {
                elapsed += changetime;
                bgMusicSource.volume = Mathf.Lerp(start, end, elapsed / timer);
                yield return new WaitForSeconds(changetime);

            }
        }
        else
        {
            bgMusicSource.volume = end;
        }
        // Runs after the volume has reached its end value, or at once when timer is 0.
        if (completedFunc != null)
            completedFunc();
    }

    //simple Fx sound ,the sound need played only play once
    public void playSoundFx(AudioClip sound, float volume = 1, float waitTime = 0)
    {
        if (soundFXSource == null)
        {
            soundFXSource = this.gameObject.AddComponent<AudioSource>();
        }

        // A new effect is dropped while the previous one-shot is still sounding, and no timestamp
        // is recorded for it.
        if (sound != null && Game.Instance.soundIsOn && !soundFXSource.isPlaying)
        {
            int instanceid = sound.GetInstanceID();
            float curtime = Time.realtimeSinceStartup;
            if (fxSoundCached.ContainsKey(instanceid))
            {
                float lasttime = fxSoundCached[instanceid];
                // Example: a clip accepted at 10.00 s and requested again at 10.05 s is ignored,
                // and the timestamp stays 10.00. A request at 10.12 s plays and stores 10.12.
                if (curtime - lasttime < 0.1f)
                {
                    Debug.Log("ignore sound:" + sound.name);
                    //stop repeat play the same sound
                    return;
                }
                else
                    fxSoundCached[instanceid] = curtime;
            }
            else
            {
                fxSoundCached.Add(instanceid, curtime);
            }

            Debug.Log("play sound:" + sound.name);
            // The timestamp records the request time, not the later delayed play.
            if (waitTime > 0.0f)
                StartCoroutine(playSoundFX(sound, volume, waitTime));
            else
                soundFXSource.PlayOneShot(sound, volume);
        }
    }

    IEnumerator playSoundFX(AudioClip sound, float volume, float waitTime)
    {
        // If any music call stops all coroutines during this wait, the effect never plays.
        yield return new WaitForSeconds(waitTime);
        soundFXSource.PlayOneShot(sound, volume);
    }
}
