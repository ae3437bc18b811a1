/*
 * Loads a JSON document of languages and fills LangStrings with the loc-to-text pairs of the one
 * whose lang value matches; CreateFromJSON must run before SetLanguage.
 */
using System.Collections.Generic;
using SimpleJSON;

public class LanguageInfo
{
    [System.NonSerialized] public Dictionary<string, string> LangStrings = new Dictionary<string, string>();

    public JSONNode rootNode;

    public void CreateFromJSON(string jsonString)
    {
        rootNode = JSON.Parse(jsonString);
    }

    public bool SetLanguage(string LangString)
    {
        // Cleared first, so a false result leaves the table empty.
        LangStrings.Clear();
        foreach (JSONObject item in rootNode["language"])
        {
            if (item["lang"].Value == LangString)
            {
                ProcessLanguage(item);
                return true;
            }
        }
        return false;
    }

    void ProcessLanguage(JSONObject language)
    {
        foreach (JSONObject item in language["translations"])
        {
            // Dictionary.Add throws if the same loc appears twice within one language.
            LangStrings.Add(item["loc"].Value, item["textString"].Value);
        }
    }
}
