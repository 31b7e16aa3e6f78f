/*
 * Sets the marker's label to the saved highscore followed by "m" each time it is enabled.
 */
using UnityEngine;

public class HighscoreMarker : MonoBehaviour
{
	#region Variables

	#region Text Mesh

	[Header("Text Mesh")]
	[SerializeField]
	private TMPro.TextMeshPro textMesh;

	#endregion

	#endregion

	#region Functions

	private void OnEnable()
	{

		textMesh.text = SaveData.GetHighscore() + "m";
	}

	#endregion
}
