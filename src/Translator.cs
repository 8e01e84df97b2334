/*
 * Holds translations for the device language, keyed in lowercase and read once by Load from a
 * "language" XML resource. After the first scene loads, TranslateGame passes each active Text
 * component's text through Translate, which returns the line unchanged when it has no entry. Load
 * has to have filled the table before then, or no text changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;

namespace PriroMex {
    public static class Translator {
        private static readonly Dictionary<string, string> contents = new Dictionary<string, string>();
        private static bool loaded = false;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void TranslateGame() {
            foreach (Text textComponent in Object.FindObjectsOfType<Text>()) {
                textComponent.text = Translate(textComponent.text);
            }
        }

        public static string Translate(string line) {
            if (string.IsNullOrEmpty(line)) {
                return line;
            }
            
            // Lowercasing makes the lookup ignore case: "Play", "PLAY" and "play" share one entry.
            string key = line.ToLower();

            if (contents.ContainsKey(key)) {
                // An all-caps source gets an uppercased translation, so "PLAY" stays in capitals;
                // mixed case gets the stored text as is.
                if (IsSentenceUpperCase(line)) {
                    return contents[key].ToUpper();
                }

                return contents[key];
            }

            return line;
        }

        private static bool IsSentenceUpperCase(string line) {
            for (int i = 0; i < line.Length; i++) {
                char value = line[i];
                // Non-letters are skipped, so "GO!" counts as upper case and a line with no
                // letters, such as "123", does too.
                if (char.IsLetter(value) && !char.IsUpper(value)) {
                    return false;
                }
            }

            return true;
        }

        public static void Load() {
            if (!loaded) {
                // Set before reading, so a missing resource is not looked up again.
                loaded = true;
                TextAsset textAsset = (TextAsset) Resources.Load("language");
                if (textAsset == null) {
                    return;
                }

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(textAsset.text);
                // The SystemLanguage name is lowercased, e.g. English becomes "english", which is
                // the element name each text section must use.
                string targetLanguage = Application.systemLanguage.ToString().ToLower();
                ReadNodes(xmlDocument.FirstChild, targetLanguage);
            }
        }

        private static void ReadNodes(XmlNode language, string targetLanguage) {
            foreach (XmlNode section in language.ChildNodes) {
                if (section.Name == "text") {
                    foreach (XmlNode text in section.ChildNodes) {
                        if (text.Name == targetLanguage) {
                            // Add throws on a key seen before, including keys that differ only in
                            // case; break keeps the first matching language element.
                            contents.Add(section.Attributes["value"].Value.ToLower(), text.InnerText);
                            break;
                        }
                    }
                }
            }
        }
    }
}
