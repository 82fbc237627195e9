/*
 * Holds static lookup tables for audio clips, sprites and player-parameter sprites. Init builds
 * them once as empty dictionaries and then sets a flag, so later calls return at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class ResourcesData
{
	public static Dictionary<string, AudioClip>	Audio;
	public static Dictionary<string, Sprite>	Sprites;

	public static Dictionary<PlayerInfo.Param, Sprite> PlayerInfoParam;
	
	private static bool _loaded;

	public static void Init()
	{
		if (_loaded)
			return;

		LoadAudio();
		LoadSprites();

		_loaded = true;
	}

	public static void LoadAudio() {
		Audio = new Dictionary<string, AudioClip>();
	}

	public static void LoadSprites() {
		Sprites		= new Dictionary<string, Sprite>();

		PlayerInfoParam = new Dictionary<PlayerInfo.Param, Sprite>();

		// Replaces Audio again with a new empty dictionary, so Audio is empty after Init.
		Audio           = new Dictionary<string, AudioClip>();
	}

}
