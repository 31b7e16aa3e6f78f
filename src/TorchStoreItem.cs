/*
 * Builds the 3D torch preview for a store slot. It instantiates the torch prefab under the art
 * parent, turns it to face the opposite way, tints its beam from torch data and moves the whole
 * hierarchy onto layer 12.
 */
using UnityEngine;
using UnityEngine.UI;
using Keiwando.BigInteger;
using UnityEngine.SocialPlatforms;

public class TorchStoreItem : MonoBehaviour
{
    [Header("Torch Art Transform")]
    [SerializeField] private Transform artParent;
    [Header("Torch Prefab")]
    [SerializeField] private GameObject torchObject;
    public int storeIndex;

    public void InitTorch(int _index)
    {
        storeIndex = _index;

        GameObject go = Instantiate(torchObject);
        go.transform.SetParent(artParent, false);
        go.transform.forward = -go.transform.forward;
        // The index picks a key from DataManager.torchStrings, and that key looks up the beam data
        // in DataManager.torchData.
        go.GetComponent<Torch>().SetTorchBeamColour(DataManager.torchData[DataManager.torchStrings[_index]]);
        IcyUtils.ChangeLayersRecursively(go, 12);
    }

    /// <summary>
    /// Unlike the index overload, this one leaves storeIndex unchanged.
    /// </summary>
    public void InitTorch(TorchLoadScriptable _torchData)
    {
        GameObject go = Instantiate(torchObject);
        go.transform.SetParent(artParent, false);
        go.transform.forward = -go.transform.forward;
        go.GetComponent<Torch>().SetTorchBeamColour(_torchData);
        IcyUtils.ChangeLayersRecursively(go, 12);
    }
}
