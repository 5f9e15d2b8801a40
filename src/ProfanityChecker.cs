/*
 * Replaces a whole name with a fixed mask when its lowercase form contains any listed word, and
 * otherwise returns it unchanged.
 */
using System;
using UnityEngine;

public class ProfanityChecker  
{
	private const string censoredString = "******";
	
	private static string[] profaneWordList = {
	    "ass", "shit", "fuck", "cock", "cunt", "tits",
	    "bitch", "choad", "chode", "clit", "cooter",
	    "cum", "dildo", "douche", "dyke", "fag", "homo", "jiz",
	    "lesbo", "lezzie", "negro", "nigga", "niga", "niger", "nigger",
	    "niglet", "pecker", "penis", "piss", "pussy", "poon",
	    "queef", "queer", "rimjob", "renob", "twat", "wank", "whore"
	};
	
	public static string ProfaneCheck(string argOrig)
	{
		string filteredName = argOrig;

		//use lower case name while checking
		string origNameCheck = argOrig.ToLower();
		
		int index  = -1;
		bool found = false;
				
		foreach(string profaneWord in profaneWordList)
		{ 
			index = -1;
			
			// Matching is by substring, so a listed word inside a longer name also counts; the
			// first hit ends the search.
			index = origNameCheck.IndexOf(profaneWord,0);
			
			if(index >= 0)
			{
				found = true;
				break;
			}
		}
		
		if(found)
		{
			// The mask replaces the entire name, not just the matched part.
			filteredName = censoredString;
		}
			
		return filteredName;
	}
}
