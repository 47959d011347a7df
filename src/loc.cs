/*
 * Lookups load the table for default_language on first use, and load it again whenever that
 * language changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Localized strings, read from Resources/loc/&lt;language&gt;: one "key=text" a line. An unknown
/// key is shown as it is.
/// </summary>
public static class loc {

    public static SystemLanguage default_language = Application.systemLanguage;

    static Dictionary<string, string> strings;
    static SystemLanguage loaded;

    public static string get(string key) {
        if (strings == null || loaded != default_language) {
            Load();
        }

        string text;
        return strings.TryGetValue(key, out text) ? text : key;
    }

    static void Load() {
        strings = new Dictionary<string, string>();
        loaded = default_language;

        // Without a file the table stays empty, so every key comes back unchanged.
        TextAsset file = Resources.Load<TextAsset>("loc/" + default_language);
        if (file == null) {
            return;
        }

        foreach (string line in file.text.Split('\n')) {
            int eq = line.IndexOf('=');
            // eq > 0 skips lines that have no '=' or that start with one. A later duplicate key
            // overwrites an earlier one.
            if (eq > 0) {
                strings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }
    }
}
