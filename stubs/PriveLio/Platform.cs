// Stand-in for the publisher's platform SDK: install state, consent, device ids and settings read from the environment.
using System;
using UnityEngine;

namespace PriveLio
{
    /// <summary>Start-up and consent.</summary>
    public static class Platform
    {
        private const string InstalledKey = "PriveLio.Installed";
        private const string GdprKey = "PriveLio.GDPRAgreed";

        /// <summary>Sets Context.BMPlatform.isFirstRun: true only before this install's first Init.</summary>
        public static void Init()
        {
            Context.BMPlatform.isFirstRun = !PlayerPrefs.HasKey(InstalledKey);
            PlayerPrefs.SetInt(InstalledKey, 1);
            PlayerPrefs.Save();
        }

        /// <summary>Setting GAME_IS_EU = "1".</summary>
        public static bool IsEU() => Setting("GAME_IS_EU", "0") == "1";

        public static bool IsGDPRAgreed
        {
            get => PlayerPrefs.GetInt(GdprKey, 0) == 1;
            set
            {
                PlayerPrefs.SetInt(GdprKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public static void SetRecoverPoint(string point) => Debug.Log("Platform: recover point " + point);

        /// <summary>The environment variable, or the default when unset or empty.</summary>
        internal static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }

    /// <summary>The player's device profile.</summary>
    public static class Profile
    {
        private const string AdidKey = "PriveLio.ADID";

        /// <summary>An advertising id made once per install.</summary>
        public static string ADID
        {
            get
            {
                if (!PlayerPrefs.HasKey(AdidKey))
                {
                    PlayerPrefs.SetString(AdidKey, Guid.NewGuid().ToString());
                    PlayerPrefs.Save();
                }
                return PlayerPrefs.GetString(AdidKey, string.Empty);
            }
        }

        public static bool IsEnableCheat => false;
    }

    /// <summary>The app's own ids.</summary>
    public static class NativeInterface
    {
        /// <summary>Setting GAME_BUNDLE_VERSION, default "1.0.0".</summary>
        public static string GetBundleVersion() => Platform.Setting("GAME_BUNDLE_VERSION", "1.0.0");

        /// <summary>Setting GAME_BUNDLE_ID, default "com.zentanix.game".</summary>
        public static string GetBundleIdentifier() => Platform.Setting("GAME_BUNDLE_ID", "com.zentanix.game");
    }
}

namespace PriveLio.Diagnostics
{
    /// <summary>The SDK's logger.</summary>
    public static class Debugger
    {
        public static void Log(object message) => Debug.Log(message);
    }
}
