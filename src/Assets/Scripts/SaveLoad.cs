/*
 * Keeps per-level progress in a text file with one line per entry: a header line at index 0, then
 * lines of the form time,timeAttackBadge,hiddenTokenBadge indexed by level. The whole file is held
 * as a string array, and every public read or write first calls Load to refresh that array from
 * disk, so no separate setup call is needed. Writers change one comma-separated field, write all
 * lines back with Save, then run ErrorCheck.
 */
using MovementEffects;
using System;
using System.Linq;
using System.IO;
using UnityEngine;
using RootMotion;

namespace Assets.Scripts
{
    public static class SaveLoad
    {
        /// <summary>
        /// On Android the folder is built from the bundle identifier; elsewhere it is Unity's
        /// persistent data path. Both end in the same file name.
        /// </summary>
        private static string SaveFilePath
        {
            get
            {
                string filePath = string.Empty;

                if (Application.platform == RuntimePlatform.Android)
                {
                    filePath = "/data/data/" + Application.bundleIdentifier + "/files/";
                }
                else
                {
                    filePath = Application.persistentDataPath;
                }

                return Path.Combine(filePath, "SBM_SaveData.txt");
            }
        }

        /// <summary>
        /// Cached file lines; null until the first Load.
        /// </summary>
        private static string[] SaveData;
        /// <summary>
        /// Line count a fresh file gets and the minimum ErrorCheck accepts; index 0 is the header,
        /// so levels 1 to 499 fit.
        /// </summary>
        private static int MaxLevelCount = 500;

        public static void Load()
        {
            if (File.Exists(SaveFilePath))
            {
                SaveData = File.ReadAllLines(SaveFilePath);
            }
            else
            {
                SaveData = new string[MaxLevelCount];
                SaveData[0] = "SuperBunnymanSaveData";
                for (int i = 1; i < MaxLevelCount; i++)
                {
                    // Default entry: no time record (-1) and both badges unset.
                    SaveData[i] = "-1,0,0";
                }
                // Writing the defaults at once means the file exists for the methods that read it
                // again directly.
                Save();
            }
        }

        /// <summary>
        /// Throws if the array is shorter than MaxLevelCount; it checks only the length, not the
        /// content of each line.
        /// </summary>
        private static void ErrorCheck()
        {
            if (SaveData.Length < MaxLevelCount)
            {
                throw new Exception("ERROR! SaveData has less lines than it should!!");
            }
        }

        public static void Save()
        {
            File.WriteAllLines(SaveFilePath, SaveData);
        }

        public static void SaveLevelTimeRecord_ms(int levelIndex, int timeRecord_ms)
        {
            Load();

            var resultStrings = SaveData[levelIndex].Split(',');

            // Example: with line "-1,0,1" and a 12500 ms record, the fields become "12500","0","1"
            // and the line "12500,0,1".
            resultStrings[0] = timeRecord_ms.ToString();

            SaveData[levelIndex] = String.Join(",", resultStrings);

            Save();
            ErrorCheck();
        }

        public static void SaveLevelTimeAttackBadge(int levelIndex)
        {
            Load();

            var resultStrings = SaveData[levelIndex].Split(',');

            resultStrings[1] = "1";

            SaveData[levelIndex] = String.Join(",", resultStrings);

            Save();
            ErrorCheck();
        }

        public static void SaveLevelHiddenTokenBadge(int levelIndex)
        {
            Load();

            var resultStrings = SaveData[levelIndex].Split(',');

            resultStrings[2] = "1";

            SaveData[levelIndex] = String.Join(",", resultStrings);

            Save();
            ErrorCheck();
        }

        public static int LoadLevelTimeRecord_ms(int levelIndex)
        {
            Load();
            // Reads the file again rather than the cached array; Int32.Parse throws if the first
            // field is not an integer.
            var raw             = File.ReadAllLines(SaveFilePath)[levelIndex];
            var values          = raw.Trim().Split(',');
            var record          = Int32.Parse(values[0]);

            ErrorCheck();

            return record;
        }

        public static bool PlayerHasCompletionBadgeOnLevel(int levelIndex)
        {
            // Index 0 is the header line, not a level, so it and negative indices report no badge.
            if (levelIndex <= 0) { return false; }

            Load();

            var raw = SaveData[levelIndex];
            var time_record_ms = Int32.Parse(raw.Trim().Split(',')[0]);

            ErrorCheck();

            // The default -1 and a zero record both count as not completed.
            if (time_record_ms > 0) { return true; }

            return false;
        }

        public static bool PlayerHasTimeAttackBadgeOnLevel(int levelIndex)
        {
            if (levelIndex <= 0) { return false; }

            Load();
            var raw  = File.ReadAllLines(SaveFilePath)[levelIndex];
            var timeattackbadge = Int32.Parse(raw.Trim().Split(',')[1]);

            ErrorCheck();

            // Only the exact value 1 counts; any other integer means no badge.
            if (timeattackbadge == 1) { return true; }

            return false;
        }

        public static bool PlayerHasHiddenTokenBadgeOnLevel(int levelIndex)
        {
            if (levelIndex <= 0) { return false; }

            Load();
            var raw = File.ReadAllLines(SaveFilePath)[levelIndex];
            var hiddentokenbadge = Int32.Parse(raw.Trim().Split(',')[2]);

            ErrorCheck();

            if (hiddentokenbadge == 1) { return true; }

            return false;
        }

        public static void DeleteSaveData()
        {
            // Sized MaxLevelCount, as Load sizes a new file, so ErrorCheck passes.
            SaveData = new string[MaxLevelCount];
            SaveData[0] = "JumpGameSaveData";
            for (int i = 1; i < SaveData.Length; i++)
            {
                SaveData[i] = "-1,0,0";
            }
            Save();
            ErrorCheck();
        }

        public static bool LevelIsLocked(int LevelIndex)
        {
            // Level 1 is always open; any other level opens once the previous one has a positive
            // time record.
            if (LevelIndex == 1) { return false; }

            if (LoadLevelTimeRecord_ms(LevelIndex - 1) > 0) { return false; }

            return true;
        }

        public static int GetBadgeCount()
        {
            return 45;
        }
    }
}
