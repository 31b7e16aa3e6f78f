/*
 * Steps the current language forward or back, or sets it by number, and saves the choice.
 */
using System;
using UnityEngine;

public class LocNotifier : MonoBehaviour
{
	public void ChangeToNextLanguage()
	{
		ChangeLanguage(increase: true);
	}

	public void ChangeToPreviousLanguage()
	{
		ChangeLanguage(increase: false);
	}

	private void ChangeLanguage(bool increase)
	{
		// Wraps at both ends: from Arabic, value 12, one step forward gives 13, which equals the
		// count 13 and becomes 0, English; back from English gives 12.
		int language = (int)LocManager.instance.currentLanguage + (increase ? 1 : -1);
		int languageCount = Enum.GetValues(typeof(LocManager.Languages)).Length;
		if (language >= languageCount)
		{
			language = 0;
		}
		else if (language < 0)
		{
			language = languageCount - 1;
		}
		LocManager.instance.SetLanguage((LocManager.Languages)language);
		LocManager.instance.SaveLanguageSelection();
	}

	public void ChangeLanguage(int a_language)
	{
		// The number is cast without a range check.
		LocManager.instance.SetLanguage((LocManager.Languages)a_language);
		LocManager.instance.SaveLanguageSelection();
	}
}
