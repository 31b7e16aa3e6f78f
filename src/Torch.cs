/*
 * The torch model (the store's torch tile prefab, and the torch a character holds). SetTorchBeamColour
 * dresses it as one torch from the torch list: the beam renderers take the torch's colour as the
 * "_Tint" of their property block (as CharacterStoreItem tints its beam), the glow sprites take it
 * as their colour, and the torch's override beam/glow materials and override mesh replace the
 * authored ones when they are set.
 */
using UnityEngine;

public class Torch : MonoBehaviour
{
    private const string TINT_PROPERTY = "_Tint";

    [Header("Torch Beam")]
    [SerializeField]
    private Renderer[] beamRenderers;

    [SerializeField]
    private SpriteRenderer[] glowRenderers;

    [Header("Torch Mesh (takes the torch's mesh override)")]
    [SerializeField]
    private MeshFilter torchMesh;

    private MaterialPropertyBlock propertyBlock;

    public void SetTorchBeamColour(TorchLoadScriptable _torchData)
    {
        if (_torchData == null)
        {
            return;
        }

        if (propertyBlock == null)
        {
            propertyBlock = new MaterialPropertyBlock();
        }

        if (beamRenderers != null)
        {
            for (int i = 0; i < beamRenderers.Length; i++)
            {
                if (beamRenderers[i] == null)
                {
                    continue;
                }

                if (_torchData.beamOverrideMat != null)
                {
                    beamRenderers[i].sharedMaterial = _torchData.beamOverrideMat;
                }

                beamRenderers[i].GetPropertyBlock(propertyBlock);
                propertyBlock.SetColor(TINT_PROPERTY, _torchData.torchColour);
                beamRenderers[i].SetPropertyBlock(propertyBlock);
            }
        }

        if (glowRenderers != null)
        {
            for (int i = 0; i < glowRenderers.Length; i++)
            {
                if (glowRenderers[i] == null)
                {
                    continue;
                }

                if (_torchData.glowOverrideMat != null)
                {
                    glowRenderers[i].sharedMaterial = _torchData.glowOverrideMat;
                }

                glowRenderers[i].color = _torchData.torchColour;
            }
        }

        if (torchMesh != null && _torchData.meshOverride != null)
        {
            torchMesh.sharedMesh = _torchData.meshOverride;
        }
    }
}
