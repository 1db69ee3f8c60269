/*
 * Returns localized text for an entry key. When no language is given, it uses the PlayerPrefs
 * language, defaulting to en. On missing data it returns marker strings instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class Lockit
{
	public Dictionary<string, textModel> entries;

	public string Get(string entry, string lang = "none", params object[] parameters)
	{
		if (entries == null)
			//in case of parsing error -> avoid exception. just show some junk
			return "parsing error";
		
		string language = lang.Equals ("none") ? PlayerPrefs.GetString ("language", "en") : lang;
		
		if (entries.ContainsKey(entry))
			return entries [entry].Get (language, entry, parameters);
		
		return "(missing_entry: " + entry + ")";
	}

	public List<string> getSupportedLanguages()
	{
		// Supported languages are read from the welcome_header entry's keys, so that entry must
		// exist and list every language.
		textModel model = entries["welcome_header"];

		List<string> supportedLangs = new List<string>();

		foreach(var pair in model.entries)
		{
			supportedLangs.Add(pair.Key);
		}

		return supportedLangs;
	}
}
