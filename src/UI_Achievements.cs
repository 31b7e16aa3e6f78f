/*
 * Rebuilds the achievements screen each time it is enabled. Old rows are destroyed first. Then
 * every achievement is sorted by state, and one prefab row is spawned for it under the ready,
 * progress or completed parent. Spawned rows are tracked in activeAchievements so the next rebuild
 * can remove them. The owl is switched off when the screen opens, and OnDisable shows the 3D
 * background again if it exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Achievements : MonoBehaviour
{
    [Header("Parents Transofrms")]
    [SerializeField] private Transform readyToClaimParent;
    [SerializeField] private Transform completedParent;
    [SerializeField] private Transform progressParent;
    [SerializeField] private ContentSizeFitter sizeFitter;
    [Header("Achievement Prefab")]
    [SerializeField] private GameObject achievementPrefab;
    [Header("Achievement Claim PFX")]
    public GameObject claimPFX;

    private List<GameObject> activeAchievements = new List<GameObject>();

    private void OnEnable()
    {
        OwlLogic.Instance.ToggleOwlState(false);
        Init();
    }

    private void OnDisable()
    {
        if (UI3DBackground.Instance)
        {
            UI3DBackground.Instance.ToggleVisibility(true);
        }
    }

    public void Init()
    {
        ClearActiveUI();
        SpawnAchievementObjects();
    }

    private void SpawnAchievementObjects()
    {
        //Split achievements into categories based on state
        List<Achievement> completeAchievements = new List<Achievement>();
        List<Achievement> progressAchievements = new List<Achievement>();
        List<Achievement> readyAchievements = new List<Achievement>();
        // An achievement in any state other than the three checked below falls through every
        // branch and gets no row.
        Achievement[] achievements = AchievementManager.AchievementsIterator;
        for (int index = 0; index < achievements.Length; index++)
        {
            if (achievements[index].AchievementState == AchievementState.AchievedButNotSeen)
            {
                readyAchievements.Add(achievements[index]);
            }
            else if (achievements[index].AchievementState == AchievementState.Achieved)
            {
                completeAchievements.Add(achievements[index]);
            }
            else if (achievements[index].AchievementState == AchievementState.NotAchieved)
            {
                progressAchievements.Add(achievements[index]);
            }
        }

        //Spawn prefabs and pass information into each one based on completion
        int amount = completeAchievements.Count;
        // Within each parent, rows appear in the order AchievementManager returns them.
        for (int i = 0; i < amount; i++)
        {
            GameObject item = Instantiate(achievementPrefab, completedParent, false);
            item.GetComponent<AchievementItem>().Init(completeAchievements[i]);
            activeAchievements.Add(item);
        }
        amount = progressAchievements.Count;
        for (int i = 0; i < amount; i++)
        {
            GameObject item = Instantiate(achievementPrefab, progressParent, false);
            item.GetComponent<AchievementItem>().Init(progressAchievements[i]);
            activeAchievements.Add(item);
        }
        amount = readyAchievements.Count;
        for (int i = 0; i < amount; i++)
        {
            GameObject item = Instantiate(achievementPrefab, readyToClaimParent, false);
            item.GetComponent<AchievementItem>().Init(readyAchievements[i]);
            activeAchievements.Add(item);
        }
    }

    private void ClearActiveUI()
    {
        if(activeAchievements.Count <= 0)
        {
            return;
        }
        for (int i = activeAchievements.Count-1; i > -1; i--)
        {
            // Destroy takes effect at the end of the frame, so the old rows still exist briefly
            // alongside the new ones spawned by the same Init call.
            Destroy(activeAchievements[i]);
        }
        activeAchievements.Clear();
    }

    public void SetAchievementToComplete(AchievementItem _item)
    {
        // Only the parent changes. The row stays in activeAchievements, so the next Init still
        // destroys it.
        _item.transform.SetParent(completedParent, false);
    }
}
