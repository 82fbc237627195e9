/*
 * Plays named clips from SoundList on one persistent object: a looping source for music and a pool
 * of sources for effects. Init builds the object on first use. An effect reuses any source that
 * has stopped and adds a new one only when all are busy. The effects level is 1 or 0 from
 * StaticData.Sound, and music is muted rather than stopped when the music setting changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel
{
    /// <summary>Plays the game's sounds and music on a persistent object, at the levels that the sound and music settings give.</summary>
    public static class SoundManager
    {
        private static GameObject root;
        private static AudioSource music;
        private static readonly List<AudioSource> effects = new List<AudioSource>();

        public static string CurrentMusic { get; private set; }
        public static string LastSound { get; private set; }

        private static void Init()
        {
            // A destroyed root compares equal to null in Unity, so it is rebuilt. The old sources
            // are dropped with it.
            if (root != null) return;
            root = new GameObject("SoundManager");
            Object.DontDestroyOnLoad(root);
            music = root.AddComponent<AudioSource>();
            music.loop = true;
            effects.Clear();
            // Subscribed once per root, so a setting change mutes or unmutes the music in place.
            StaticData.OnMusicChange.AddListener(on => music.mute = !on);
        }

        public static float GetSoundLevel()
        {
            return StaticData.Sound ? 1f : 0f;
        }

        private static AudioSource FreeSource()
        {
            Init();
            foreach (var source in effects)
                if (source != null && !source.isPlaying) return source;
            var created = root.AddComponent<AudioSource>();
            effects.Add(created);
            return created;
        }

        public static void Play(string name) => Play(name, false);

        public static void Play(string name, bool loop)
        {
            var sound = SoundList.Get(name);
            // An unknown name or sound switched off plays nothing and leaves LastSound unchanged.
            if (sound == null || GetSoundLevel() <= 0) return;
            var source = FreeSource();
            source.transform.position = Vector3.zero;
            source.clip = sound.Clip;
            source.loop = loop;
            // Volume is the clip's own volume times the level, so 0.8 × 1 gives 0.8.
            source.volume = sound.Volume * GetSoundLevel();
            source.Play();
            LastSound = name;
        }

        public static void Play(string name, Vector3 position)
        {
            Play(name, false);
        }

        public static void Play(SoundName[] names, bool randomPitch)
        {
            if (names == null || names.Length == 0) return;
            // The int overload of Random.Range excludes its upper bound, so any index from 0 to
            // Length−1 can be picked.
            Play(names[Random.Range(0, names.Length)].Name, false);
        }

        public static void Play(SoundName[] names, Vector3 position) => Play(names, position, false);

        public static void Play(SoundName[] names, Vector3 position, bool randomPitch)
        {
            Play(names, randomPitch);
        }

        public static void PlayClick()
        {
            Play("click");
        }

        public static void PlayMusic(string name)
        {
            Init();
            CurrentMusic = name;
            var sound = SoundList.Get(name);
            // An unknown name leaves a null clip, yet CurrentMusic still takes the name.
            music.clip = sound == null ? null : sound.Clip;
            // Muted music keeps playing, so turning music on resumes it rather than restarting it.
            music.mute = !StaticData.Music;
            music.Play();
        }
    }
}
