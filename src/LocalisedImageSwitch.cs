/*
 * Shows a localised sprite whose Resources path is read from the language table row csvLineNo.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalisedImageSwitch : MonoBehaviour
{
	[SerializeField]
	private Image imageToSwitch;

	private bool loadedImage;

	[SerializeField]
	private int csvLineNo = 1;

	private void Start()
	{
		UpdateImage();
	}

	public void UpdateImage()
	{
		if (loadedImage)
		{
			// Frees the previously loaded sprite before loading the one for the new language.
			Resources.UnloadAsset(imageToSwitch.overrideSprite);
		}
		if (LocManager.instance.Get(csvLineNo, out string _output, out var _, out var _))
		{
			loadedImage = true;
			imageToSwitch.overrideSprite = Resources.Load<Sprite>(_output);
		}
		else
		{
			imageToSwitch.overrideSprite = null;
		}
	}
}
