using UnityEngine;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;

public class LocalizationUtils : MonoBehaviour
{
	// each text field with the key of the text it shows, translated again when the language changes
	protected Dictionary<TextField, string> translatedTexts = new Dictionary<TextField, string>();
	
	public void AddTranslationText(TextField tf, string key)
	{
		translatedTexts[tf] = key;
		tf.text = Localizations.Instance.Translate(key);
	}
	
	// the label's alignment and the button's fitting to its label only matter where the clip is drawn
	public void AddTranslationButton(MovieClip mc, string key, LocalizedButton.Alignment alignment = LocalizedButton.Alignment.center, bool resizeButton = true)
	{
		AddTranslationText(mc.getChildByName<TextField>("tfLabel"), key);
		
		new LocalizedButton(mc);
	}
	
	void OnLanguageChanged()
	{
		foreach(KeyValuePair<TextField, string> entry in translatedTexts)
		{
			entry.Key.text = Localizations.Instance.Translate(entry.Value);
		}
	}
}
