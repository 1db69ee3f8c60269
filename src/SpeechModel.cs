/*
 * Serializable list of pairs, each matching a key text to a response text.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SpeechModel
{
	[System.Serializable]
	public class SpeechPair
	{
		public string key;
		public string response;
	}

	public List<SpeechPair>	texts;
}
