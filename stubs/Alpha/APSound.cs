// Stand-in for the maker's sound player: records and prints the sounds played; settings kept in PlayerPrefs.
using System.Collections.Generic;
using UnityEngine;

namespace Alpha
{
    /// <summary>Sound effects and music switches.</summary>
    public static class APSound
    {
        private const string BgmKey = "APSound.BGM";
        private const string SfxKey = "APSound.SFX";

        /// <summary>Every sound played, in order (tests read and clear it).</summary>
        public static readonly List<string> Played = new List<string>();

        static APSound()
        {
            Host.resetHooks += Played.Clear;
        }

        public static bool EnableBGM
        {
            get => PlayerPrefs.GetInt(BgmKey, 1) == 1;
            set => PlayerPrefs.SetInt(BgmKey, value ? 1 : 0);
        }

        public static bool EnableSFX
        {
            get => PlayerPrefs.GetInt(SfxKey, 1) == 1;
            set => PlayerPrefs.SetInt(SfxKey, value ? 1 : 0);
        }

        /// <summary>Records and prints the sound unless sound effects are off.</summary>
        public static void Play(string name, float volume = 1f, bool loop = false)
        {
            if (!EnableSFX)
            {
                return;
            }
            Played.Add(name);
            Debug.Log("Sound: " + name);
        }

        /// <summary>Writes the switches to disk.</summary>
        public static void Save() => PlayerPrefs.Save();
    }
}
