/*
 * Wraps PlayerPrefs so that every key is stored under its encrypted form. Ints, floats and plain
 * strings keep readable values, while the Secret methods also encrypt the value. Encryption gives
 * the same output for the same input, so a key name always reaches the same entry.
 */
using LitJson;
using UnityEngine;
public class LocalDataTool
{
    public static void SetInt(string key, int data)
    {
        PlayerPrefs.SetInt(Global.ConductEncryption(key), data);
    }

    public static int GetInt(string key, int defaultData)
    {
        return PlayerPrefs.GetInt(Global.ConductEncryption(key), defaultData);
    }

    public static void SetString(string key, string data)
    {
        PlayerPrefs.SetString(Global.ConductEncryption(key), data);
    }

    public static string GetString(string key, string defaultData)
    {
        return PlayerPrefs.GetString(Global.ConductEncryption(key), defaultData);
    }

    public static void SetFloat(string key, float data)
    {
        PlayerPrefs.SetFloat(Global.ConductEncryption(key), data);
    }

    public static float GetFloat(string key, float defaultData)
    {
        return PlayerPrefs.GetFloat(Global.ConductEncryption(key), defaultData);
    }

    public static void SetSecretString(string key, string data)
    {
        PlayerPrefs.SetString(Global.ConductEncryption(key), Global.ConductEncryption(data));
    }

    public static string GetSecretString(string key, string defaultData = "")
    {
        string value = PlayerPrefs.GetString(Global.ConductEncryption(key), string.Empty);
        // An empty stored string counts as missing and returns defaultData instead of being
        // decrypted.
        return value != string.Empty ? Global.ConductDecrypt(value) : defaultData;
    }

    public static T GetSecretString<T>(string key, T defaultData)
    {
        string value = PlayerPrefs.GetString(Global.ConductEncryption(key), string.Empty);
        // LitJson parses the decrypted text as JSON into T.
        return value != string.Empty ? JsonMapper.ToObject<T>(Global.ConductDecrypt(value)) : defaultData;
    }

    public static void SaveData()
    {
        // Writes pending PlayerPrefs changes to disk.
        PlayerPrefs.Save();
    }
}
