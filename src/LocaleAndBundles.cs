/*
 * Pairs a Lockit locale with a list of named, versioned bundle URLs.
 */
using System.Collections.Generic;

public class LocaleAndBundles
{
	public List<Bundle> bundles;
	public Lockit locale;
	public class Bundle
	{
		public string name;
		public int version;
		public string url;
	}
}
