/*
 * The art prefab of one character (CharacterLoaderScriptable.artObj): the model the player steers,
 * the menu and store show, and the torch it holds.
 *  - rotationNode is the node Player turns; animator/PlayAnim play its animations.
 *  - The torch beam is the object whose trigger collider is tagged "FlashLight": ToggleBeamState
 *    turns it (and the character highlight) on or off, so enemies are only stunned while it is on,
 *    and TorchOn reports that state. SetTorchBeamScale stretches it along its local z (its length)
 *    from its authored scale, so the beam reaches further.
 *  - SetTorchFloatAmount passes the battery level (0-1) to the beam and torch materials.
 *  - SetTorchColours tints the beam ("_Tint", as the store tiles do) and the glow sprites; the torch
 *    overload also swaps in the torch's override materials and mesh.
 *  - PlayPowerupPFX/StopPFX play the active powerup's effect on the character: DesignManager's
 *    character PFX for it, spawned through PFXManager.
 * The beam starts off.
 */
using UnityEngine;

public class CharacterArt : MonoBehaviour
{
    private const string TINT_PROPERTY = "_Tint";

    [Header("Rotation Node")]
    public Transform rotationNode;

    [Header("Animator")]
    public Animator animator;

    [Header("Torch Mesh")]
    public MeshFilter torchMesh;

    [Header("Torch Components (hidden in the store and popups)")]
    [SerializeField]
    private GameObject[] torchComponents;

    [Header("Torch Beam (holds the FlashLight trigger collider)")]
    [SerializeField]
    private Transform torchBeam;

    [SerializeField]
    private Renderer[] beamRenderers;

    [SerializeField]
    private SpriteRenderer[] glowRenderers;

    [Header("Character Highlight")]
    public GameObject characterHighlight;

    private bool torchOn;
    private Vector3 beamBaseScale = Vector3.one;
    private MaterialPropertyBlock propertyBlock;
    private ParticleSystem activePowerupPFX;

    public bool TorchOn
    {
        get { return torchOn; }
    }

    private void Awake()
    {
        propertyBlock = new MaterialPropertyBlock();

        if (torchBeam != null)
        {
            beamBaseScale = torchBeam.localScale;
        }

        if (beamRenderers == null)
        {
            beamRenderers = new Renderer[0];
        }

        if (glowRenderers == null)
        {
            glowRenderers = new SpriteRenderer[0];
        }

        ToggleBeamState(false);
    }

    #region Animation

    public void PlayAnim(Animator _animator, string _animName)
    {
        if (_animator == null)
        {
            return;
        }

        _animator.Play(_animName, 0, 0.0f);
    }

    #endregion

    #region Torch

    public void ToggleTorchComponents(bool _state)
    {
        if (torchComponents != null)
        {
            for (int i = 0; i < torchComponents.Length; i++)
            {
                if (torchComponents[i] != null)
                {
                    torchComponents[i].SetActive(_state);
                }
            }
        }

        if (!_state)
        {
            ToggleBeamState(false);
        }
    }

    public void ToggleBeamState(bool _state)
    {
        torchOn = _state;

        if (torchBeam != null)
        {
            torchBeam.gameObject.SetActive(_state);
        }

        if (characterHighlight != null)
        {
            characterHighlight.SetActive(_state);
        }
    }

    public void SetTorchBeamScale(float _scale)
    {
        if (torchBeam == null)
        {
            return;
        }

        torchBeam.localScale = new Vector3(beamBaseScale.x, beamBaseScale.y, beamBaseScale.z * _scale);
    }

    public void SetTorchFloatAmount(float _amount)
    {
        float amount = Mathf.Clamp01(_amount);

        for (int i = 0; i < beamRenderers.Length; i++)
        {
            SetRendererFloat(beamRenderers[i], amount);
        }

        if (torchMesh != null)
        {
            SetRendererFloat(torchMesh.GetComponent<Renderer>(), amount);
        }
    }

    private void SetRendererFloat(Renderer _renderer, float _value)
    {
        if (_renderer == null)
        {
            return;
        }

        _renderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetFloat("_FloatAmount", _value);
        _renderer.SetPropertyBlock(propertyBlock);
    }

    public void SetTorchColours(Color _colour)
    {
        for (int i = 0; i < beamRenderers.Length; i++)
        {
            if (beamRenderers[i] == null)
            {
                continue;
            }

            beamRenderers[i].GetPropertyBlock(propertyBlock);
            propertyBlock.SetColor(TINT_PROPERTY, _colour);
            beamRenderers[i].SetPropertyBlock(propertyBlock);
        }

        for (int i = 0; i < glowRenderers.Length; i++)
        {
            if (glowRenderers[i] != null)
            {
                glowRenderers[i].color = _colour;
            }
        }
    }

    public void SetTorchColours(TorchLoadScriptable _torchData)
    {
        if (_torchData == null)
        {
            return;
        }

        for (int i = 0; i < beamRenderers.Length; i++)
        {
            if (beamRenderers[i] != null && _torchData.beamOverrideMat != null)
            {
                beamRenderers[i].sharedMaterial = _torchData.beamOverrideMat;
            }
        }

        for (int i = 0; i < glowRenderers.Length; i++)
        {
            if (glowRenderers[i] != null && _torchData.glowOverrideMat != null)
            {
                glowRenderers[i].sharedMaterial = _torchData.glowOverrideMat;
            }
        }

        if (torchMesh != null && _torchData.meshOverride != null)
        {
            torchMesh.sharedMesh = _torchData.meshOverride;
        }

        SetTorchColours(_torchData.torchColour);
    }

    #endregion

    #region Powerup PFX

    public void PlayPowerupPFX(PowerUpType _type)
    {
        StopPFX();

        if (_type == PowerUpType.None)
        {
            return;
        }

        GameObject prefab = GetDesignPowerupPFX(_type);

        if (prefab != null && PFXManager.Instance != null)
        {
            activePowerupPFX = PFXManager.PlayPFX(prefab, transform.position, transform);
        }
    }

    public void StopPFX()
    {
        // A pooled effect goes back to its pool once stopped (DestroyAfterPFX); once pooled it may
        // be in use elsewhere, so it is only stopped while it is still on this character
        if (activePowerupPFX != null && activePowerupPFX.transform.IsChildOf(transform))
        {
            StopSystem(activePowerupPFX);
        }

        activePowerupPFX = null;
    }

    private void StopSystem(ParticleSystem _system)
    {
        if (_system != null)
        {
            _system.Stop(true);
        }
    }

    private GameObject GetDesignPowerupPFX(PowerUpType _type)
    {
        if (DesignManager.Instance == null)
        {
            return null;
        }

        switch (_type)
        {
            case PowerUpType.CoinFrenzy:
                return DesignManager.Instance.characterCoinPFX;
            case PowerUpType.SuperCharge:
                return DesignManager.Instance.characterPowerPFX;
            case PowerUpType.SuperScore:
                return DesignManager.Instance.characterScorePFX;
            default:
                return null;
        }
    }

    #endregion
}
