/*
 * Loads localized strings from the LanguageInfo asset into a dictionary keyed by id. It lists the
 * languages found as fields of the row type and returns text in the current or a given language.
 * GetString(id) uses CurLanguage, which stays English until SetLanguage changes it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using LitJson;
using Tool;

/// <summary>
/// 多语言数据管理类
/// </summary>
public class LanguageTable
{
    /// <summary>
    /// Filled in the constructor by reflection from the public field names of the row type.
    /// </summary>
    public List<SystemLanguage> Languages = new List<SystemLanguage>();
    //多语言数据
    public Dictionary<string, LanguageData> Table = new Dictionary<string, LanguageData>();
    //当前语言
    public SystemLanguage CurLanguage = SystemLanguage.English;

    public LanguageTable()
    {
        LanguageInfo data = Resources.Load<ScriptableObject>("ScripTableObject/LanguageInfo") as LanguageInfo;
        data.Data.ForEach(d =>
        {
            if (d != null)
            {
                // The id's string form is the key; a repeated id makes Dictionary.Add throw.
                this.Table.Add(d.id.ToString(), d);
            }
        });
        //通过反射获取Languages
        Type type = data.Data[0].GetType();
        // The row type comes from the first entry, so the list must not be empty and that entry
        // must be set. Each public field other than id is turned into a SystemLanguage by name
        // through Global.GetEnumByString.
        MemberInfo[] membs = type.GetMembers();
        foreach (var item in membs)
        {
            MemberInfo member = item;
            if (member.MemberType == MemberTypes.Field && member.Name != "id")
            {
                Languages.Add(Global.GetEnumByString<SystemLanguage>(member.Name));
            }
        }
    }

    /// <summary>
    /// 通过ID获取字符串
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetString(string id)
    {
        LanguageData data;
        if (this.Table.TryGetValue(id, out data))
        {
            // Stored text writes line breaks as a backslash followed by n, and Replace turns each
            // one into a real newline.
            return this.ChooseString(data).Replace("\\n", "\n");
        }
        // A missing id logs a warning and returns an empty string.
        LogTool.Warn("(GetString) Can not find id " + id);
        return string.Empty;
    }

    /// <summary>
    /// 通过ID获取指定语言字符串
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetString(string id,SystemLanguage systemLanguage)
    {
        LanguageData data;
        if (this.Table.TryGetValue(id, out data))
        {
            return this.ChooseString(data,systemLanguage).Replace("\\n","\n");
        }
        LogTool.Warn("(GetString) Can not find id " + id);
        return string.Empty;
    }

    /// <summary>
    /// 设置当前语言
    /// </summary>
    /// <param name="systemLanguage"></param>
    public void SetLanguage(SystemLanguage systemLanguage)
    {
        //通用中文按繁体中文处理
        if(systemLanguage == SystemLanguage.Chinese)
        {
            systemLanguage = SystemLanguage.ChineseTraditional;
        }
        CurLanguage = systemLanguage;
    }

    /// <summary>
    /// 选择语言类型
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private string ChooseString(LanguageData data)
    {
        return this.ChooseString(data, this.CurLanguage);
    }

    /// <summary>
    /// 选择语言类型
    /// </summary>
    /// <param name="data"></param>
    /// <param name="systemLanguage"></param>
    /// <returns></returns>
    private string ChooseString(LanguageData data, SystemLanguage systemLanguage)
    {
        // Only Simplified Chinese, Traditional Chinese and English have text here; every other
        // language falls back to English.
        switch (systemLanguage)
        {
            case SystemLanguage.ChineseSimplified:
                return data.ChineseSimplified;
            case SystemLanguage.ChineseTraditional:
                return data.ChineseTraditional;
            case SystemLanguage.English:
                return data.English;
            default:
                return data.English;
        }
    }
}
