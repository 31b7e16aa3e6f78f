/*
 * Polls a text label every frame and keeps a button's interactable state and its animator's
 * "Inactive" flag in step with whether the label is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnableButtonIfTextIsValid : MonoBehaviour
{
	[SerializeField]
	private Text textLabel;

	[SerializeField]
	private Button button;

	private bool isActive;

	private void OnEnable()
	{
		// Starting from the button's own state makes the first Update apply the label's state.
		isActive = button.interactable;
	}

	private void Update()
	{
		bool isValid = !string.IsNullOrEmpty(textLabel.text);
		// Only changes are applied, so the animator bool is not rewritten every frame.
		if (isValid != isActive)
		{
			button.interactable = isValid;

			Animator buttonAnimator = button.GetComponent<Animator>();
			if (buttonAnimator != null)
			{
				buttonAnimator.SetBool("Inactive", !isValid);
			}

			isActive = isValid;
		}
	}
}
