using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds gold per owner name for the current game and is shared by all scenes.
/// </summary>
public static class Treasury
{
	private static Dictionary<string, int> map = new Dictionary<string, int>();

	public static void setupGold(string name, int gold){
		// Ignores an owner that already exists, so a balance is never reset.
		if (!map.ContainsKey (name)) {
			map.Add (name, gold);
		}
	}

	public static void addGold(string name, int gold){
		if (map.ContainsKey (name)) {
			map [name] = map [name] + gold;
		} else {
			map.Add (name, gold);
		}
	}

	public static int getGold(string name){
		// An owner with no entry yet (level 4 sets up the player's alone) holds no gold.
		// decreaseGold and hasEnoughGold throw KeyNotFoundException for an unknown name.
		if (!map.ContainsKey (name)) {
			return 0;
		}
		return map [name];
	}

	public static void decreaseGold(string name, int gold){
		// There is no lower bound here. Call hasEnoughGold first.
		map [name] -= gold;
	}

	public static bool hasEnoughGold(string name, int gold){
		if (map [name] >= gold)
			return true;
		return false;
	}

	public static void dumpTreasure(){
		map.Clear ();
	}

	public static int getSize(){
		return map.Count;
	}

	public static string toString(){
		string content = string.Empty;
		foreach (var item in map) {
			content = content + item.Key + " " + item.Value + " ";
		}
		return content;
	}
}
