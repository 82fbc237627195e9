/*
 * Loads the ChestList asset from Resources once and caches its items sorted by ID in a static
 * list. Every query runs Init first, so callers need no setup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/ChestList", menuName = "GameConfigs/Base/ChestList", order = 1)]
public class ChestList : ScriptableObject
{
	private static ChestList _current;

	public List<Chest> items;

	public static List<Chest> Chests { get; private set; }

	public static void Init()
	{
		if (_current != null)
		{
			return;
		}
		_current = Resources.Load<ChestList>("ChestList");
		Chests = (from x in _current.items
			orderby x.ID
			select x).ToList();
	}

	public static List<string> GetChestNames()
	{
		Init();
		return Chests.Select(chest => chest.Name).ToList();
	}

	public static Chest GetChest(string name)
	{
		Init();
		// Returns null when no chest matches. With duplicate names, the one with the lowest ID
		// wins.
		return Chests.FirstOrDefault(x => x.Name == name);
	}
}
