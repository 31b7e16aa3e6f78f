/*
 * Runs the in-run distance bar on the HUD. InitUI and UpdateMilestones work out the previous and
 * next checkpoints from saved milestone data and label the bar's ends. In normal runs,
 * UpdateSlider places the current score between them, fires the new-high-score effect once and
 * swaps the two boss markers. BeginGame shows only the layout for the minigame being played. The
 * file also opens the pause screen from the pause button, and when the app gains or loses focus
 * after the tutorial is complete.
 */
using UnityEngine;
using UnityEngine.UI;
using Keiwando.BigInteger;

[System.Serializable]
public class DistanceHieracy
{
    /// <summary>
    /// Pairs a minigame type with the UI hierarchy that BeginGame shows for it.
    /// </summary>
    public MinigameType currentType;
    public GameObject hierachy;
}

public class UI_Distance : MonoBehaviour
{
    [Header("Text Hookup")]
    [SerializeField] private Text currentScoreText;
    [SerializeField] private Text highscoreText;
    [SerializeField] private Text previousCheckpointText;
    [SerializeField] private Text nextCheckpointText;
    [SerializeField] private GameObject pauseButton;
    [SerializeField] private GameObject[] bossMarkers;
    [SerializeField] private Animator distanceProgressAnim;
    [Header("Slider")]
    [SerializeField] private Slider currentScoreSlider;
    [SerializeField] private GameObject currentScoreMarker;
    [SerializeField] private RectTransform highScoreMarker;

    [Header("Minigame Hierachies")]
    [SerializeField] private DistanceHieracy[] distanceHierachies;
    [SerializeField] private Text wavesClearedText;
    [SerializeField] private Text distanceTravelledText;

    private void OnEnable()
    {
        InitUI();
    }

    public void InitUI()
    {
        float highscore = SaveData.GetHighscore();
        int currentMilestoneIndex = SaveData.GetCurrentMilestone() - 1;
        int milestoneValue = SaveData.GetCurrentMilestoneValue();

        // The left end falls back step by step. If there is no data for the previous milestone, it
        // is 200 below the current milestone value, but never below 0. For example, a value of 500
        // gives 300, and a value of 150 gives 0.
        float previousCheckpoint = DataManager.MilestoneAvailable(currentMilestoneIndex) ?
                                   DataManager.GetMilestoneData(currentMilestoneIndex).milestoneTarget :
                                   milestoneValue - 200 > 0 ?
                                   SaveData.GetCurrentMilestoneValue() - 200 : 0;
        // The right end is the current milestone's target, or the saved milestone value itself
        // when no data exists for it.
        float nextCheckpoint = DataManager.MilestoneAvailable(SaveData.GetCurrentMilestone()) ?
                                   DataManager.GetMilestoneData(SaveData.GetCurrentMilestone()).milestoneTarget : SaveData.GetCurrentMilestoneValue();

        //Set high score indicator
        if (highscore > 0f)
        {
            //Place high score marker
            float anchor = (highscore - previousCheckpoint) / (nextCheckpoint - previousCheckpoint);
            // The anchor is the high score's fraction of the way between the checkpoints. For
            // example, 350 between 300 and 500 gives 0.25.
            highScoreMarker.anchorMin = new Vector2(anchor, highScoreMarker.anchorMin.y);
            highScoreMarker.anchorMax = new Vector2(anchor, highScoreMarker.anchorMax.y);

            highscoreText.text = highscore + "m";

            highScoreMarker.gameObject.SetActive(true);
        }
        else
        {
            highScoreMarker.gameObject.SetActive(false);
        }

        //Set next/previous Checkpoint Values
        bossMarkers[0].SetActive(false);
        // Both boss markers start hidden; BeginGame shows the first one when play begins.
        bossMarkers[1].SetActive(false);
        previousCheckpointText.text = (previousCheckpoint) + "m";
        nextCheckpointText.text = (nextCheckpoint) + "m";

        //Update Current Score
        currentScoreSlider.value = 0;
        currentScoreText.text = (previousCheckpoint) + "m";
    }

    public void BeginGame(MinigameType _type)
    {
        bossMarkers[0].SetActive(true);

        for (int i = 0; i < distanceHierachies.Length; i++)
        {
            // Every entry whose type matches is shown, and all others are hidden.
            distanceHierachies[i].hierachy.SetActive(distanceHierachies[i].currentType == _type);
        }
    }

