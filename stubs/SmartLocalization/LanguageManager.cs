// Stand-in for SmartLocalization's LanguageManager: the singleton that holds the current language's
// string table and tells listeners when the language changes.
// Tables are data files in the output folder's Resources/Localization, one per language, named
// <languageCode>.json: { "languageCode": "en", "englishName": "English", "nativeName": "English",
// "texts": { "<key>": "<text>", ... } }. The languages on offer are the files present.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
	public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

	public class LanguageManager : MonoBehaviour
	{
		static LanguageManager instance;

		public string defaultLanguage = "en";
		public event ChangeLanguageEventHandler OnChangeLanguage;

		SmartCultureInfo loadedCulture;
		Dictionary<string, string> loadedTexts = new Dictionary<string, string>();

		/// <summary>Created on first use, with the default language loaded.</summary>
		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
					instance.LoadDefaultLanguage();
				}
				return instance;
			}
		}

		public static void SetDontDestroyOnLoad()
		{
			DontDestroyOnLoad(Instance.gameObject);
		}

		void Awake()
		{
			if (instance == null)
			{
				instance = this;
				LoadDefaultLanguage();
			}
		}

		void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}

		/// <summary>The language of the device (Application.systemLanguage) if a table exists for it, else null.</summary>
		public SmartCultureInfo GetDeviceCultureIfSupported()
		{
			string deviceLanguage = Application.systemLanguage.ToString();
			foreach (SmartCultureInfo culture in GetSupportedLanguages())
			{
				if (string.Equals(culture.englishName, deviceLanguage, StringComparison.OrdinalIgnoreCase))
				{
					return culture;
				}
			}
			return null;
		}

		/// <summary>Loads the culture's table and tells the OnChangeLanguage listeners.</summary>
		public void ChangeLanguage(SmartCultureInfo cultureInfo)
		{
			if (cultureInfo == null || !LoadLanguage(cultureInfo.languageCode))
			{
				Debug.LogError("[LanguageManager] No language table for " + (cultureInfo == null ? "null" : cultureInfo.languageCode));
				return;
			}
			if (OnChangeLanguage != null)
			{
				OnChangeLanguage(this);
			}
		}

		/// <summary>The text for key in the current language, or null if the table has no such key.</summary>
		public string GetTextValue(string key)
		{
			string value;
			if (key != null && loadedTexts.TryGetValue(key, out value))
			{
				return value;
			}
			Debug.LogWarning("[LanguageManager] No text for key " + key + " in language " + (loadedCulture == null ? "none" : loadedCulture.languageCode));
			return null;
		}

		void LoadDefaultLanguage()
		{
			if (loadedCulture == null && !LoadLanguage(defaultLanguage))
			{
				Debug.LogError("[LanguageManager] No language table for the default language " + defaultLanguage);
			}
		}

		bool LoadLanguage(string languageCode)
		{
			string path = Path.Combine(TableFolder, languageCode + ".json");
			if (!File.Exists(path))
			{
				return false;
			}
			Dictionary<string, string> texts;
			SmartCultureInfo culture = ReadTable(path, out texts);
			loadedCulture = culture;
			loadedTexts = texts;
			return true;
		}

		static List<SmartCultureInfo> GetSupportedLanguages()
		{
			List<SmartCultureInfo> cultures = new List<SmartCultureInfo>();
			if (Directory.Exists(TableFolder))
			{
				string[] files = Directory.GetFiles(TableFolder, "*.json");
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files)
				{
					Dictionary<string, string> texts;
					cultures.Add(ReadTable(file, out texts));
				}
			}
			return cultures;
		}

		static string TableFolder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources", "Localization"); }
		}

		static SmartCultureInfo ReadTable(string path, out Dictionary<string, string> texts)
		{
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
			{
				JsonElement root = document.RootElement;
				texts = new Dictionary<string, string>();
				JsonElement textsElement;
				if (root.TryGetProperty("texts", out textsElement))
				{
					foreach (JsonProperty entry in textsElement.EnumerateObject())
					{
						texts[entry.Name] = entry.Value.GetString();
					}
				}
				string code = Path.GetFileNameWithoutExtension(path);
				return new SmartCultureInfo(ReadString(root, "languageCode", code), ReadString(root, "englishName", code), ReadString(root, "nativeName", code));
			}
		}

		static string ReadString(JsonElement root, string name, string fallback)
		{
			JsonElement value;
			return root.TryGetProperty(name, out value) ? value.GetString() : fallback;
		}
	}
}
