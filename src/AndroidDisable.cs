/*
 * Deactivates its own GameObject in Awake, as soon as it loads.
 */
using UnityEngine;

public class AndroidDisable : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
    }
}
