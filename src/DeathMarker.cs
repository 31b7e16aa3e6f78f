/*
 * Sets the death marker's label each time it is enabled. During a boss battle minigame the label
 * shows the waves passed, with the singular form for exactly one wave; in every other case it
 * shows the current score followed by "m".
 */
using UnityEngine;

public class DeathMarker : MonoBehaviour
{
	#region Variables

	#region Text Mesh

	[Header( "Text Mesh" )]
	[SerializeField]
	private TMPro.TextMeshPro textMesh;

	#endregion

	#endregion

	#region Functions

	private void OnEnable()
	{
		if( MinigameManager.minigameActive == true )
		{
			if( MinigameManager.currentMinigame == MinigameType.BossBattle)
			{
				if( MinibossManager.wavesPassed == 1 )
				{
					textMesh.text = MinibossManager.wavesPassed + " Wave";
				}
				else
				{
					textMesh.text = MinibossManager.wavesPassed + " Waves";
				}
			}
			else
			{
				textMesh.text = GameManager.Instance.CurrentScore.ToString() + "m";
			}
		}
		else
		{
			textMesh.text = GameManager.Instance.CurrentScore.ToString() + "m";
		}
	}

	#endregion
}
