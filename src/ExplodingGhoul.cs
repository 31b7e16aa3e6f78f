/*
 * An enemy subtype that, when it dies, kills other active enemies within explosionRadius and then
 * runs the normal death. It plays a Success haptic and sets hapticPlayed so the base light haptic
 * is skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.NiceVibrations;
public class ExplodingGhoul : Enemy
{
    [Header("Explosion Radius")]
    [SerializeField] private float explosionRadius = 3;
    public override void Init()
    {
        type = EnemyType.Exploding;
        base.Init();
    }

    protected override void Die(bool _criticalHit = false)
    {
        KillEnemiesInRadius();
        hapticPlayed = true;
        if (!GameManager.hapticsOff)
        {
            MMVibrationManager.Haptic(HapticTypes.Success);
        }
        base.Die(_criticalHit);
    }

    private void KillEnemiesInRadius()
    {
        // Flagged before scanning, so another exploding enemy set off by this blast skips this one
        // and chains do not loop back.
        checkingRadius = true;

        List<Enemy> enemiesToKill = new List<Enemy>();

        List<Enemy> activeEnemies = EnemyManager.Instance.activeEnemies;
        for(int x = activeEnemies.Count - 1; x > -1; x--)
        {
            if(activeEnemies[x].type == EnemyType.Exploding && activeEnemies[x].checkingRadius)
            {
                continue;
            }

            if(activeEnemies[x].gameObject == gameObject)
            {
                continue;
            }

            float dist = Vector3.Distance(position, activeEnemies[x].position);
            if (dist > explosionRadius)
            {
                continue;
            }

            enemiesToKill.Add(activeEnemies[x]);
        }

        // Deaths run only after the scan finishes. Each one can set off further explosions through
        // TriggerDeath.
        for(int x = 0, y = enemiesToKill.Count; x < y; x++)
        {
            enemiesToKill[x].TriggerDeath();
        }
    }
}
