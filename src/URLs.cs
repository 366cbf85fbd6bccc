// Web server addresses: the base URL and the face-image base, read once from the shipped Resources/settings file.
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class URLs
{
    public static string webBase;
    public static string faceBase;

    /// <summary>
    /// Loads once: webBase stays null until the first call and is set after it, so later calls
    /// return at once. A key missing from settings falls back to a built-in base, and faceBase then
    /// defaults to webBase plus a face path.
    /// </summary>
    static void Load()
    {
        if (webBase != null)
            return;
        TextAsset t = Resources.Load("settings", typeof(TextAsset)) as TextAsset;
        Dictionary<string, object> d = t == null ? null : Json.Deserialize(t.text) as Dictionary<string, object>;
        webBase = JsonHelper.JsonDataContainsKey(d, "web") ? JsonHelper.GetString(d, "web") : "http://127.0.0.1:8960";
        faceBase = JsonHelper.JsonDataContainsKey(d, "face") ? JsonHelper.GetString(d, "face") : webBase + "/face/";
    }

    /// <summary>
    /// Calls Load first, so this can be the very first call; path is appended with no separator
    /// added.
    /// </summary>
    public static string getFullURL(string path)
    {
        Load();
        return webBase + path;
    }

    public static string getFullFaceURL(string face)
    {
        Load();
        return faceBase + face;
    }
}
