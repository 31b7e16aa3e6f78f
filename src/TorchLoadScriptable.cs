using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Torch load scriptable
/// </summary>
public class TorchLoadScriptable : ScriptableObject {
    [Header("Torch Info")]
    public string torchDisplayName;
    public CharacterRarity torchRarity;
    public LocIDs locID;

    //Purchase Options
    [Header("Store Data")]
    public PurchaseType purchaseType;
    public int cost;
    public string store_id;

    // Torch Colours
    [Header("Torch Colour")]
    public Color torchColour;

    // Torch Overrides
    [Header("Torch Override Materials")]
    public Material beamOverrideMat;
    public Material glowOverrideMat;
    public GameObject torchEndPFX;
    public Mesh meshOverride;

    [NonSerialized]
    public CharacterLockState lockState; //current lock state in Game
}
