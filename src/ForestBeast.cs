/*
 * Forest beast enemy with no overrides, running Enemy's behaviour unchanged.
 */
using UnityEngine;

public class ForestBeast : Enemy
{
}
