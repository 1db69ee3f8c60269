/*
 * Returns the text stored in entries for a language, formatting it with String.Format when
 * arguments are given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;


public class textModel{
	public Dictionary<string, string> entries;
	
	public string Get(string lang, string key, object[] parameters = null){
		if (entries == null)
			return "parsing error";

		if (entries.ContainsKey(lang)){
			// Uses invariant culture with a space as the group separator, so {0:N0} with 1234567
			// gives "1 234 567".
			if (parameters != null && parameters.Length > 0){
				NumberFormatInfo numberFormat = (NumberFormatInfo)System.Globalization.CultureInfo.InvariantCulture.NumberFormat.Clone();
				numberFormat.NumberGroupSeparator = " ";
				//GroupSeperator
				return String.Format(numberFormat, entries[lang], parameters);
			} else {
				return entries[lang];
			}
		} else {
			// An unknown language returns a marker text naming both the language and the key.
			return "(missing: "+ lang + ":" + key + ")";
		}
	}
}
