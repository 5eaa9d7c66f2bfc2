using System;
using System.Collections.Generic;
using RenbeVik.GMConsole;
using UnityEngine;

/// <summary>
/// The game's texts by id and the font to show them in, read from the Localization strings file in
/// Resources. OnUpdateLocalization is raised when they change.
/// </summary>
public class CyraraLocalization : SingletonMono<CyraraLocalization>
{
    public Action OnUpdateLocalization;
    public Font currentFont;
    private LocalizationData data = new LocalizationData();

    void Awake()
    {
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        data = JsonUtility.FromJson<LocalizationData>(asset.text);
        currentFont = new Font(data.font);
        if (OnUpdateLocalization != null)
        {
            OnUpdateLocalization();
        }
    }

    /// <summary>
    /// The text of that id; the id itself when the file has none.
    /// </summary>
    public string GetString(int id)
    {
        LocalizationString entry = data.strings.Find(s => s.id == id);
        return entry != null ? entry.text : id.ToString();
    }

    [Serializable]
    private class LocalizationData
    {
        public string font = string.Empty;
        public List<LocalizationString> strings = new List<LocalizationString>();
    }

    [Serializable]
    private class LocalizationString
    {
        public int id;
        public string text = string.Empty;
    }
}
