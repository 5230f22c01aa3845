/*
 * Holds the localized label dictionary that the JSON deserializer fills when GameInfo.Strings
 * loads a strings file.
 */
using System.Collections.Generic;

public class Texts
{
	public Texts()
	{
	}

	public Dictionary<string, string> Labels {get;set;}
}
