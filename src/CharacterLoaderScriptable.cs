using UnityEngine;
using UnityEngine.UI;
using Malee;
using System;

[Serializable]
public class CharStats {

    public float moveSpeedBonus;
}

/// <summary>
/// Character load scriptable
/// based off the idea of creating lightweight scriptable objects to manage
/// a character
/// </summary>
public class CharacterLoaderScriptable : ScriptableObject {
    [Header("Character Info")]
    public string characterName;
    public CharacterRarity characterRarity;
    public LocIDs locID;

    //Purchase Options
    [Header("Store Data")]
    public PurchaseType purchaseType;
    public int cost;
    public string store_id;

    // Character Prefab
    [Header("Character Prefab")]
    public CharacterArt artObj;

    [NonSerialized]
    public CharacterLockState lockState; //current lock state in Game
}
