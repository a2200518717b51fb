// Stand-in for SmartLocalization 2.x (LanguageManager), written from the game's callers: the texts of the current
// language are read from Resources at "Localization/strings_<code>", a flat JSON object key -> text. A missing key
// gives the key itself, so the gap shows.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;

        public SmartCultureInfo(string languageCode)
        {
            this.languageCode = languageCode;
        }
    }

    public class LanguageManager
    {
        private const string DefaultLanguage = "en";

        private static LanguageManager instance;
        private Dictionary<string, string> texts = new Dictionary<string, string>();
        private TextAsset loadedFrom;
        private bool loaded;

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                    instance.ChangeLanguage(DefaultLanguage);
                }
                return instance;
            }
        }

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        /// <summary>Unity kept the manager alive across scenes; this one is not a scene object, so it always is.</summary>
        public static void SetDontDestroyOnLoad()
        {
        }

        private static string PathOf(string languageCode)
        {
            return "Localization/strings_" + languageCode;
        }

        public void ChangeLanguage(string languageCode)
        {
            CurrentlyLoadedCulture = new SmartCultureInfo(languageCode);
            loaded = false;
            Load();
        }

        public string GetTextValue(string key)
        {
            if (key == null)
                return null;
            Load();
            return texts.TryGetValue(key, out string text) ? text : key;
        }

        // Reads the strings file again when Resources gives another asset (the host forgot what it had loaded).
        private void Load()
        {
            TextAsset asset = Resources.Load<TextAsset>(PathOf(CurrentlyLoadedCulture.languageCode));
            if (loaded && ReferenceEquals(asset, loadedFrom))
                return;
            loaded = true;
            loadedFrom = asset;
            texts = new Dictionary<string, string>();
            if (asset == null)
            {
                Debug.LogWarning("No strings file for language '" + CurrentlyLoadedCulture.languageCode + "' at Resources/" + PathOf(CurrentlyLoadedCulture.languageCode));
                return;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(asset.text))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        texts[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                }
            }
            catch (System.Exception e) when (e is JsonException || e is System.InvalidOperationException)
            {
                Debug.LogError("The strings file Resources/" + PathOf(CurrentlyLoadedCulture.languageCode) + " is not a JSON object: " + e.Message);
            }
        }
    }
}
