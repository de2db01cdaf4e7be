/*
 * Extension methods that fill a FairyGUI text field with the localized string for a key,
 * optionally formatted with arguments through string.Format.
 */
using FairyGUI;
using protobuf;
using UnityEngine;

public static class Extension
{
    public static void SetText(this GTextField text, string key)
    {
        string val = Data.GetLanguage(key);
        text.text = val;
    }

    public static void Format(this GTextField text, string key, params object[] args)
    {
        string val = Data.GetLanguage(key);
        text.text = string.Format(val, args);
    }
}
