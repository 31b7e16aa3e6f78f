/*
 * Inspector pairing of one obstacle difficulty with its candidate kit prefabs.
 */
using UnityEngine;

[System.Serializable]
public class ObsKitData
{
    public ObsKitDifficulty kitDifficulty;
    public GameObject[] kits;
}
