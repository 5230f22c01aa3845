/*
 * Holds game-wide static state: sound and language settings kept in PlayerPrefs, tutorial stage,
 * upgrade prices and gains, level counts, colours, and a chunk relation table parsed from text.
 * SetAllBehaviour must run before GetRelations, since it builds both chunks and the matrix.
 * Language is kept as an index into languageModeValues, set by SetupLocalLanguage or
 * GetLanguageIndex. Strings loads the matching localized file on first use and caches it until
 * ReloadLanguage.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public enum SoundMode
{
	on,
	sfx,
	off
}
[System.Serializable]
public enum LanguageMode
{
	ru_ru,
	pt_pt,
	fr_fr,
	es_es,
	zh_hk,
	tr_tr,
	de_de,
	ka_ge,
	en_us,
}

[System.Serializable]
public enum TutorialInProgress
{
	Win,
	Fail,
	Replay,
	NotStarted,
	completed,
	drag,
	tap,
	upgrade,
	timer,
	objective
}

[System.Serializable]
public enum LandState
{
	neutral,
	player,
	enemy1,
	enemy2
}


public static class GameInfo
{
	#region Main Game Settings
	public static SoundMode soundMode;
	public static LanguageMode languageMode;
	/// <summary>
	/// Entries follow the enum's declaration order, so (int)LanguageMode.x indexes back to the same
	/// value.
	/// </summary>
	static LanguageMode[] languageModeValues = new LanguageMode[] {
		LanguageMode.ru_ru,
		LanguageMode.pt_pt,
		LanguageMode.fr_fr,
		LanguageMode.es_es,
		LanguageMode.zh_hk,
		LanguageMode.tr_tr,
		LanguageMode.de_de,
		LanguageMode.ka_ge,
		LanguageMode.en_us,
	};
	/// <summary>
	/// Starts at 0, which is ru_ru, until one of the language methods sets it.
	/// </summary>
	static int LanguageModeIndex;
	public static TutorialInProgress tutorialInProgress;
	#endregion

	#region Game Logic Behaviour
	public static string[] chunks;
	#endregion

	public static string[,] chunkToChunkRelation;
	static string languageIndexKey = "LIK";

	public static int startLvl = 0;
	public static int initialGold = 5;

	#region Upgrade Initial Value
	public static int initialCapacity = 10;
	public static float initialSoldierSpeed = 0.2f;
	public static float initialGoldSpeed = 0.2f;
	#endregion

	#region Upgrader Prices and Gains
	public static int[] goldPrices = new int[]{10,20, 30, 40, 50};
	public static int[] soldierSpeedPrices = new int[]{7, 14, 21, 28, 35};
	public static int[] capacityPrices = new int[]{5,10,15,20,25};

	public static float[] goldSpeedGain = new float[]{0.2f,0.2f,0.2f,0.2f,0.2f};
	public static float[] soldierSpeedGain = new float[]{0.2f,0.2f, 0.2f, 0.2f,0.2f};
	public static int[] capacityGain = new int[]{5,5,5,5,5};

	#endregion

	public static int defaultBronzeTime = 300;
	public static int defaultSilverTime = 240;
	public static int defaultGoldTime = 120;

	public static int goldCountWarning = 10;

	public static bool isGameOver = false;
	public static bool isPaused = false;

	public static bool restrictMovement = false;

	#region Global Game Set Up
	public static bool hasUpgraded = false;

	public static string soundModeKey = "SMK";

	public static string levelPrefix = "Level_";
	public static string unlockedLevelCountKey = "ULCK";
	public static int unlockedLevelCount = 1;

	public static int selectionPageCount = 4;
	public static int maxLevelCount = 32;
	public static int maxPageCount = 4;
	#endregion

	#region Global Colors
	public static Color MY_LAND_COLOR = new Color (0f, 0.55f, 0.09f);
	public static Color NEUTRAL_LAND_COLOR = new Color (0.78f, 0.5f, 0.09f);
	#endregion

	public static bool waitForInterstitial = false;

	/// <summary>
	/// Throws IndexOutOfRangeException if a saved index lies outside 0 to 8.
	/// </summary>
	public static LanguageMode Language{
		get{
			return languageModeValues[LanguageModeIndex];
		}
	}

	#region Easy Upgrade Serialized Editing
	private static char[] LINE_SPLITTER = new char[] { '\n' };
	private static char[] VALUE_SPLITTER = new char[] { ',' };
	private static char[] NAME_TRIMMER = new char[] { '\"' };

	/// <summary>
	/// Finds the first chunk whose name contains _Name as a substring; when none matches it uses
	/// index 0. It then maps every chunk name to the parsed value at [index, i]. Because
	/// SetAllBehaviour stores cells transposed, this reads the CSV column headed by the matched
	/// chunk. int.Parse throws on a cell that is missing or not an integer, and a repeated chunk
	/// name makes Add throw.
	/// </summary>
	public static void GetRelations(string _Name, out Dictionary<string, int> relationToChunk)
	{
		relationToChunk = new Dictionary<string, int>();

		int index = 0;
		for (int i = 0; i < chunks.Length; i++)
		{
			if (chunks[i].Contains(_Name))
			{
				index = i;
				break;
			}
		}
		for (int i = 0; i < chunks.Length; i++)
		{
			int rel = int.Parse(chunkToChunkRelation[index, i]);
			relationToChunk.Add(chunks[i], rel);
		}
	}

	public static void SetAllBehaviour(string LevelDB)
	{
		// The text is read as CSV: a header row of chunk names after a corner cell, then one row
		// per chunk.
		string[] lines = LevelDB.Split(LINE_SPLITTER);
		string[] sLine0 = lines[0].Split(VALUE_SPLITTER);
		// The first header cell is skipped and quotes are trimmed, so ",\"A\",\"B\"" gives chunks
		// A and B.
		chunks = new string[sLine0.Length - 1];
		for (int i = 1; i < sLine0.Length; i++)
		{
			chunks[i - 1] = sLine0[i].Trim(NAME_TRIMMER);
		}

		chunkToChunkRelation = new string[chunks.Length, chunks.Length];
		// Stops before the last line, which a trailing newline leaves empty.
		for (int i = 1; i < lines.Length - 1; i++)
		{
			string line = lines[i];
			var sLine = line.Split(new char[] { ',' });
			for (int j = 1; j < sLine.Length; j++)
			{
				// Stored transposed: for row "A,1,2" at i=1, "1" goes to [0,0] and "2" goes to
				// [1,0].
				chunkToChunkRelation[j - 1, i - 1] = sLine[j];
			}
		}
	}
	#endregion

	private static Texts strings;
	public static Texts Strings
	{
		get
		{
			if (strings == null)
			{
				// The enum name forms the folder, for example Localize/en_us/strings.
				string path = "Localize/" + Language + "/strings";

				strings = Utils.FileToObject<Texts>(path);
			}

			return strings;
		}
	}

	public static void SetupLocalLanguage()
	{
		SystemLanguage sl = Application.systemLanguage;

		// Runs only when no language is saved; after that the system language is ignored.
		if (!PlayerPrefs.HasKey(languageIndexKey))
		{
			//set up language
			if (sl == SystemLanguage.Chinese ||
				sl == SystemLanguage.ChineseSimplified ||
				sl == SystemLanguage.ChineseTraditional)
			{
				LanguageModeIndex = (int)LanguageMode.zh_hk;
			}
			else if (sl == SystemLanguage.Turkish)
			{
				LanguageModeIndex = (int)LanguageMode.tr_tr;
			}
			else if (sl == SystemLanguage.German)
			{
				LanguageModeIndex = (int)LanguageMode.de_de;
			}
			else if (sl == SystemLanguage.English)
			{
				LanguageModeIndex = (int)LanguageMode.en_us;
			}
			else if (sl == SystemLanguage.Spanish)
			{
				LanguageModeIndex = (int)LanguageMode.es_es;
			}
			else if (sl == SystemLanguage.French)
			{
				LanguageModeIndex = (int)LanguageMode.fr_fr;
			}
			else if (sl == SystemLanguage.Portuguese)
			{
				LanguageModeIndex = (int)LanguageMode.pt_pt;
			}
			else if (sl == SystemLanguage.Russian)
			{
				LanguageModeIndex = (int)LanguageMode.ru_ru;
			}
			else if (sl == SystemLanguage.Unknown)
			{
				LanguageModeIndex = (int)LanguageMode.en_us;
			}
			else
			{
				LanguageModeIndex = (int)LanguageMode.en_us;
			}

			// Saves the detected choice, so later runs skip detection.
			ChangeLanguage(LanguageModeIndex);
		}
	}

	public static void ReloadLanguage()
	{
		// ChangeLanguage does not clear this cache, so call this before Strings can show a new
		// language.
		strings = null;
	}

	public static int GetLanguageIndex()
	{
		if (PlayerPrefs.HasKey(languageIndexKey))
		{
			LanguageModeIndex = PlayerPrefs.GetInt(languageIndexKey);
		}
		else
		{
			// This fallback is not saved, so the key stays absent.
			LanguageModeIndex = (int)LanguageMode.en_us;
		}

		return LanguageModeIndex;
	}

	public static void ChangeLanguage(int index)
	{
		LanguageModeIndex = index;
		PlayerPrefs.SetInt(languageIndexKey, LanguageModeIndex);
	}

	public static int GetSoundMode()
	{
		if (PlayerPrefs.HasKey(soundModeKey))
		{
			return PlayerPrefs.GetInt(soundModeKey);
		}
		else
		{
			// With no saved value, 2 is stored and returned, which SetSoundMode maps to on.
			PlayerPrefs.SetInt(soundModeKey, 2);

			return 2;
		}
	}

	public static void SetSoundMode(int mode)
	{
		// The stored ints differ from the enum's own values: on is 0 in the enum but 2 here. Any
		// other value leaves soundMode unchanged, but it is still saved.
		switch (mode)
		{
			case 0:
				soundMode = SoundMode.off;
				break;
			case 1:
				soundMode = SoundMode.sfx;
				break;
			case 2:
				soundMode = SoundMode.on;
				break;
		}

		PlayerPrefs.SetInt(soundModeKey, mode);
	}

	public static string ANDROID_RATE_LINK = "https://play.google.com/store/apps/details?id=com.example.fightland.best.medieval.warfare&hl=en";
	public static string ANDROID_STORE_LINK = "https://play.google.com/store/apps/developer?id=Example+Studio";
}
