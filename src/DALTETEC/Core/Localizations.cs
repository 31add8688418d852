using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

namespace DALTETEC.Core
{
	// The translated texts. Tables are the files Localization/<language>.txt beside the game's assembly, one
	// "{key}=text" a line. The game starts in the site's language; listeners hear "OnLanguageChanged".
	public class Localizations
	{
		// the language of the site the game runs on (the host sets it)
		public static string SiteLanguage = "en";

		protected static Localizations instance;

		public static Localizations Instance
		{
			get
			{
				if (instance == null)
					instance = new Localizations();
				return instance;
			}
		}

		public List<GameObject> listeners = new List<GameObject>();
		public string currentLanguage = "en";
		public string mcLanguage = "en";

		protected Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();

		public Localizations()
		{
			initialize();
		}

		public void initialize()
		{
			mcLanguage = SiteLanguage;
			currentLanguage = mcLanguage;
			listeners.Clear();

			tables.Clear();
			foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Localization"), "*.txt"))
			{
				Dictionary<string, string> table = new Dictionary<string, string>();
				foreach (string line in File.ReadAllLines(file))
				{
					int separator = line.IndexOf('=');
					if (separator > 0)
						table[line.Substring(0, separator)] = line.Substring(separator + 1);
				}
				tables[Path.GetFileNameWithoutExtension(file)] = table;
			}
		}

		public void changeLanguage(string language)
		{
			currentLanguage = language;

			foreach (GameObject listener in listeners)
			{
				if (listener != null)
					listener.SendMessage("OnLanguageChanged", SendMessageOptions.DontRequireReceiver);
			}
		}

		// the text of a key (as the game writes it, in braces) in the current language, else in English, else the key
		public string Translate(string key)
		{
			Dictionary<string, string> table;
			string text;

			if (tables.TryGetValue(currentLanguage, out table) && table.TryGetValue(key, out text))
				return text;

			if (tables.TryGetValue("en", out table) && table.TryGetValue(key, out text))
				return text;

			return key;
		}
	}
}
