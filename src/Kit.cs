/*
 * Marks an environment kit's end node for chaining, its environment tag, and the standing points
 * for player and miniboss.
 */
using UnityEngine;

public class Kit : MonoBehaviour
{
    [Header("Attach Nodes")]
    public Transform endNode;

    [Header("Environemtn Type")]
    public EnvironmentType type;

    [Header("Player Target Position")]
    public Transform playerStandingPos;

    [Header("Miniboss Standing Pos")]
    public Transform minibossStandingPoint;
}
