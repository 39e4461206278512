/*
 * Builds random two-word names by taking one adjective and one noun with Unity's Random; both
 * public methods use the same lists and logic.
 */
using UnityEngine;
using System.Collections.Generic;

public static class SandboxHelper
{
	/// <summary>
	/// 14 adjectives and 16 nouns give 224 possible names.
	/// </summary>
	private static List<string> part1 = new List<string>()
	{
		"Bloody", "Black", "Angry", "Annoying", "Lonely", "Cheerful", "Dangerous", "Dizzy",
		"Disgusted", "Naughty", "Happy", "Fast", "Lil", "Hard"
	};

	private static List<string> part2 = new List<string>()
	{
		"Pickle", "Pizza", "Trash", "Ham", "Helmet", "Animal", "Machine", "Burger",
		"Rainbow", "Beach", "Banana", "Cookie", "Balloon", "Cake", "Nut", "Bug"
	};

	public static string GetRandomCreatureName()
	{
		// The integer Random.Range excludes its upper bound, so every list entry can be picked.
		string name1 = part1[Random.Range(0, part1.Count)];
		string name2 = part2[Random.Range(0, part2.Count)];

		return name1 + " " + name2;
	}
	public static string GetRandomBotName()
	{
		string name1 = part1[Random.Range(0, part1.Count)];
		string name2 = part2[Random.Range(0, part2.Count)];

		return name1 + " " + name2;
	}

}
