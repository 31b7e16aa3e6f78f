/*
 * Holds one minigame's data and passes it to the minigame manager singleton when StartMinigame is
 * called.
 */
using UnityEngine;

public class MinigameNotifier : MonoBehaviour
{
    [Header("Minigame Data")]
    public MinigameData minigameData;
    [HideInInspector]
    public string jsonResult = string.Empty;

    public void StartMinigame()
    {
        MinigameManager.Instance.StartMinigame(minigameData);
    }
}
