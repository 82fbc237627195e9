/*
 * Loads the sound table once from a JSON text asset, sorted by ID, and attaches each entry's clip
 * by name. Lookups go by name through Get and GetClip, which load the table on first use.
 * SoundName lets a plain string stand for a sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>A sound by name, as the fields that pick a sound hold it.</summary>
[Serializable]
public class SoundName
{
    public string Name;
    public int ID;

    public static implicit operator SoundName(string value)
    {
        // Only the name is set; ID stays 0.
        return new SoundName { Name = value };
    }

    public static implicit operator string(SoundName value)
    {
        return value.Name;
    }
}

/// <summary>The game's sounds, read from Resources/SoundList.txt, each with its clip from Resources/Sounds.</summary>
public static class SoundList
{
    [Serializable]
    public class Sound
    {
        public string Name;
        public int ID;
        public float Volume = 1;
        [NonSerialized] public AudioClip Clip;
    }

    [Serializable]
    private class Data
    {
        public List<Sound> Sounds;
    }

    public static List<Sound> Sounds { get; private set; }

    public static void Init()
    {
        if (Sounds != null) return;
        // Later calls return early, so the asset is read only once per run.
        Sounds = JsonUtility.FromJson<Data>(Resources.Load<TextAsset>("SoundList").text).Sounds.OrderBy(x => x.ID).ToList();
        // A name with no matching clip leaves Clip null.
        foreach (var sound in Sounds) sound.Clip = Resources.Load<AudioClip>("Sounds/" + sound.Name);
    }

    public static Sound Get(string name)
    {
        Init();
        // The first entry with that exact name in ID order is returned, or null when there is
        // none.
        return Sounds.FirstOrDefault(x => x.Name == name);
    }

    public static AudioClip GetClip(SoundName name)
    {
        // A null SoundName or an unknown name gives a null clip rather than an exception.
        var sound = name == null ? null : Get(name.Name);
        return sound == null ? null : sound.Clip;
    }
}
