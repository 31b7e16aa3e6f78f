/// <summary>
/// Passes the given clip name unchanged to AudioController.Play on each call.
/// </summary>
public class PlayUIAudio : UnityEngine.MonoBehaviour {
    public void PlayClip(string audioToPlay) {
        AudioController.Play(audioToPlay);
    }
}
