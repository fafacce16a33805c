/*
 * Provides static helpers that the rest of the game calls directly: a disk cache for downloaded ad
 * images, small math and direction helpers, fire-and-forget stat logging, and holders for session
 * and saved state. Ad images are keyed by urlToFileTag, which reduces a URL to a five-character
 * tag. toPhysicalCache writes images under that tag and fromPhysicalCache reads them back. Both
 * public cache entry points log exceptions and do not rethrow them. Logging builds a query from
 * LoadInfo values and hands it to wsBackgroundRequest, Settings is backed by PlayerPrefs, and
 * LoadInfo and Info keep static values for the running session.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class gSys
{
    #region adServices

    /// <summary>
    /// Returns a texture the caller owns. An unusable tag, a missing file or a load exception all
    /// end in a fresh blank 2x2 texture. A loaded image is kept only when it is wider than 100
    /// pixels; otherwise it is destroyed before the blank one is returned.
    /// </summary>
    public static Texture2D FromAdCache(string url)
    {
        var tag = urlToFileTag(url);

        Texture2D cacheFile = null;

        try
        {
            cacheFile = fromPhysicalCache(tag);
        }
        catch (Exception ex)
        {
            Debug.Log("[AdCache]: Catched fromPhysicalCache() error:+\n<ex> " + ex + " </ex>");
        }

        if (cacheFile && cacheFile.width > 100)
            return cacheFile;
        if (cacheFile)
            UnityEngine.Object.Destroy(cacheFile);
        return new Texture2D(2, 2);
    }


    /// <summary>
    /// Exceptions from reading the texture, encoding or file access are logged here, so a failed
    /// cache write never reaches the caller.
    /// </summary>
    public static void ToAdCache(WWW webFile)
    {
        try
        {
            toPhysicalCache(webFile);
        }
        catch (Exception ex)
        {
            Debug.Log("[AdCache]: Catched toPhysicalCache() error:+\n<ex> " + ex + " </ex>");
        }
    }


    /// <summary>
    /// Keeps the text after the last slash and strips wsha_ and .jpg, so a/b/wsha_ab123.jpg gives
    /// ab123. Names missing either marker give an empty tag, which the five-character checks
    /// reject.
    /// </summary>
    private static string urlToFileTag(string url)
    {
        var file = string.Empty;

        var isplit = url.Split(new[] {'/'});

        if (isplit.Length > 0)
            file = isplit[isplit.Length - 1];

        if (file.Contains("wsha_") && file.Contains(".jpg"))
        {
            file = file.Replace("wsha_", string.Empty);
            file = file.Replace(".jpg", string.Empty);
        }
        else
            file = string.Empty;

        return file;
    }


    /// <summary>
    /// Always allocates a 2x2 texture, and LoadImage resizes it only when the file exists. An
    /// unchanged 2x2 size is how FromAdCache tells that nothing was found.
    /// </summary>
    private static Texture2D fromPhysicalCache(string fileTag)
    {
        var cacheDir = Application.persistentDataPath;

        var cachePath = cacheDir + "/" + fileTag + ".jpg";

        var cacheFile = new Texture2D(2, 2);

        if (fileTag.Length == 5 && Directory.Exists(cacheDir) && File.Exists(cachePath))
        {
            cacheFile.LoadImage(File.ReadAllBytes(cachePath));
        }

        return cacheFile;
    }


    /// <summary>
    /// Groups cache files by the first four tag characters. A file that shares that prefix but
    /// differs in the fifth character is replaced by the new image. An exact match means the image
    /// is already cached, and nothing is written.
    /// </summary>
    private static void toPhysicalCache(WWW loadedFile)
    {
        var cacheDir = Application.persistentDataPath;
        var fileTag = urlToFileTag(loadedFile.url);

        //
        //	Cache eligible conditions:
        //	- File is JPG with a 5 chars name
        //  - Cache directory exists
        //

        if (fileTag.Length != 5 || !Directory.Exists(cacheDir))
        {
            // Returning here skips both the texture read and the Destroy at the end.
            return;
        }

        //
        //	Cache eligible:
        //	 we need to check if any other file with the same name[4] exists
        //

        var cacheEligible = true;
        var cacheToOverwrite = string.Empty;
        var texFile = loadedFile.texture;

        // Each full path is reduced to its last nine characters, lowercased, with .jpg removed, so
        // a five-character name such as ab123.jpg becomes ab123.
        var cacheFiles = Directory.GetFiles(cacheDir, "*.jpg", SearchOption.TopDirectoryOnly);

        for (int i = 0, len = cacheFiles.Length; i < len; i++)
        {
            if (cacheFiles[i].Length > 10)
                cacheFiles[i] = cacheFiles[i].Substring(cacheFiles[i].Length - 9, 9).ToLowerInvariant()
                    .Replace(".jpg", string.Empty);
            else
            {
                // A path of ten characters or fewer can't be reduced this way, so caching is
                // abandoned for this image.
                cacheEligible = false;
                break;
            }

            // Only the first file sharing the prefix counts, because the loop stops there. For
            // example, tag ab124 against cached ab123 selects ab123 for replacement, while against
            // ab124 it marks the image as already cached.
            if (cacheFiles[i].Length == 5 && cacheFiles[i].Remove(cacheFiles[i].Length - 1, 1) == fileTag.Remove(fileTag.Length - 1, 1))
            {
                if (cacheFiles[i] == fileTag)
                    cacheEligible = false;
                else
                    cacheToOverwrite = cacheFiles[i];

                break;
            }
        }

        //too small images
        if (texFile.width + texFile.height < 300)
        {
            // Clearing cacheToOverwrite matters here, because the write below also runs for a
            // pending replacement.
            cacheEligible = false;
            cacheToOverwrite = string.Empty;
        }

        if (cacheEligible || cacheToOverwrite.Length == 5)
        {
            // Encodes at quality 100 and writes only when the result is under 409600 bytes.
            var imgData = texFile.EncodeToJPG(100);

            if (imgData.LongLength < 409600)
            {
                if (cacheToOverwrite.Length == 5)
                {
                    // Overwrites the old file in place and then renames it to the new tag, so one
                    // file remains for that prefix.
                    File.WriteAllBytes(cacheDir + "/" + cacheToOverwrite + ".jpg", imgData);

                    File.Move(cacheDir + "/" + cacheToOverwrite + ".jpg", cacheDir + "/" + fileTag + ".jpg");
                }
                else
                {
                    File.WriteAllBytes(cacheDir + "/" + fileTag + ".jpg", imgData);
                }
            }
        }
        UnityEngine.Object.Destroy(texFile);
    }

    #endregion


    /// <summary>
    /// Only a strictly smaller value moves the index, so ties keep the first one: {3, 1, 1} gives
    /// 1. An empty array throws on values[0].
    /// </summary>
    public static int IndexOfSmallestValue(float[] values)
    {
        var val = values[0];
        var index = 0;

        for (int i = 1, len = values.Length; i < len; i++)
        {
            if (values[i] < val)
            {
                val = values[i];
                index = i;
            }
        }

        return index;
    }


    public static Vector3 ToDirection(this Vector3 euler)
    {
        return Quaternion.Euler(euler)*Vector3.forward;
    }

    /// <summary>
    /// Treats the integer as a yaw in degrees about Y. For example, 90 gives roughly (1, 0, 0).
    /// </summary>
    public static Vector3 ToDirection(this int euler)
    {
        return Quaternion.Euler(new Vector3(0f, euler, 0f))*Vector3.forward;
    }


    #region DataLogging

    /// <summary>
    /// Sends the LoadInfo car and mission, the theme as an integer and the state by its enum name,
    /// without reading any reply. InvariantCulture keeps the number formatting independent of the
    /// device locale.
    /// </summary>
    public static void LogLevelStatus(string logStatsUrl, LevelLogState state, Themes theme)
    {
        if (string.IsNullOrEmpty(logStatsUrl)) //dataset was not downloaded
        {
            return;
        }

        var car = LoadInfo.Car.ToString(CultureInfo.InvariantCulture);
        var level = LoadInfo.Mission.ToString(CultureInfo.InvariantCulture);
        var thm = ((int) theme).ToString(CultureInfo.InvariantCulture);

        var url = logStatsUrl + "?t=l&g=vp3d&c=" + car + "&w=" + thm + "&l=" + level + "&s=" + state.ToString();

        wsBackgroundRequest.Create(url);
    }


    public static void LogActionCall(string logStatsUrl, ActionName actionCall)
    {
        if (string.IsNullOrEmpty(logStatsUrl)) //dataset was not downloaded
        {
            return;
        }

        var action = ((int) actionCall).ToString(CultureInfo.InvariantCulture);

        var url = logStatsUrl + "?t=a&g=vp3d&a=" + action;

        wsBackgroundRequest.Create(url);
    }

    #endregion


    /// <summary>
    /// Static values shared across scenes for the session; only the last two properties are
    /// range-limited.
    /// </summary>
    public static class LoadInfo
    {
        private static int car;
        private static Themes theme;
        private static int mission;
        private static string missionDef = string.Empty;
        private static int missionsSinceVideoAd;
        private static int lastLvTime;

        public static int Car
        {
            get { return car; }
            set { car = value; }
        }

        public static Themes Theme
        {
            get { return theme; }
            set { theme = value; }
        }

        public static int Mission
        {
            get { return mission; }
            set { mission = value; }
        }

        public static string MissionDef
        {
            get { return missionDef; }
            set { missionDef = value; }
        }

        public static int MissionsSinceVideoAd
        {
            get { return missionsSinceVideoAd; }
            // Setting 9 stores 8, and setting -1 stores 0.
            set { missionsSinceVideoAd = Mathf.Clamp(value, 0, 8); }
        }

        public static int LastLvTime
        {
            get { return lastLvTime; }
            set { lastLvTime = Mathf.Clamp(value, 0, 40); }
        }
    }

    /// <summary>
    /// Each property reads and writes PlayerPrefs directly. A missing key reads as false for flags,
    /// 0 for integers and Fastest for Quality.
    /// </summary>
    public static class Settings
    {
        public static bool MusicMenu
        {
            get { return PlayerPrefs.HasKey("sys_menu_music") && PlayerPrefs.GetInt("sys_menu_music") == 1; }
            set { PlayerPrefs.SetInt("sys_menu_music", value ? 1 : 0); }
        }


        public static bool MusicGame
        {
            get { return PlayerPrefs.HasKey("sys_game_music") && PlayerPrefs.GetInt("sys_game_music") == 1; }
            set { PlayerPrefs.SetInt("sys_game_music", value ? 1 : 0); }
        }


        public static bool sTone
        {
            get { return PlayerPrefs.HasKey("sys_sTone") && PlayerPrefs.GetInt("sys_sTone") == 1; }
            set { PlayerPrefs.SetInt("sys_sTone", value ? 1 : 0); }
        }


        public static QualityStage Quality
        {
            get { return PlayerPrefs.HasKey("sys_quality") ? (QualityStage) PlayerPrefs.GetInt("sys_quality") : QualityStage.Fastest; }
            set { PlayerPrefs.SetInt("sys_quality", (int) value); }
        }


        public static bool RearView
        {
            get { return PlayerPrefs.HasKey("sys_autorev") && PlayerPrefs.GetInt("sys_autorev") == 1; }
            set { PlayerPrefs.SetInt("sys_autorev", value ? 1 : 0); }
        }


        public static bool AutoDeturn
        {
            get { return PlayerPrefs.HasKey("sys_autodet") && PlayerPrefs.GetInt("sys_autodet") == 1; }
            set { PlayerPrefs.SetInt("sys_autodet", value ? 1 : 0); }
        }

        public static bool LegacyViewSwitch
        {
            get { return PlayerPrefs.HasKey("sys_legacyView") && PlayerPrefs.GetInt("sys_legacyView") == 1; }
            set { PlayerPrefs.SetInt("sys_legacyView", value ? 1 : 0); }
        }


        public static int Steering
        {
            get { return PlayerPrefs.HasKey("sys_steering") ? PlayerPrefs.GetInt("sys_steering") : 0; }
            // Only the setter clamps; the getter returns whatever integer is stored.
            set { PlayerPrefs.SetInt("sys_steering", Mathf.Clamp(value, 0, 2)); }
        }


        public static int ControlButtonSize
        {
            get { return PlayerPrefs.HasKey("sys_conBSize") ? PlayerPrefs.GetInt("sys_conBSize") : 0; }
            set { PlayerPrefs.SetInt("sys_conBSize", Mathf.Clamp(value, -6, 6)); }
        }


        public static int ControlWheelSize
        {
            get { return PlayerPrefs.HasKey("sys_conWSize") ? PlayerPrefs.GetInt("sys_conWSize") : 0; }
            set { PlayerPrefs.SetInt("sys_conWSize", Mathf.Clamp(value, -8, 8)); }
        }
    }

    public static class Info
    {
        private static string language = string.Empty;
        private static int backLink;
        private static bool doReset;

        public static int MasterVersion
        {
            get { return 1; }
        }


        public static int SubVersion
        {
            get { return 0; }
        }


        /// <summary>
        /// Classifies the screen by width plus height, not by area. For example, 1280x720 sums to
        /// 2000 and gives MD. Sums of 1130 or less fall through to LD, and this variant has no UD
        /// tier.
        /// </summary>
        public static ScreenSizes SizeModeLegacy
        {
            get
            {
                var resArea = Screen.width + Screen.height;

                if (resArea > 1130 && resArea < 1880)
                    return ScreenSizes.LD;

                if (resArea >= 1880 && resArea < 2650)
                    return ScreenSizes.MD;

                if (resArea >= 2650)
                    return ScreenSizes.HD;

                return ScreenSizes.LD;
            }
        }


        public static float SizeMulLegacy
        {
            get { return SizeModeLegacy == ScreenSizes.HD ? 2.15f : SizeModeLegacy == ScreenSizes.MD ? 1.6f : 1; }
        }


        /// <summary>
        /// Uses the same tiers as the legacy mode, with HD capped below 3300. For example,
        /// 1920x1080 gives 3000 for HD, and 2560x1440 gives 4000 for UD.
        /// </summary>
        public static ScreenSizes SizeMode
        {
            get
            {
                var resArea = Screen.width + Screen.height;

                if (resArea > 1130 && resArea < 1880)
                    return ScreenSizes.LD;

                if (resArea >= 1880 && resArea < 2650)
                    return ScreenSizes.MD;

                if (resArea >= 2650 && resArea < 3300)
                    return ScreenSizes.HD;

                if (resArea >= 3300)
                    return ScreenSizes.UD;

                return ScreenSizes.LD;
            }
        }


        /// <summary>
        /// Maps the tier to a UI scale: LD 1, MD 1.6, HD 2.15, UD 2.7.
        /// </summary>
        public static float SizeMul
        {
            get
            {
                return SizeMode == ScreenSizes.UD ? 2.7f :
                    SizeMode == ScreenSizes.HD ? 2.15f :
                        SizeMode == ScreenSizes.MD ? 1.6f : 1;
            }
        }


        public static bool RamOk
        {
            get { return PlayerPrefs.HasKey("sys_ram") && PlayerPrefs.GetInt("sys_ram") == 1; }
        }


        public static int BackLink
        {
            get { return backLink; }
            set { backLink = value; }
        }

        public static bool isDesktop
        {
            get { return SystemInfo.deviceType == DeviceType.Desktop; }
        }


        public static bool DoReset
        {
            get { return doReset; }
            set { doReset = value; }
        }


        /// <summary>
        /// Cached as the SystemLanguage enum name on first read, so a language change while the
        /// game is running is not picked up.
        /// </summary>
        public static string SysLang
        {
            get {
                if (language.Length < 1) {
                    language = Application.systemLanguage.ToString();
                }
                return language;
            }
        }
    }
}
