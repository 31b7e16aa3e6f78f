/*
 * Loads achievement definitions and a display order from two CSV resources, restores saved
 * progress and keeps each achievement's state current. Init must run first. InitAllAchievements
 * fills the id lookup and the per-type arrays, InitCorrectAchievementsOrder builds
 * AchievementsIterator from both, and ReadSaveData walks that iterator. Game code then reports
 * progress by type through RegisterAchievement, which updates only unfinished entries and then
 * refreshes that type. All state is static, so one set of achievements is shared across the
 * program.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager
{
    public const string Achievement_Order_CSV = "CSV/AchievementOrder";
    public const string Achievement_All_CSV = "CSV/AllAchievements";

    /// <summary>
    /// Every achievement in display order. It is null until Init has run, which is why Save checks
    /// it; the other loops assume Init has already run.
    /// </summary>
    public static Achievement[] AchievementsIterator;
    /// <summary>
    /// Keyed by achievement id. Ids stay unique because InitAllAchievements rejects any repeat
    /// before adding.
    /// </summary>
    private static Dictionary<string, Achievement> AchievementDatabase = new Dictionary<string, Achievement>();
    /// <summary>
    /// For each type, its achievements in CSV row order. RegisterAchievement and Refresh work from
    /// these arrays.
    /// </summary>
    private static Dictionary<AchievementType, Achievement[]> allAchievementArrays = new Dictionary<AchievementType, Achievement[]>();
    private static bool initalised = false;
    public static bool IsInitialised { get { return initalised; } }

    public static void Init()
    {
        // Only the id lookup is cleared here. allAchievementArrays keeps any type it already holds
        // (see InitAllAchievements).
        AchievementDatabase.Clear();

        // The order step reads both collections filled by the first call, and ReadSaveData needs
        // the iterator the order step builds, so these three calls must stay in this sequence.
        InitAllAchievements();
        InitCorrectAchievementsOrder();

        ReadSaveData();

        // Passes false as the header flag to every Achievement.Refresh on this first pass after
        // loading.
        Refresh(false);

        initalised = true;
    }

    static void HandleLegacyUser()
    {
        for (int n = AchievementsIterator.Length, i = 0; i < n; i++)
        {
            Achievement ach = AchievementsIterator[i];

            if (ach.AchievementState == AchievementState.Achieved)
            {
                ach.SetAchievementState(AchievementState.AchievedButNotSeen);
            }
        }
    }

    static void AddAchievement(Achievement _ach)
    {
        // Dictionary.Add throws on a repeated id, so callers check ContainsKey first, as
        // InitAllAchievements does.
        AchievementDatabase.Add(_ach.id, _ach);
    }

    private static void InitCorrectAchievementsOrder()
    {
        List<Achievement> allIds = new List<Achievement>();

        // Read order from CSV.
        List<string> order = new List<string>();
        {
            TextAsset csvAsset = Resources.Load<TextAsset>(Achievement_Order_CSV);
            if (csvAsset == null)
            {
                Debug.LogError("No AchievementOrder.csv found at location " + Achievement_Order_CSV);
            }
            else
            {
                string[] txt = csvAsset.text.Split('\n');
                // Row 0 is a header and is skipped. A trailing newline leaves an empty last row,
                // which the empty-id test below drops.
                for (int i = 1; i < txt.Length; i++)
                {
                    // Trimming '\r' gives the same ids for files with Windows line endings. Only
                    // the first column is used here.
                    string[] line = txt[i].TrimEnd('\r').Split(',');
                    string id = line[0];

                    // Rows with no id, or with '#' anywhere in the id, are skipped and never enter
                    // the order.
                    if (string.IsNullOrEmpty(id) || id.Contains("#"))
                        continue;

                    order.Add(id);
                }
            }
        }

        // The ordered ones first, then any the order leaves out.
        for (int i = 0; i < order.Count; i++)
        {
            // Ids in the order file that have no loaded achievement are dropped. For example, an
            // order of B, A with achievements A, B, C of one type gives B, A, C.
            if (AchievementDatabase.ContainsKey(order[i]))
                allIds.Add(AchievementDatabase[order[i]]);
        }

        // Achievements not listed follow, grouped by type in enum order from DefeatEnemy up to but
        // not including MAX, and by CSV row within each type. The Contains check keeps listed ones
        // from appearing twice.
        for (AchievementType type = AchievementType.DefeatEnemy; type < AchievementType.MAX; type++)
        {
            if (!allAchievementArrays.ContainsKey(type))
                continue;

            for (int i = 0; i < allAchievementArrays[type].Length; i++)
            {
                Achievement ach = allAchievementArrays[type][i];
                if (ach != null && !allIds.Contains(ach))
                {
                    // Add to order.
                    allIds.Add(ach);
                }
            }
        }

        AchievementsIterator = allIds.ToArray();
    }

    private static void InitAllAchievements()
    {
        TextAsset csvAsset = Resources.Load<TextAsset>(Achievement_All_CSV);
        if (csvAsset == null)
        {
            Debug.LogError("No Achievement CSV found at location: " + Achievement_All_CSV);
        }
        else
        {

            string[] txt = csvAsset.text.Split('\n');
            Dictionary<AchievementType, List<Achievement>> achievements = new Dictionary<AchievementType, List<Achievement>>();

            for (int i = 1; i < txt.Length; i++)
            {
                string[] line = txt[i].TrimEnd('\r').Split(',');
                if (string.IsNullOrEmpty(line[0]))
                    continue;

                // Column 0 names the type. The whole row goes to Achievement.Init, and the id is
                // read back from the achievement afterwards.
                AchievementType type = Extensions.ParseEnum<AchievementType>(line[0]);

                if (!achievements.ContainsKey(type))
                {
                    achievements.Add(type, new List<Achievement>());
                }

                List<Achievement> allOfType = achievements[type];

                Achievement ach = new Achievement();
                ach.Init(line);

                // A repeated id is logged and left out of both the lookup and its type list, so
                // the first row with that id wins.
                if (!AchievementDatabase.ContainsKey(ach.id))
                {
                    allOfType.Add(ach);
                    AddAchievement(ach);
                }
                else
                {
                    Debug.LogError("Duplicated Coin Achievement found in database with id " + ach.id);
                }
            }

            foreach (KeyValuePair<AchievementType, List<Achievement>> kp in achievements)
            {
                // A type that is already stored keeps its existing array; only types not yet
                // present are added.
                if (!allAchievementArrays.ContainsKey(kp.Key))
                {
                    allAchievementArrays.Add(kp.Key, kp.Value.ToArray());
                }
            }
        }
    }

    private static void ReadSaveData()
    {
        for (int i = 0; i < AchievementsIterator.Length; i++)
        {
            string id = AchievementsIterator[i].id;

            // Only achievements with a PlayerPrefs key under their own id are restored. The rest
            // keep the state they were given when loaded.
            if (PlayerPrefs.HasKey(id))
            {
                AchievementsIterator[i].ReadSaveData(SaveData.GetAchievement(id));
            }
        }
    }

    #region -- Register Achievements --

    public static void RegisterAchievement(AchievementType _type, int _totalScore, int _delta)
    {
        // Types with no CSV rows are ignored. This also keeps RefreshAchievements from indexing a
        // missing key.
        if (!allAchievementArrays.ContainsKey(_type))
        {
            Debug.Log("No Achievement of this type in Dictionary, Returning...");
            return;
        }

        int length = allAchievementArrays[_type].Length;

        for (int i = 0; i < length; i++)
        {
            Achievement ach = allAchievementArrays[_type][i];
            // Achievements that are already achieved or unseen are left untouched, so progress
            // stops counting once earned.
            if (ach.AchievementState == AchievementState.NotAchieved)
            {
                // Accumulative ones add the delta: a saved 40 plus a delta of 5 gives 45. Others
                // keep the best total: a saved 40 with a total of 55 becomes 55, while a total of
                // 30 leaves it at 40.
                if (ach.isAccumulative)
                {
                    ach.savedAmount += _delta;
                }
                else
                {
                    if (_totalScore > ach.savedAmount)
                    {
                        ach.savedAmount = _totalScore;
                    }
                }
            }
        }

        RefreshAchievements(_type, true);
    }
    #endregion

    public static void Refresh(bool _showHeader = true)
    {
        // Visits types from DefeatEnemy up to MAX, excluding MAX, and skips any type with no
        // array.
        for (AchievementType type = AchievementType.DefeatEnemy; type < AchievementType.MAX; type++)
        {
            if (!allAchievementArrays.ContainsKey(type))
                continue;

            RefreshAchievements(type, _showHeader);
        }
    }

    /// <summary>
    /// Requires _type to be a key of allAchievementArrays; both callers check this first.
    /// </summary>
    private static void RefreshAchievements(AchievementType _type, bool _showHeader = true)
    {
        int arrayCount = allAchievementArrays[_type].Length;

        for (int i = 0; i < arrayCount; i++)
        {
            Achievement ach = allAchievementArrays[_type][i];
            ach.Refresh(_showHeader);
        }
    }

    /// <summary>
    /// Returns true as soon as any achievement is AchievedButNotSeen, and false when the iterator
    /// is empty.
    /// </summary>
    public static bool AchievementReadyForUnlock()
    {
        for (int i = 0; i < AchievementsIterator.Length; i++)
        {
            if (AchievementsIterator[i].AchievementState == AchievementState.AchievedButNotSeen)
                return true;
        }

        return false;
    }

    /// <summary>
    /// An unknown id logs an error and returns null, so callers must handle null.
    /// </summary>
    public static Achievement GetAchievement(string _id)
    {
        if (AchievementDatabase.ContainsKey(_id))
        {
            return AchievementDatabase[_id];
        }

        Debug.LogError("No achievement found with id " + _id + " in AchievementDatabase");
        return null;
    }

    #region -- Debug --

    /// <summary>
    /// Stores each achievement's Serialize output through SaveData under its id. Does nothing
    /// before Init has built the iterator.
    /// </summary>
    public static void Save()
    {
        if (AchievementsIterator == null)
            return;

        for (int i = 0; i < AchievementsIterator.Length; i++)
        {
            SaveData.SetAchievement(AchievementsIterator[i].id, AchievementsIterator[i].Serialize());
        }
    }


    public static void CompleteAllAchievements()
    {
        for (int i = 0; i < AchievementsIterator.Length; i++)
        {
            // Only NotAchieved entries are passed to SetComplete(false); finished ones keep their
            // state.
            if (AchievementsIterator[i].AchievementState == AchievementState.NotAchieved)
            {
                AchievementsIterator[i].SetComplete(false);
            }
        }
    }

    /// <summary>
    /// Puts every achievement back to NotAchieved with zero progress, then saves at once so the
    /// reset persists.
    /// </summary>
    public static void ResetAllAchievements()
    {
        for (int i = 0; i < AchievementsIterator.Length; i++)
        {
            AchievementsIterator[i].SetAchievementState(AchievementState.NotAchieved);
            AchievementsIterator[i].savedAmount = 0;
        }
        Save();
    }

    public static void UpdateAchievementRemoteVariables()
    {
        for (int i = 0; i < AchievementsIterator.Length; i++)
        {
            AchievementsIterator[i].UpdateRemoteVariables();
        }
    }
    #endregion
}
