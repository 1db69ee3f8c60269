/*
 * Stores ints, floats and strings in Unity PlayerPrefs under keys prefixed with the auth id and an
 * underscore, so values for different auth ids stay apart; for example, authId "42" with key
 * "energy" is stored as "42_energy". Getters return the given default, or PlayerPrefs' own default
 * for strings, when the key is missing.
 */
using UnityEngine;

public class Cookies
{
	private string PREFIX;
	public Cookies(string authId){
		PREFIX = authId + "_";
	} 	
	public void SetInt(string key, int value){
		PlayerPrefs.SetInt (PREFIX + key, value);
	}

	public int GetInt(string key, int defaultValue = 0){
		return PlayerPrefs.GetInt (PREFIX + key, defaultValue);
	}

	public void SetFloat(string key, float value){
		PlayerPrefs.SetFloat (PREFIX + key, value);
	}
		
	public float GetFloat(string key, float defaultValue = 0){
		return PlayerPrefs.GetFloat (PREFIX + key, defaultValue);
	}

	public void SetString(string key, string value){
		PlayerPrefs.SetString (PREFIX + key, value);
	}
		
	public string GetString(string key){
		return PlayerPrefs.GetString (PREFIX + key);
	}

}
