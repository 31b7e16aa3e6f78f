/*
 * Ghost enemy with no overrides; it behaves exactly as Enemy does.
 */
using UnityEngine;

public class Ghost : Enemy
{
}
