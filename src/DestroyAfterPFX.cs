/*
 * Sits on the root of a pooled PFX prefab (PFXManager.PlayPFX, Miniboss). Once particlesToPlay has
 * finished - it was stopped or has no live particles left, or, when it does not loop, its duration
 * plus its particles' lifetime has passed - the instance is stopped, moved back under the
 * PFXManager (so it is not destroyed with whatever it was attached to) and handed back to
 * PFXManager.recycledPFX under its prefab's name, rather than being destroyed.
 */
using UnityEngine;

public class DestroyAfterPFX : MonoBehaviour
{
    private const string CLONE_SUFFIX = "(Clone)";

    [Header("Particles")]
    public ParticleSystem particlesToPlay;

    private float timePlaying;

    private void OnEnable()
    {
        timePlaying = 0.0f;
    }

    private void Update()
    {
        if (particlesToPlay == null)
        {
            return;
        }

        timePlaying += Time.deltaTime;

        if (HasFinished())
        {
            RecycleSelf();
        }
    }

    private bool HasFinished()
    {
        if (!particlesToPlay.IsAlive(true))
        {
            return true;
        }

        ParticleSystem.MainModule main = particlesToPlay.main;

        // A looping system only ends when someone stops it
        return !main.loop && timePlaying >= main.duration + main.startLifetime.constant;
    }

    private void RecycleSelf()
    {
        particlesToPlay.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        string key = GetPrefabName(gameObject.name);

        RecycleStack stack;
        if (!PFXManager.recycledPFX.TryGetValue(key, out stack))
        {
            stack = new RecycleStack();
            PFXManager.recycledPFX.Add(key, stack);
        }

        if (PFXManager.Instance != null)
        {
            transform.SetParent(PFXManager.Instance.transform, false);
        }

        stack.Recycle(gameObject);
    }

    // Instantiate names a copy "<prefab>(Clone)"; the pools are keyed by the prefab's own name
    private static string GetPrefabName(string _instanceName)
    {
        string prefabName = _instanceName.Trim();

        while (prefabName.EndsWith(CLONE_SUFFIX))
        {
            prefabName = prefabName.Substring(0, prefabName.Length - CLONE_SUFFIX.Length).TrimEnd();
        }

        return prefabName;
    }
}
