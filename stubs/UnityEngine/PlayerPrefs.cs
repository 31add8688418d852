// Stand-in for the Unity engine (UnityEngine): headless, nothing is drawn. Preferences kept in a small text file.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string filePath = "playerprefs.txt";
		static Dictionary<string, string> values;

		// One "key<TAB>value" line per entry; read on first use, written on Save.
		public static string FilePath
		{
			set { filePath = value; values = null; }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(filePath))
					{
						foreach (string line in File.ReadAllLines(filePath))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0)
								values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
					}
				}
				return values;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			int v;
			string s;
			return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }

		/// <summary>
		/// Only Save writes the file here, while Unity also writes preferences to disk itself when
		/// the application quits.
		/// </summary>
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> p in Values)
				lines.Add(p.Key + "\t" + p.Value);
			File.WriteAllLines(filePath, lines);
		}
	}
}
