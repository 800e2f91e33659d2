// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using UnityEngine;

/// <summary>One sound effect or music source of the board: the AudioSource beside it.</summary>
public class SoundFx : MonoBehaviour
{
	public void play()
	{
		if (GetComponentInParent<AudioPlayer>().enableSoundFX) audio.Play();
	}
}

/// <summary>The board's music and sound effects (on "GameManagerPanel"), on and off as the save says.</summary>
public class AudioPlayer : MonoBehaviour
{
	public SoundFx bgmPlayer;
	public bool enableMusic = true;
	public bool enableSoundFX = true;

	public SoundFx toolHammerFx;
	public SoundFx toolVHFx;
	public SoundFx toolSwitchFx;
	public SoundFx readyGoFx;
	public SoundFx bossHitFx;
	public SoundFx bossDieFx;
	public SoundFx bossSummonFx;
	public SoundFx bossCastFx;
	public SoundFx monsterHitFx;
	public SoundFx monsterDieFx;
	public SoundFx monsterCastFx;
	public SoundFx monsterCastIceFx;
	public SoundFx monsterIceHitFx;
	public SoundFx chestOpenFx;
	public SoundFx rockPanelHitFx;
	public SoundFx treasureCollectedFx;

	void Start()
	{
		enableSoundFX = Game.Instance.soundIsOn;
		enableMusic = Game.Instance.musicIsOn;
		if (enableMusic) bgmPlayer.audio.Play();
	}

	public void toggleBGM()
	{
		enableMusic = !enableMusic;
		if (enableMusic) bgmPlayer.audio.Play();
		else bgmPlayer.audio.Pause();
	}
}
