/*
 * Forwards every trigger entry on this object's collider to the player singleton's TriggerEntered.
 */
using UnityEngine;

public class CollisionNotifier : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        Player.Instance.TriggerEntered(other);
    }
}
