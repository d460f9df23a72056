/*
 * Static helpers for random picks and shuffles, XML deep copies, sign tests, enum conversion,
 * epoch-millisecond times, AES string encryption, short number formats, counting text tweens and
 * currency reward animations. LocalDataTool uses the encryption pair to hide PlayerPrefs keys and
 * values. SetNum formats the text shown by the counting tweens. The currency methods fly a
 * component to a TopPanel counter and, on arrival, call UpdateCurrency and AddCurrencyEffect.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using DG.Tweening;
using FairyGUI;
using XChange;
using LitJson;
using UnityEngine.SceneManagement;
using Object=UnityEngine.Object;
public class Global
{
    #region Randow About
    /// <summary>
    /// The float GetSign treats any magnitude below 0.000001 as zero.
    /// </summary>
    static private float PRECISION = 0.000001f;
    /// <summary>
    /// List随机选取一个
    /// </summary>
    public static T ArrRandom<T>(List<T> arr)
    {
        // An empty list gives default(T), null or 0, which a caller cannot tell apart from a
        // stored default.
        if (arr.Count == 0)
        {
            return default(T);
        }

        // Range with int bounds excludes the upper one, so index runs from 0 to Count-1.
        int index = UnityEngine.Random.Range(0, arr.Count);

        return arr[index];
    }

    /// <summary>
    /// ArrayList随机选择一个
    /// </summary>
    public static T ArrRandom<T>(ArrayList arr)
    {
        if (arr.Count == 0)
        {
            return default(T);
        }

        int index = UnityEngine.Random.Range(0, arr.Count);

        // Throws InvalidCastException when the picked element is not a T.
        return (T)arr[index];
    }

    /// <summary>
    /// 数组随机选择一个
    /// </summary>
    public static T ArrRandom<T>(Array arr)
    {
        if (arr.Length == 0)
        {
            return default(T);
        }
        
        int index = UnityEngine.Random.Range(0, arr.Length);

        return (T)arr.GetValue(index);
    }

    /// <summary>
    ///  复制出一份一样的数据，需要复制的数据都添加XMLSer
    /// </summary>
    public static T DeepCopy<T>(T obj)
    {
        object retval;
        using (MemoryStream ms = new MemoryStream())
        {
            // XmlSerializer copies only public read/write members and needs a public parameterless
            // constructor on T.
            XmlSerializer xml = new XmlSerializer(typeof(T));
            xml.Serialize(ms, obj);

            // After writing, the stream sits at its end; rewinding lets Deserialize read from the
            // first byte.
            ms.Seek(0, SeekOrigin.Begin);

            retval = xml.Deserialize(ms);

            ms.Close();
        }

        return (T)retval;    
    }

    /// <summary>
    /// 打乱List中的数据顺序
    /// </summary>
    public static List<T> RandomSortList<T>(List<T> ListT)
    {
        List<T> newList = new List<T>();
        ListT = new List<T>(ListT); // the caller's list stays as it was

        while (ListT.Count > 0)
        {
            T item = ListT[UnityEngine.Random.Range(0, ListT.Count)];

            newList.Add(item);

            // Remove drops the first equal element, which may be an earlier duplicate than the one
            // picked, but the result still holds the same values. Each removal shifts the list, so
            // the shuffle costs O(n²).
            ListT.Remove(item);
        }

        return newList;
    }
    #endregion

    #region 比例
    public static float GetSign(float num)
    {
        if (Math.Abs(num) < PRECISION)
        {
            return 0;
        }

        // For -3 this gives 3/-3 = -1; for 2.5 it gives 1.
        return Mathf.Abs(num) / num;
    }

    public static bool HasOppositeSigns(float value1, float value2)
    {
        // A negative quotient means the signs differ: 2 and -4 give -2, so the result is true.
        float value = value1 == 0 ? value1 / value2 : value2 / value1;

        return value < 0 ? true : false;
    }

    public static int GetSign(int num)
    {
        if (num == 0)
        {
            return 0;
        }

        // Integer division of the absolute value by num yields exactly 1 or -1; for example, -7
        // gives 7/-7 = -1.
        return Mathf.Abs(num) / num;
    }
    #endregion

    #region 枚举转换
    /// <summary>
    /// 获取枚举对应的int值
    /// </summary>
    public static string GetEnumValueString<T>(T enumType)
    {
        // Converts the enum to its underlying int and returns its decimal text, so a member with
        // value 3 gives "3".
        return Convert.ChangeType(enumType, typeof(int)).ToString();
    }

    /// <summary>
    /// 通过值获取枚举
    /// </summary>
    public static T GetEnumByString<T>(string enumValue)
    {
        // Enum.Parse accepts a member name or a numeric string and throws ArgumentException when
        // neither fits.
        return (T)Enum.Parse(typeof(T), enumValue);
    }

    /// <summary>
    /// int转enum
    /// </summary>
    public static T GetEnumByInt<T>(T enumType, int enumValue)
    {
        // The first argument only fixes T; its value is ignored. Enum.ToObject also accepts ints
        // that match no member.
        return (T)Enum.ToObject(typeof(T), enumValue);
    }
    #endregion

    #region 时间
    /// <summary>
    /// Unix epoch; DateTime subtraction ignores Kind, so subtracting this gives time since the
    /// epoch.
    /// </summary>
    static DateTime _date = new DateTime(1970, 1, 1, 0, 0, 0, 0);
    /// <summary>
    /// 获取当前时间
    /// </summary>
    public static long GetTime()
    {
        TimeSpan span = DateTime.UtcNow - _date;
        return Convert.ToInt64(span.TotalMilliseconds);
    }

    /// <summary>
    /// 获取今日0点时间
    /// </summary>
    public static long GetTodayTime()
    {
        // Local midnight is converted to UTC first, so at UTC+8 it becomes 16:00 UTC of the
        // previous day. The result is the epoch milliseconds of local midnight.
        TimeSpan span = DateTime.Now.Date.ToUniversalTime() - _date;
        return Convert.ToInt64(span.TotalMilliseconds);
    }

    /// <summary>
    /// 获取明日0点时间
    /// </summary>
    public static long GetTomorrowTime()
    {
        // Adds 86,400,000 ms, one day.
        return GetTodayTime() + 24 * 3600 * 1000;
    }

    /// <summary>
    /// 获取今天是星期几
    /// </summary>
    public static DayOfWeek GetDayOfWeek()
    {
        return DateTime.Now.DayOfWeek;
    }
    #endregion

    #region 加密解密
    /// <summary>
    /// Read on every call. Changing it renames every key LocalDataTool writes, so entries saved
    /// earlier are no longer found.
    /// </summary>
    public static string AesKey = "YOUR_32_CHARACTER_AES_KEY_HERE!!";

    /// <summary>
    /// 加密
    /// </summary>
    public static string ConductEncryption(string input)
    {
        byte[] keybytes = Encoding.UTF8.GetBytes(AesKey);

        RijndaelManaged m_Rijndael = new RijndaelManaged();

        m_Rijndael.Key = keybytes;
        // ECB uses no IV, so a given input and key always give the same output. LocalDataTool
        // relies on this to find its encrypted keys again.
        m_Rijndael.Mode = CipherMode.ECB;
        m_Rijndael.Padding = PaddingMode.PKCS7;

        ICryptoTransform encryptor = m_Rijndael.CreateEncryptor();

        byte[] inputarray = Encoding.UTF8.GetBytes(input);

        byte[] final_array = encryptor.TransformFinalBlock(inputarray, 0, inputarray.Length);

        // The ciphertext is returned as Base64 so it fits in a string.
        return Convert.ToBase64String(final_array, 0, final_array.Length);
    }


    /// <summary>
    /// 解密
    /// </summary>
    public static string ConductDecrypt(string valueDense)
    {
        byte[] keybytes = Encoding.UTF8.GetBytes(AesKey);

        RijndaelManaged m_Rijndael = new RijndaelManaged();

        m_Rijndael.Key = keybytes;
        m_Rijndael.Mode = CipherMode.ECB;
        m_Rijndael.Padding = PaddingMode.PKCS7;

        ICryptoTransform decryptor = m_Rijndael.CreateDecryptor();

        // Non-Base64 input throws FormatException. A different key or damaged data normally fails
        // the PKCS7 padding check with CryptographicException.
        byte[] inputarray = Convert.FromBase64String(valueDense);

        byte[] final_array = decryptor.TransformFinalBlock(inputarray, 0, inputarray.Length);

        return Encoding.UTF8.GetString(final_array);
    }
    #endregion

    #region 显示数值转换
    /// <summary>
    /// number转千
    /// </summary>
    /// <param name="numStr">number</param>
    public static string SetNumToKMB(string numStr)
    {
        string unit = string.Empty;

        int unitLen = GetNumUnit(numStr, 3, out unit);

        string buff = numStr.Substring(0, numStr.Length - unitLen);

        if (unitLen != 0)
        {
            if (unitLen > 2)
            {
                // With len 3, "12345" gets "K" and a unitLen of 3. The prefix is "12" and the next
                // two digits add ".34", giving "12.34K".
                buff = buff + "." + numStr.Substring(numStr.Length - unitLen, 2);
            }
            else
            {
                int start = numStr.Length - unitLen;

                buff = buff + "." + numStr.Substring(start, start);
            }
        }

        buff += unit;

        if (buff.Contains(".00"))
        {
            // "1000" first becomes "1.00K" and then "1K". Replace removes every ".00" in the text.
            buff = buff.Replace(".00", string.Empty);
        }

        return buff;
    }

    /// <summary>
    /// 通过千 百万 算转字符串
    /// </summary>
    public static string SetNum(string numStr)
    {
        string unit = string.Empty;

        // Six digits or fewer stay whole with commas: "123456" gives "123,456", while "1234567"
        // drops three digits and gives "1,234K".
        int unitLen = GetNumUnit(numStr, 6, out unit);

        string buff = numStr.Substring(0, numStr.Length - unitLen);

        string str = string.Empty;

        // Peels three digits at a time off the right end and puts a comma before each group.
        while (buff.Length > 3)
        {
            str = ',' + buff.Substring(buff.Length - 3, 3) + str;

            buff = buff.Substring(0, buff.Length - 3);
        }

        if (buff != null)
        {
            str = buff + str;
        }

        return str + unit;
    }

    /// <summary>
    /// Returns how many trailing digits to drop, with their unit. Nothing is dropped when str has
    /// at most len characters; beyond that, the unit steps up once per three extra characters.
    /// </summary>
    public static int GetNumUnit(string str, int len, out string unit)
    {
        int strLen = str.Length;

        if (strLen <= len)
        {
            unit = string.Empty;

            return 0;
        }

        string[] unitArr = new string[] { "K", "M", "B", "T", "Q" };

        // For len 3 and 10 characters, (10-3-1)/3 = 2 selects "B", and 9 digits are dropped.
        int i = (strLen - len - 1) / 3;

        // Capped at "Q": 20 characters with len 3 give i = 5, capped to 4, so 15 digits are
        // dropped and a five-digit prefix remains.
        i = i > unitArr.Length - 1 ? unitArr.Length - 1 : i;

        unit = unitArr[i];

        return (i + 1) * 3;
    }
    #endregion

    #region 数值刷新动画
    public static void UpDateValue(GObject textObject, float time, int startValue, int endValue)
    {
        // The getter always returns startValue; DOTween tracks the running value itself and hands
        // each step to the setter, which shows it through SetNum. The TextTween id lets DOTween
        // address all counting tweens together. SetUpdate(false) keeps them on scaled game time.
        DOTween.To(() => startValue, x =>
        {
            textObject.text = SetNum(x.ToString());
        }, endValue, time).SetEase(Ease.Linear).SetId(EnumConfig.DoTweenId.TextTween).SetUpdate(false).onComplete = ()=>
            {
            // Writes the exact end value when finished, so the final text does not depend on the
            // last tween step.
            textObject.text =SetNum(endValue.ToString());
            };
    }

    public static void UpDateValue(GObject textObject, float time, long startValue, long endValue)
    {
        // Same as the int overload, but uses DOTween's long tweening.
        DOTween.To(() => startValue, x =>
        {
            textObject.text = SetNum(x.ToString());
        }, endValue, time).SetEase(Ease.Linear).SetId(EnumConfig.DoTweenId.TextTween).SetUpdate(false).onComplete= ()=>
            {
                textObject.text = SetNum(endValue.ToString());
            };
    }
    #endregion

    #region 增加货币动画
    //单个货币 
    public static void CurrencyItemCreat(GComponent pos,GComponent gc, EnumConfig.CurrencyType currencyType, ShopData shopData, Dictionary<EnumConfig.CurrencyType, GComponent> currencyDic, TopPanel  topPanel) 
    {
        gc.GetChild("ValueText").text = string.Empty;

        gc.SetScale(2.2f, 2.2f);

        GRoot.inst.AddChild(gc);

        // Converts pos's local origin to root space, so the item appears over pos wherever pos
        // sits in the hierarchy.
        gc.position = pos.LocalToRoot(Vector2.zero, GRoot.inst);

        gc.sortingOrder = 10;

        // Flies for 0.8 s to the TopPanel counter's position, offset on y by UiMoveDis. ExpoIn
        // starts slowly and speeds up toward the target.
        gc.TweenMove(topPanel.currencyDic[currencyType].position+new Vector3( 0,BaseClass.Singleton<UIManager>.Instance.UiMoveDis,0),0.8f).OnComplete(() => 
        {         
            // Sets all four currencies from shopData at the moment the item arrives.
            UpdateCurrency(shopData);

            gc.visible = false;

            gc.position = new Vector3(0, 0, 0);

            AddCurrencyEffect(currencyType, topPanel);

        }).SetEase(EaseType.ExpoIn);
    }

    //多个货币 
    public static void CurrencyItemCreat(GComponent gc, EnumConfig.CurrencyType currencyType, List<long[]> datalist, GComponent gcpos, TopPanel topPanel)
    {
        // Needs an open AcquirePanel, whose Pos marks the spawn point.
        GComponent sourceGo = UIManager.Instance.GetOpenedWindow<AcquirePanel>(UiEnum.AcquirePanel).Pos;

        gc.GetChild("ValueText").text = string.Empty;

        gc.SetScale(0, 0);

        GRoot.inst.AddChild(gc);

        gc.position = sourceGo.LocalToRoot(Vector2.zero, GRoot.inst);

        gc.sortingOrder = 10;

        // Grows from 0 to 1.2 over the same 0.8 s as the flight, easing out while the move eases
        // in.
        gc.TweenScale(new Vector2(1.2f, 1.2f), 0.8f).SetEase(EaseType.QuadOut);

        gc.TweenMove(topPanel.currencyDic[currencyType].position + new Vector3(0, BaseClass.Singleton<UIManager>.Instance.UiMoveDis, 0), 0.8f).OnComplete(() =>
        {
            // Each datalist row holds a currency id at [0] and an amount at [1].
            UpdateCurrency(datalist);

            gc.visible = false;

            gc.position = new Vector3(0, 0, 0);

            AddCurrencyEffect(currencyType, topPanel);

        }).SetEase(EaseType.ExpoIn);
    }

    //加最后一瞬间的特效
    public static void AddMTEffect(GComponent gc, EnumConfig.CurrencyType currencyType)
    {
        GoWrapper gw = new GoWrapper();

        string effectString = string.Empty;

        // Each currency maps to its own prefab under Effect/Prefab. Every call makes a new
        // instance and places it in gc's "holder" graph through a GoWrapper.
        switch (currencyType)
        {
            case EnumConfig.CurrencyType.Gold:
                effectString = "Special_ui_1001_2"; 
                break;
            case EnumConfig.CurrencyType.Diamond:
                effectString = "Special_ui_1001_3"; break;
            case EnumConfig.CurrencyType.Chip:
                effectString = "Special_ui_1001_4"; break;
            case EnumConfig.CurrencyType.Gasoline:
                effectString = "Special_ui_1001_1"; break;
            case EnumConfig.CurrencyType.Null:
                break;
            default:
                break;
        }

        Object flowEffect = Resources.Load("Effect/Prefab/" + effectString);

        GameObject go = (GameObject)UnityEngine.Object.Instantiate(flowEffect);

        go.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

        go.SetActive(true);

        GGraph graph = gc.GetChild("holder").asGraph;

        gw.wrapTarget = go;

        graph.SetNativeObject(gw);
    }

    public static void AddCurrencyEffect(EnumConfig.CurrencyType currencyType, TopPanel topPanel) 
    {
        // Turning the TopPanel's effect off and on makes Unity run its disable and enable steps
        // again, so the effect restarts even if it was already active.
        topPanel.currentyEffectDic[currencyType].wrapTarget.SetActive(false);

        topPanel.currentyEffectDic[currencyType].wrapTarget.SetActive(true);

        // Gold plays the coin clip; the other three currencies share the gem clip, all at volume
        // 0.5.
        switch (currencyType)
        {
            case EnumConfig.CurrencyType.Gold:
                SoundService.sharedInstance.PlayCilp(SoundType.Get_coins, 0.5f);
                break;
            case EnumConfig.CurrencyType.Diamond:
                SoundService.sharedInstance.PlayCilp(SoundType.Get_gems, 0.5f);
                break;
            case EnumConfig.CurrencyType.Chip:
                SoundService.sharedInstance.PlayCilp(SoundType.Get_gems, 0.5f);break;
            case EnumConfig.CurrencyType.Gasoline:
                SoundService.sharedInstance.PlayCilp(SoundType.Get_gems, 0.5f); break;
            case EnumConfig.CurrencyType.Null: break;
            default: break;
        }
    }

    //读取货币特效
    public static void AddCurrencyEffect(EnumConfig.CurrencyType currencyType, GComponent gc)
    {      
        // Picks a prefab and a numbered holder for each currency and plays that currency's sound.
        // It then places a new instance of the prefab, at 1.2 scale, in that holder of gc.
        GoWrapper gw = new GoWrapper();

        string effectString = string.Empty;

        string holderString = string.Empty;

        //声音
        switch (currencyType)
        {
            case EnumConfig.CurrencyType.Gold:
                effectString = "Special_ui_1002_2";
                holderString = "holder02";
                SoundService.sharedInstance.PlayCilp(SoundType.Get_coins, 0.5f);
                break;
            case EnumConfig.CurrencyType.Diamond:
                effectString = "Special_ui_1002_3";
                holderString = "holder03";
                SoundService.sharedInstance.PlayCilp(SoundType.Get_gems, 0.5f);
                break;
            case EnumConfig.CurrencyType.Chip:
                effectString = "Special_ui_1002_4";
                holderString = "holder04";
                SoundService.sharedInstance.PlayCilp(SoundType.Get_gems, 0.5f);
                break;
            case EnumConfig.CurrencyType.Gasoline:
                effectString = "Special_ui_1002_1"; 
                holderString = "holder01";
                SoundService.sharedInstance.PlayCilp(SoundType.Get_gems, 0.5f);
                break;
            case EnumConfig.CurrencyType.Null: break;
            default: break;
        }

        Object flowEffect = Resources.Load("Effect/Prefab/" + effectString);

        GameObject go = (GameObject)UnityEngine.Object.Instantiate(flowEffect);

        go.transform.localScale=new Vector3(1.2f, 1.2f, 1.2f);

        go.SetActive(true);

        GGraph graph = gc.GetChild(holderString).asGraph;

        gw.wrapTarget = go;

        graph.SetNativeObject(gw);
    }


    //更新玩家数据
    public static void UpdateCurrency(ShopData shopData)
    {
        TopPanel topPanel = BaseClass.Singleton<UIManager>.Instance.GetOpenedWindow<TopPanel>(UiEnum.TopPanel);

        topPanel.ShowUpdateCurrency(EnumConfig.CurrencyType.Gasoline, shopData.Live);
        topPanel.ShowUpdateCurrency(EnumConfig.CurrencyType.Chip, shopData.Chips);
        topPanel.ShowUpdateCurrency(EnumConfig.CurrencyType.Diamond, shopData.Gems);
        // The gold shown is Coins/1000 times GetCarLevel10 for the current level, cut to a whole
        // number. For example, 2500 coins with a factor of 40 give 2.5*40 = 100.
        topPanel.ShowUpdateCurrency(EnumConfig.CurrencyType.Gold, (long)((shopData.Coins / 1000f) * BaseClass.Singleton<TableManager>.Instance.PlayerCarTable.GetCarLevel10(BaseClass.Singleton<RoleDataManager>.Instance.CurLevel)));
    }

    public static void UpdateCurrency(List<long[]> datalist) 
    {
        TopPanel topPanel = BaseClass.Singleton<UIManager>.Instance.GetOpenedWindow<TopPanel>(UiEnum.TopPanel);

        for (int i = 0; i < datalist.Count; i++)
        {
            // Ids outside the four currencies are skipped.
            switch ((EnumConfig.CurrencyType)(int)datalist[i][0])
            {
                case EnumConfig.CurrencyType.Gold: topPanel.ShowUpdateCurrency(EnumConfig.CurrencyType.Gold, datalist[i][1]); break;
                case EnumConfig.CurrencyType.Diamond: topPanel.ShowUpdateCurrency(EnumConfig.CurrencyType.Diamond, datalist[i][1]); break;
                case EnumConfig.CurrencyType.Chip: topPanel.ShowUpdateCurrency(EnumConfig.CurrencyType.Chip, datalist[i][1]); break;
                case EnumConfig.CurrencyType.Gasoline: topPanel.ShowUpdateCurrency(EnumConfig.CurrencyType.Gasoline, datalist[i][1]); break;
                case EnumConfig.CurrencyType.Null: break;
                default: break;
            }
        }
    }
    #endregion

    #region 开启提示
    /// <param name="index">字体显示状态</param>
    /// <param name="id">数据库的id</param>
    public static void AddHlepTipOnClick(GComponent gComponent,int index, int id) 
    {
        // Handlers are added, not replaced, so this belongs once per component.
        gComponent.GetChild("HelpBtn").asButton.onClick.Add(()=> 
        {
            gComponent.GetTransition("ShowTip").invalidateBatchingEveryFrame = true;

            gComponent.GetTransition("ShowTip").Play();
        });

        gComponent.GetChild("HelpTip").onClick.Add(()=> 
        {
            // Stop(true, false) jumps the transition to its end without running its completion
            // callback.
            gComponent.GetTransition("ShowTip").Stop(true,false);

        });

        // id and index are added as numbers before becoming text, so id 1000 with index 2 gives
        // "1002".
        gComponent.GetChild("HelpTip").asCom.GetChild("TipText").data = (id + index).ToString();      
    }

    /// <summary>
    /// Plays the same ShowTip transition that HelpBtn plays, for callers without a click.
    /// </summary>
    public static void OpenHlepTip(GComponent gc) 
    {
        gc.GetTransition("ShowTip").Play();
    }

    public static void CloseHlepTip(GComponent gc) 
    {
        gc.GetTransition("ShowTip").Stop(true, false);
    }
    #endregion
}
