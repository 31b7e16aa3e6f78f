/*
 * Presentation side of the miniboss. It forwards calls to its animator, fades a _LerpValue tint on
 * all materials of its meshes, and plays pooled spawn and death particle effects. The tint starts
 * at 1; StartTint fades it to 0 over 1.5 seconds and TintBack returns it to 1 over the same time.
 * Die only destroys the object, separately from PlayDeathAnim.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Miniboss : MonoBehaviour
{
    [Header("Animator")]
    [SerializeField] private Animator controller;

    [Header("PFX")]
    [SerializeField] private GameObject bossSpawnPFX;
    [SerializeField] private GameObject bossDeathPFX;

    [Header("Tintable Meshes")]
    [SerializeField] private MeshRenderer[] tintableMeshes;
    private void Start()
    {
        SetTintColour(1f);
    }

    public void SetAnimatorTrigger(string _trigger)
    {
        controller.SetTrigger(_trigger);
    }

    public void SetAnimatorBool(string _name, bool _newState)
    {
        controller.SetBool(_name, _newState);
    }

    public void PlayAnimation(string _animation)
    {
        controller.Play(_animation, 0, 0.0f);
    }

    private void SetTintColour(float _tintAmount)
    {
        for (int x = 0; x < tintableMeshes.Length; x++)
        {
            // Renderer.materials returns this renderer's own material instances, so the value
            // changes only this boss.
            Material[] mats = tintableMeshes[x].materials;
            for (int y = 0; y < mats.Length; y++)
            {
                mats[y].SetFloat("_LerpValue", _tintAmount);
            }
        }
    }

    public void StartTint()
    {
        StartCoroutine(LerpTint());
    }

    IEnumerator LerpTint()
    {
        float timer = 1.5f;
        while(timer >= 0)
        {
            timer -= Time.deltaTime;
            // timer / 1.5 runs from 1 down to about 0; e.g. with 0.75 s left the tint is 0.5.
            SetTintColour(timer / 1.5f);
            yield return null;
        }
    }

    public void TintBack()
    {
        StartCoroutine(LerpTintBack());
    }

    IEnumerator LerpTintBack()
    {
        float timer = 1.5f;
        while (timer >= 0)
        {
            timer -= Time.deltaTime;
            SetTintColour((1.5f - timer) / 1.5f);
            yield return null;
        }
    }

    ParticleSystem PlayPFX(GameObject _system, Vector3 _position, Transform _parent)
    {
        if (_system == null || _parent == null) //Safety checks
        {
            return null;
        }

        // Particles are pooled by prefab name in PFXManager's shared table, and the first use of a
        // name creates its stack.
        if (!PFXManager.recycledPFX.ContainsKey(_system.name))
        {
            PFXManager.recycledPFX.Add(_system.name, new RecycleStack());
        }
        GameObject spwnObj = PFXManager.recycledPFX[_system.name].RetrieveOrCreate(_system, true);
        spwnObj.transform.SetParent(_parent);
        spwnObj.transform.position = _position;
        // The pooled object must carry DestroyAfterPFX. Its particle system is restarted only if
        // it has stopped, so a reused effect that is still playing just moves.
        ParticleSystem system = spwnObj.GetComponent<DestroyAfterPFX>().particlesToPlay;
        if (system.isStopped)
        {
            system.Play();
        }

        return system;
    }

    public void PlaySpawnPFX(Vector3 _pos)
    {
        PlayPFX(bossSpawnPFX, _pos, PFXManager.Instance.transform);
        AudioController.Play("Boss_GroundSpawn");
    }

    public void PlayDeathPFX(Vector3 _pos)
    {
        PlayPFX(bossDeathPFX, _pos, PFXManager.Instance.transform);
    }

    public void PlayDeathAnim()
    {
        controller.SetTrigger("Die");
        AudioController.Play("Boss_Dead");
    }

    public void Die()
    {
        Destroy(gameObject);
    }
}
