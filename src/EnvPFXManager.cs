/*
 * The environment's ambient particles (mist, fireflies, falling leaves ...). A run starts them with
 * InitEnvParticles (GameManager.StartGame, MinigameManager.StartMinigame) and the game over stops
 * them with StopEnvParticles; between runs they stay off.
 */
using UnityEngine;

public class EnvPFXManager : MonoBehaviour
{
    public static EnvPFXManager Instance = null;

    [Header("Ambient Particle Systems")]
    [SerializeField]
    private ParticleSystem[] envParticles;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void InitEnvParticles()
    {
        if (envParticles == null)
        {
            return;
        }

        for (int i = 0; i < envParticles.Length; i++)
        {
            if (envParticles[i] == null)
            {
                continue;
            }

            envParticles[i].gameObject.SetActive(true);
            envParticles[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            envParticles[i].Play(true);
        }
    }

    public void StopEnvParticles()
    {
        if (envParticles == null)
        {
            return;
        }

        for (int i = 0; i < envParticles.Length; i++)
        {
            if (envParticles[i] != null)
            {
                envParticles[i].Stop(true);
            }
        }
    }
}
