/*
 * Shows the save's current character art under a UI parent. PopulateCharacter destroys any earlier
 * copy, instantiates the art from DataManager's entry for that character, starts its Idle
 * animation, hides its torch and re-enables the parent through ToggleCharacterState.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharacterSpawner : MonoBehaviour
{
    public static UICharacterSpawner Instance = null;

    [Header("Transform Hookups")]
    [SerializeField] private Transform characterParent;

    public GameObject currentCharacter;

    private void Awake()
    {
        // Only the first instance to wake becomes Instance; later ones stay unregistered but are
        // not destroyed.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void PopulateCharacter()
    {
        if (currentCharacter)
        {
            Destroy(currentCharacter);
        }

        GameObject charArt = Instantiate(DataManager.characterData[SaveData.GetCurrentCharacterString()].artObj.gameObject, characterParent, false);
        IcyUtils.ChangeLayersRecursively(charArt, 11);

        ToggleCharacterState(true);

        CharacterArt art = charArt.GetComponent<CharacterArt>();
        art.PlayAnim(art.animator, "Idle");
        art.torchMesh.gameObject.SetActive(false);
        currentCharacter = charArt;
    }

    public void ToggleCharacterState(bool _newState)
    {
        characterParent.gameObject.SetActive(_newState);
    }
}
