/*
 * Builds the 3D preview for one character in the store. InitCharacter reads the character's data
 * through its index into the list of character keys, tints the torch beam and glow by rarity, then
 * creates the character's art model under artParent. On that model it plays the idle animation,
 * hides the model's own torch and highlight, and moves the whole hierarchy to layer 12.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CharacterStoreItem : MonoBehaviour
{
	#region Variables

	#region Character Art Transform

	[Header( "Character Art Transform" )]
	[SerializeField]
	private Transform artParent;

	#endregion

	#region Torch Mesh

	[Header( "Torch Beam" )]
	[SerializeField]
	private MeshRenderer torchBeam;

	[SerializeField]
	private SpriteRenderer torchGlow;

	/// <summary>
	/// Created on each InitCharacter call and used to set the beam tint on this renderer only, so
	/// the shared material is not changed.
	/// </summary>
	private MaterialPropertyBlock propertyBlock;

	#endregion

	public int storeIndex;

	#endregion

	#region Functions

	public void InitCharacter( int _index )
	{
		storeIndex = _index;

		propertyBlock = new MaterialPropertyBlock();

		CharacterLoaderScriptable charData = DataManager.characterData[DataManager.characterStrings[storeIndex]];

		// Rarities without a case keep this white tint.
		Color torchColour = Color.white;

		switch (charData.characterRarity)
		{
			case CharacterRarity.Common:
				torchColour = DesignManager.Instance.commonTorchColour;
				break;
			case CharacterRarity.Rare:
				torchColour = DesignManager.Instance.rareTorchColour;
				break;
			case CharacterRarity.Legendary:
				// Legendary characters use the colour held in the field named epicTorchColour.
				torchColour = DesignManager.Instance.epicTorchColour;
				break;
			case CharacterRarity.VIP:
				torchColour = DesignManager.Instance.vipTorchColour;
				break;
			case CharacterRarity.Halloween:
				torchColour = DesignManager.Instance.halloweenColour;
				break;
			default:
				break;
		}

		// The block is read back before the colour is set, so any overrides already on the
		// renderer are kept.
		torchBeam.GetPropertyBlock( propertyBlock );

		propertyBlock.SetColor( "_Tint", torchColour );

		torchBeam.SetPropertyBlock( propertyBlock );

		torchGlow.color = torchColour;

		GameObject tempObj = GameObject.Instantiate( charData.artObj.gameObject );

		// Passing false keeps the prefab's local position, rotation and scale relative to
		// artParent instead of its world placement.
		tempObj.transform.SetParent( artParent, false );

		// Reverses the model's facing direction.
		tempObj.transform.forward = -tempObj.transform.forward;

		CharacterArt art = tempObj.GetComponent<CharacterArt>();

		art.PlayAnim( art.animator, "Idle" );

		art.torchMesh.gameObject.SetActive( false );

		art.characterHighlight.gameObject.SetActive( false );

		art.ToggleTorchComponents( false );

		IcyUtils.ChangeLayersRecursively( tempObj, 12 );
	}

	#endregion
}
