/*
 * Plays looping music with volume fades driven by Update. PlayTrack either starts the clip at zero
 * volume and fades it in, or, when audio is already playing, queues it in toChange and fades out
 * first. Update steps the fade on each frame. At zero it loads the queued clip and fades back up.
 * isSwitching, up, lerpProgress and toChange carry this state between frames.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour {

	public AudioSource audioSource;
	AudioClip toChange;
	bool isSwitching;
	float lerpProgress;
	bool up;
	float transsitionSpeed = 1f;

	public const string sleepMainMusic = "pet_sleep_music";
	public const string mainLoopMusic = "pet_ingame_music_final";
    public const string partyMusicDuckilng = "pet_party_new_v1";
    public const string partyMusicClassic = "pet_party_music_v3";
    public const string beautyContestMusic = "pet_beauty_contest_poprawka_music_applause";
    public const string lotteryAfterMusic = "pet_lottery_after_music";
    public const string lotteryAfterMusicAmbient = "pet_lottery_ambient_music";
    public const string lotteryMainMusic = "pet_lottery_music";

    public void Start(){
		// A stored value of 0, the default, means music is on.
		EnableMusic(PlayerPrefs.GetInt("toggleMusic", 0) == 0);
	}

	public void EnableMusic(bool value){
		this.audioSource.enabled = value;
	}

	public void PlayTrack(AudioClip track, float speed){
		transsitionSpeed = speed;
		if(!audioSource.isPlaying){
			SetAndPlay(track);
			isSwitching = true;
			up = true;
		} else {
			// Something playing: fade out first, from the current volume; Update swaps in toChange
			// at zero volume.
			toChange = track;
			isSwitching = true;
			up = false;
			// Starting from 1 - volume keeps the fade-out smooth: at volume 0.6 progress starts at
			// 0.4, and Lerp(1, 0, 0.4) gives 0.6, so there is no jump.
			lerpProgress = 1f - audioSource.volume;
		}
	}

	public void SetAndPlay(AudioClip track){
		// A null clip clears isSwitching and leaves the audio source as it is.
		if (track == null) {
			isSwitching = false;
			return;
		}
		
		audioSource.clip = track;
		audioSource.loop = true;
		audioSource.volume = 0;
		audioSource.Play();
	}

	public void Update(){
		if (isSwitching) {
			// End states are checked before stepping, so hitting full or zero volume is handled on
			// the next frame.
			if(audioSource.volume >= 1.0f && up){
				audioSource.volume = 1.0f;
				isSwitching = false;
				lerpProgress = 0;
			} else if(audioSource.volume <= 0.0f && !up){
				audioSource.volume = 0.0f;
				lerpProgress = 0;
				up = true;
				SetAndPlay(toChange);
			} else {
				// transsitionSpeed acts as a fade length in seconds: at 2 a full fade takes about
				// 2 seconds. At 0 the division gives infinity, Lerp clamps it, and the fade ends
				// in one frame.
				lerpProgress += Time.deltaTime / transsitionSpeed;
				if(up){
					audioSource.volume = Mathf.Lerp(0f, 1f, lerpProgress);
				} else {
					audioSource.volume = Mathf.Lerp(1f, 0f, lerpProgress);
				}
			}
		}
	}

}