    public void UpdateSlider()
    {
        float currentScore = GameManager.Instance.CurrentScore;
        int currentMilestoneIndex = SaveData.GetCurrentMilestone() - 1;
        int milestoneValue = SaveData.GetCurrentMilestoneValue();

        float previousCheckpoint = DataManager.MilestoneAvailable(currentMilestoneIndex) ?
                                   DataManager.GetMilestoneData(currentMilestoneIndex).milestoneTarget :
                                   milestoneValue - 200 > 0 ?
                                   SaveData.GetCurrentMilestoneValue() - 200 : 0;
        float nextCheckpoint = DataManager.MilestoneAvailable(SaveData.GetCurrentMilestone()) ?
                                   DataManager.GetMilestoneData(SaveData.GetCurrentMilestone()).milestoneTarget : SaveData.GetCurrentMilestoneValue();

        float anchor = (currentScore - previousCheckpoint) / (nextCheckpoint - previousCheckpoint);

        currentScoreSlider.value = anchor;
        currentScoreText.text = (currentScore) + "m";

        // Hiding the marker makes this check fire only once, so ShowNewHighScore plays once per
        // InitUI.
        if (highScoreMarker.gameObject.activeSelf && currentScore > SaveData.GetHighscore())
        {
            highScoreMarker.gameObject.SetActive(false);
            ShowNewHighScore();
        }

        // When the score passes 41% of the way to the next checkpoint, the first boss marker swaps
        // for the second. UpdateMilestones swaps them back for the next stage.
        if (bossMarkers[0].activeSelf && anchor >= 0.41f)
        {
            bossMarkers[0].SetActive(false);
            bossMarkers[1].SetActive(true);
        }
    }

    public void UpdateMilestones()
    {
        int currentMilestoneIndex = SaveData.GetCurrentMilestone() - 1;
        int milestoneValue = SaveData.GetCurrentMilestoneValue();

        float previousCheckpoint = DataManager.MilestoneAvailable(currentMilestoneIndex) ?
                                   DataManager.GetMilestoneData(currentMilestoneIndex).milestoneTarget :
                                   milestoneValue - 200 > 0 ?
                                   SaveData.GetCurrentMilestoneValue() - 200 : 0;
        float nextCheckpoint = DataManager.MilestoneAvailable(SaveData.GetCurrentMilestone()) ?
                                   DataManager.GetMilestoneData(SaveData.GetCurrentMilestone()).milestoneTarget : SaveData.GetCurrentMilestoneValue();

        previousCheckpointText.text = (previousCheckpoint) + "m";
        nextCheckpointText.text = (nextCheckpoint) + "m";
        distanceProgressAnim.Play("StageCleared", 0, 0f);

        AudioController.Play("UI_NewStage");
        if (bossMarkers[1].activeSelf)
        {
            bossMarkers[0].SetActive(true);
            bossMarkers[1].SetActive(false);
        }
    }

    public void ShowNewHighScore()
    {
        distanceProgressAnim.Play("Highscore", 0, 0f);
        AudioController.Play("UI_HighScore");
    }

    public void UpdateScoreValues()
    {
        // Only these three minigame types update anything; any other type leaves the HUD
        // unchanged.
        switch (MinigameManager.currentMinigame)
        {
            case MinigameType.Normal:
                UpdateSlider();
                break;
            case MinigameType.BossBattle:
                wavesClearedText.text = MinibossManager.wavesPassed.ToString();
                break;
            case MinigameType.Horde:
                distanceTravelledText.text = GameManager.Instance.CurrentScore.ToString();
                break;
        }
    }

    public void PauseGame()
    {
        // Pausing is only possible during a normal run or a miniboss fight.
        if (GameManager.IsCurrentGameState(GameState.InGame, GameState.MiniBoss))
        {
            PanelManager.Instance.EnableScreen(PanelID.Pause);
            AudioController.Play("UI_Select");
        }
    }

    public void DebugAddCoins()
    {
        if (Debug.isDebugBuild)
        {
            // Grants a fixed large amount, but only in development builds.
            CurrencyManager.AddCurrency((BigInteger)100000000000L);
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        //Escape early if FTUE is not complete
        if (!SaveData.ISFTUEComplete())
        {
            return;
        }

        // Regaining focus goes through PauseGame, which acts only in InGame or MiniBoss.
        if (focus)
        {
            PauseGame();
        }
        else if (!focus)
        {
            // Losing focus also covers the Paused state and sets Time.timeScale to 0 directly,
            // which PauseGame does not do.
            if (GameManager.IsCurrentGameState(GameState.InGame, GameState.MiniBoss, GameState.Paused))
            {
                Time.timeScale = 0;
                PanelManager.Instance.EnableScreen(PanelID.Pause);
            }
        }
    }


}
