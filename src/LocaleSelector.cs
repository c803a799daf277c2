/*
 * Restores the saved locale index on start and applies locale changes only after localization has
 * finished initializing, saving the chosen index to PlayerPrefs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class LocaleSelector : MonoBehaviour
{
	private bool active = false;

	private void Start()
    {
        // An unsaved key returns 0, which selects the first available locale.
        int id = PlayerPrefs.GetInt("LocaleId");

        ChangeLocale(id);
    }

    public void ChangeLocale(int id)
    {
		// A change requested while another is pending is dropped, not queued.
		if (active)
        {
			return;
        }

		StartCoroutine(SetLocale(id));
    }

	IEnumerator SetLocale(int id)
    {
		active = true;
		yield return LocalizationSettings.InitializationOperation;

        PlayerPrefs.SetInt("LocaleId", id);
		LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[id];

		active = false;
	}
} 
