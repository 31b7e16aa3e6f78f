using UnityEngine;

/// <summary>
/// Class that adds code to set a GameObject's rotation to identity, so
/// anything that might affect rotation is essentially removed.
/// </summary>
public class ZeroRotation : MonoBehaviour
{
    private void Update()
    {
        transform.rotation = Quaternion.identity;
    }
}
