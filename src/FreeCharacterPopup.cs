/*
 * Shows the next item unlocked in this run: a character or a torch. Each time the popup is
 * enabled, InitCharacter destroys the previous model, takes the last key in
 * GameManager.charactersUnlockedThisRun, spawns the matching model on layer 14, and removes that
 * key. Repeated enables therefore work back through the list until it is empty. The model is
 * destroyed again when the popup is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FreeCharacterPopup : MonoBehaviour
{
	public static FreeCharacterPopup Instance = null;

	#region Character Location

	[Header( "Character Location" )]
	[SerializeField]
	private Transform characterLocation;

	[Header ( "Torch Location" )]
	[SerializeField]
	private Transform torchLocation;

	#endregion

	private GameObject currentChar;

	private MilestoneUnlockType unlockType;

	/// <summary>
	/// Holds the key of the item shown last.
	/// </summary>
	public string currentCharacterString = string.Empty;

	private void Awake()
	{
		if ( Instance == null )
		{
			Instance = this;
		}
	}

	private void OnEnable()
	{
		InitCharacter();
	}

	public void InitCharacter()
	{
		if ( currentChar != null )
		{
			Destroy( currentChar.gameObject );
		}

		// With nothing left to show, the previous model has already been destroyed and no new one
		// is created.
		if( GameManager.charactersUnlockedThisRun.Count <= 0)
		{
			Debug.Log( "Entered Init Character Again when characters remaining is 0" );
			return;
		}
		
		//Instantiate a character in the character model box according to dictionary

		int index = GameManager.charactersUnlockedThisRun.Count - 1;

		string key = GameManager.charactersUnlockedThisRun[index];

		// A key containing neither "char" nor "torch" keeps the unlock type left by the previous
		// call.
		if( key.Contains("char") )
		{
			unlockType = MilestoneUnlockType.Character;

		}
		else if( key.Contains("torch") )
		{
			unlockType = MilestoneUnlockType.Torch;
		}

		switch (unlockType)
		{
			case MilestoneUnlockType.Character:
				SpawnCharacter(key);
				break;
			case MilestoneUnlockType.Torch:
				SpawnTorch(key);
				break;
			case MilestoneUnlockType.Coin:
				break;
			default:
				break;
		}

		currentCharacterString = key;

		GameManager.charactersUnlockedThisRun.Remove(key);

	}

	private void OnDisable()
	{
		Destroy( currentChar );
	}

	private void SpawnCharacter( string _charactarID)
	{
		GameObject tempObj = GameObject.Instantiate( DataManager.characterData[_charactarID].artObj.gameObject );

		tempObj.transform.SetParent( characterLocation, false );

		// Reverses the model's facing direction, as the store preview does.
		tempObj.transform.forward = -tempObj.transform.forward;

		CharacterArt art = tempObj.GetComponent<CharacterArt>();

		art.PlayAnim( art.animator, "Idle" );

		art.torchMesh.gameObject.SetActive( false );

		art.characterHighlight.gameObject.SetActive( false );

		art.ToggleTorchComponents( false );

		currentChar = tempObj;

		IcyUtils.ChangeLayersRecursively( tempObj, 14 );
	}

	private void SpawnTorch(string _torchID)
	{

		GameObject tempObj = GameObject.Instantiate( DesignManager.Instance.torchItemPrefab );

		tempObj.transform.SetParent( torchLocation, false );

		tempObj.transform.forward = Vector3.zero;

		tempObj.GetComponent<TorchStoreItem>().InitTorch( DataManager.torchData[_torchID] );

		currentChar = tempObj;

		IcyUtils.ChangeLayersRecursively( tempObj, 14 );
	}


	public void EquipCharacter()
	{

		UIManager.UI_MainMenu.EquipNewCharacter();
	}
}
