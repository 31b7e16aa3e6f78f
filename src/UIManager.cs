/*
 * Holds serialized references to the scene's UI panels and exposes each one through a static
 * property that reads the singleton Instance. Other code can then reach a panel as
 * UIManager.UI_HUD and similar without keeping its own reference. These properties work only after
 * Awake has stored Instance. Awake also activates the popups container, and Start activates the
 * achievement unlock panel once every Awake has run.
 */
using UnityEngine;

/// <summary>
/// This script links in all the static instances of each UI object
/// Call them as you please by invoking the UIManager
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager Instance = null;

    [Header("3D UI Camera")]
    [SerializeField] GameObject camera3D;

    [Header("Popups Container")]
    [SerializeField] GameObject popupsUI;

    [Header("Instances")]
    [SerializeField] private UI_MainMenu ui_MainMenu;
    /// <summary>
    /// Each static getter reads Instance on every call, so it returns the stored manager's field
    /// even when another UIManager exists.
    /// </summary>
    public static UI_MainMenu UI_MainMenu { get { return Instance.ui_MainMenu; } }

    [SerializeField] private UI_EOR ui_EOR;
    public static UI_EOR UI_EOR { get { return Instance.ui_EOR; } }

    [SerializeField] private UI_HUD ui_HUD;
    public static UI_HUD UI_HUD { get { return Instance.ui_HUD; } }   

    [SerializeField] private UI_Currency ui_Currency;
    public static UI_Currency UI_Currency { get { return Instance.ui_Currency; } }

    [SerializeField] private UI_Pause ui_Pause;
    public static UI_Pause UI_Pause { get { return Instance.ui_Pause; } }
        
    [SerializeField] private UI_Store ui_Store;
    public static UI_Store UI_Store { get { return Instance.ui_Store; } }

    [SerializeField] private UI_Achievements ui_Achievements;
    public static UI_Achievements UI_Achievements { get { return Instance.ui_Achievements; } }

    [SerializeField] private AchievementUnlock ui_AchievementUnlock;
    public static AchievementUnlock UI_AchievementsUnlock { get { return Instance.ui_AchievementUnlock; } }
  
    [SerializeField] private UI_FTUE ui_FTUE;
    public static UI_FTUE UI_FTUE { get { return Instance.ui_FTUE; } }

    [SerializeField] private UI_Distance ui_Distance;
    public static UI_Distance UI_Distance { get { return Instance.ui_Distance; } }

    [SerializeField] private UI_Upgrades ui_Upgrades;
    public static UI_Upgrades UI_Upgrades { get { return Instance.ui_Upgrades; } }

    [SerializeField] private UI_OfflineCoins ui_OfflineCoins;
    public static UI_OfflineCoins UI_OfflineCoins { get { return Instance.ui_OfflineCoins; } }

    
    
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        popupsUI.SetActive(true);
    }

    private void Start()
    {
        // This goes through the static property, so it activates the stored Instance's unlock
        // panel, which is not necessarily this object's own.
        UI_AchievementsUnlock.gameObject.SetActive(true);
    }

    public void Toggle3DCamera(bool _newState)
    {
        camera3D.SetActive(_newState);
    }
}
