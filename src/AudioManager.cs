/*
 * Plays one-shot and looping sound effects by spawning a GameObject with an AudioSource for each
 * sound, and passes music on to musicManager. Clips are looked up by name, first in the inspector
 * list audioClips and then in the asset bundle. Each spawned object is stored in audioObjects
 * under an increasing integer id, which callers use to cancel or query that sound. One-shot
 * entries remove themselves from audioObjects after the clip ends. The sfx on/off flag is saved in
 * PlayerPrefs and read in Start; while it is off, no objects are created and -1 is returned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

//
// This behavior manages all audio, including audio position and clips.
//
public class AudioManager : MonoBehaviour {

	public MusicManager musicManager;

	public List<AudioClip> audioClips;
	/// <summary>
	/// Next id to hand out; it starts at 0 and only grows, so it never collides with the -1 failure
	/// value.
	/// </summary>
	private int uniqueAudioId;

	// Use this for initialization
	public void Start () {
		//if we have this key, we leave the state, if we don't either set it at 0 or if we hit mute, set to 1 and save it to PlayerPrefs 1 means muted
		isEnabled = PlayerPrefs.GetInt("toggleSfx", 0) == 0 ? true : false ;
	}

	private bool isEnabled = true;

	/// <summary>
	/// Muting affects only sounds started later; objects already in audioObjects keep playing.
	/// </summary>
	public void Enable(bool enable){
		isEnabled = enable;
		PlayerPrefs.SetInt("toggleSfx", enable ? 0 : 1);
	}

	public string getCurrentMusicName(){
		string name = "Sound Of Slience";
		if(musicManager.audioSource.clip != null){
			name = musicManager.audioSource.clip.name;
		}
		return string.Format("Current music: {0}", name);
	}
// using an extra dictionary for caching purposes
	private Dictionary<string, AudioClip> _audioDictionary;
	/// <summary>
	/// Built once on first access. Null entries are skipped, and a later clip with the same name
	/// replaces an earlier one. Clips added to audioClips afterwards are not seen.
	/// </summary>
	private Dictionary<string, AudioClip> audioDictionary{
		get{
			if(_audioDictionary == null){
				_audioDictionary = new Dictionary<string, AudioClip>();
				for(int i = 0; i < audioClips.Count; i++){
					if(audioClips[i] != null){
						_audioDictionary[audioClips[i].name] = audioClips[i];
					}
				}
			}
			return _audioDictionary;
		}
	}

	// #####################################
	// play audio going to bundle and checking
	// #####################################

	public AudioClip getAudioClip(string name){
		if(audioDictionary.ContainsKey(name)){
			return audioDictionary[name];
		}
		// Bundle results are not added to the dictionary, so each request for such a name loads
		// from the bundle again.
		AudioClip clip = _.assetBundle.LoadAsset<AudioClip>(name);
		if(clip == null){
			Debug.Log(string.Format("No audio clip: {0}", name));
		}
		return clip;
	}

	public int playAudio(string name, bool looping = false, float volume = 1){
		AudioClip clip = getAudioClip(name);
		if(clip == null){
			return -1;
		}
		// Returns the id from createAudioObject, or -1 when the clip is missing or sound is muted.
		return createAudioObject(clip, looping, volume);
	}

	public delegate IEnumerator CreateWithWait(float time, AudioClip toPlay, Action<int> afterCreate, bool looping);
	public void playAudio(string name, float time, Action<int> afterCreate, bool looping = false){
		AudioClip clip = getAudioClip(name);
		if(clip == null || time < 0){
			return;
		}

		// Volume is always 1 here. The id reaches afterCreate only after the delay, and nothing is
		// played when afterCreate is null.
		StartCoroutine(CreateAudioWithWait(time, clip, afterCreate, looping));
	}

	// #####################################
	// play audio clip (without going to bundle)
	// #####################################
	
	public int playAudioClip(AudioClip clip, bool looping = false, float volume = 1){
		if(clip == null){
			return -1;
		}
		return createAudioObject(clip, looping, volume);
	}

	public void playAudioClip(AudioClip clip, float time, Action<int> afterCreate, bool looping = false){
		if(clip == null || time < 0){
			return;
		}
		StartCoroutine(CreateAudioWithWait(time, clip, afterCreate, looping));
	}

	// #####################################
	// music
	// #####################################
	
	public void playTrack(string name, float transitionSpeed = 1){
		AudioClip clip = getAudioClip(name);
		// clip is null when the name is unknown; it is passed on unchanged.
		musicManager.PlayTrack(clip, transitionSpeed);
	}

	// #####################################
	// canceling
	// #####################################
	
	public void CancelTrackWithIdOrName(int uniqueId, string name = ""){
		GameObject objectToDelete = null;

		// The id lookup wins. The name is searched only when the id is unknown and the name is
		// non-empty, and the first object whose GameObject name matches is taken.
		if(audioObjects.ContainsKey(uniqueId)){
			objectToDelete = audioObjects[uniqueId];
		}else if(name != string.Empty){
			// let it cost O(n)
			foreach(KeyValuePair<int,GameObject> audioObject in audioObjects){
				if(audioObject.Value.name == name){
					uniqueId = audioObject.Key;
					objectToDelete = audioObjects[uniqueId];
					break;
				}
			}

		}
		// Unity's overloaded null check means an already destroyed object is not destroyed again,
		// but its entry is still removed below.
		if(audioObjects.ContainsKey(uniqueId) && audioObjects[uniqueId] != null){
			Destroy(objectToDelete);
		}
		if(audioObjects.ContainsKey(uniqueId)){
			audioObjects.Remove(uniqueId);
		}
	}

	public bool CheckIfPlaying(int id){
		// A destroyed object compares equal to null in Unity, so an entry whose object is gone
		// reads as not playing.
		return audioObjects.ContainsKey(id) && audioObjects[id] != null;
	}

	// #####################################
	// DEBUG
	// #####################################
	
	private Dictionary<int, GameObject> audioObjects = new Dictionary<int, GameObject>();
	public List<string> getDebugListOfAudioObjects(){
		List<string> results = new List<string>();
		foreach(KeyValuePair<int, GameObject> o in audioObjects){
			// Each entry becomes "id : name", e.g. "3 : Click".
			results.Add(string.Format("{0} : {1}", o.Key, o.Value.name));
		}
		return results;
	}

	// #####################################
	// PRIVATES
	// #####################################

	private int createAudioObject(AudioClip clip, bool looping, float volume = 1){
		if(!isEnabled){
			return -1;
		}

		GameObject toCreate = null;
		if(!looping){
			// Only one-shots get DestroyMe. Looping entries have no removal callback, so they stay
			// in audioObjects until CancelTrackWithIdOrName removes them.
			toCreate = new GameObject(clip.name, typeof(AudioSource), typeof(DestroyMe));
		}else{
			toCreate = new GameObject(clip.name, typeof(AudioSource));
		}

		int soundKey = uniqueAudioId++;
		audioObjects[soundKey] = toCreate;

		if(!looping){
			// Init gets a delay 1% longer than the clip, e.g. 2 s becomes 2.02 s, and a callback
			// that drops this id from audioObjects.
			toCreate.GetComponent<DestroyMe>().Init(clip.length * 1.01f, ()=>{
				if(audioObjects.ContainsKey(soundKey)){
					audioObjects.Remove(soundKey);
				}
			});
		}
		
		AudioSource audioSource = toCreate.GetComponent<AudioSource>();
		audioSource.volume = volume;
		audioSource.clip = clip;
		audioSource.loop = looping;
		audioSource.Play();

		return soundKey;
	}

	private IEnumerator CreateAudioWithWait(float time, AudioClip toPlay, Action<int> afterCreate, bool looping){
		// WaitForSeconds counts scaled time, so the delay stretches or stalls with Time.timeScale.
		yield return new WaitForSeconds(time);
		if(afterCreate != null){
			afterCreate(createAudioObject(toPlay, looping));
		}
	}
}
