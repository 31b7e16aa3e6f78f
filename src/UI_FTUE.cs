/*
 * Runs the first-time tutorial as a sequence of panels, each shown with its own animation.
 * StartFTUE freezes time and shows the first panel. NextPanel steps through ftueData until it
 * passes the end, and then FinishFTUE restores play and saves completion. DisplayUpgradesFTUE
 * shows a separate upgrades panel on the same FTUE screen.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

[System.Serializable]
public class FTUEPanelData
{
    [Header("Panel To Open")]
    public GameObject panel;
    [Header("Animator")]
    public Animator animator;
    [Header("Animation To Play")]
    public string animToPlay;
}

public class UI_FTUE : MonoBehaviour
{
    [Header("FTUE Data")]
    [SerializeField] private FTUEPanelData[] ftueData;
    [Header("Upgrades FTUE")]
    [SerializeField] private FTUEPanelData upgradesFTUE;
    [Header("Button Text")]
    [SerializeField] private Text buttonText;

    private int currentPanelIndex;
    /// <summary>
    /// The panel that NextPanel hides before moving on.
    /// </summary>
    private FTUEPanelData currentPanel;

    public void StartFTUE()
    {
        TurnOffAllPanels();
        PanelManager.Instance.EnableScreen(PanelID.FTUE);
        FTUEPanelData panel = ftueData[0];

        panel.panel.SetActive(true);
        panel.animator.Play(panel.animToPlay, 0, 0f);
        currentPanel = panel;
        currentPanelIndex = 0;

        AnalyticsEvent.TutorialStart("gameplay");

        GameManager.Instance.SetGameState(GameState.FTUE);
        // Time stays frozen until FinishFTUE sets the scale back to 1.
        Time.timeScale = 0.0f;
    }

    public void DisplayUpgradesFTUE()
    {
        // Completion is saved before the panel is even shown.
        SaveData.SetUpgradesFTUEComplete();

        TurnOffAllPanels();
        PanelManager.Instance.EnableScreen(PanelID.FTUE);

        FTUEPanelData panel = upgradesFTUE;

        panel.panel.SetActive(true);
        panel.animator.Play(panel.animToPlay, 0, 0f);
        // currentPanelIndex is not reset here, so a later NextPanel hides this panel and continues
        // from the main sequence's index.
        currentPanel = panel;


        AnalyticsEvent.TutorialStart("upgrades");
    }

    public void NextPanel()
    {
        currentPanel.panel.SetActive(false);
        currentPanelIndex++;

        // Moving past the last panel ends the tutorial instead of showing another panel.
        if(currentPanelIndex >= ftueData.Length)
        {
            FinishFTUE();
            return;
        }
        FTUEPanelData panel = ftueData[currentPanelIndex];

        panel.panel.SetActive(true);
        panel.animator.Play(panel.animToPlay, 0, 0f);
        // The last panel's button reads PLAY; every earlier one reads NEXT.
        buttonText.text = currentPanelIndex == ftueData.Length - 1 ? "PLAY" : "NEXT";
        currentPanel = panel;
    }

    private void FinishFTUE()
    {
        GameManager.Instance.SetGameState(GameState.InGame);
        Time.timeScale = 1;
        SaveData.SetFTUEComplete();
        AnalyticsEvent.TutorialComplete();
        PanelManager.Instance.DisableScreen(PanelID.FTUE);
    }

    public void TurnOffAllPanels()
    {
        for (int i = 0; i < ftueData.Length; i++)
        {
            ftueData[i].panel.SetActive(false);
        }
        // The upgrades panel is outside ftueData, so it has to be hidden separately.
        upgradesFTUE.panel.SetActive(false);
    }
}
