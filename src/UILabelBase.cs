/*
 * Base for labels that need the Text component on the same object; Awake throws if it is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILabelBase : MonoBehaviour
{
	public Text textLabel { get; private set; }

	protected virtual void Awake()
	{
		textLabel = GetComponent<Text>();
		if (textLabel == null)
		{
			throw new UnityException("Could not find Text component attached to '" + base.gameObject.name + "'");
		}
	}
}
