/*
 * Skeleton enemy that adds nothing and runs entirely on Enemy's behaviour.
 */
using UnityEngine;

public class Skeleton : Enemy
{
}
