/*
 * Plays the "Spooky_Tank" clip every time this object becomes enabled, including re-enables.
 */
using UnityEngine;

public class OnEnableAudio : MonoBehaviour {
    void OnEnable() {
        AudioController.Play("Spooky_Tank");
    }
}
