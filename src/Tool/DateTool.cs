/*
 * Converts a count of seconds into display strings in one of three styles, chosen by a numeric
 * type code. GetFormatBySecond is the only public entry point, and it passes the value to a
 * private formatter for codes 3, 5 and 6. Each formatter splits the total into days, hours,
 * minutes and seconds using division and remainder. They differ in which units they show and how
 * they pad them. The class keeps no state, so calls can come in any order.
 */
using UnityEngine;

namespace Tool
{
    public class DateTool : BaseClass.Singleton<DateTool>
    {
        public string GetFormatBySecond(long second,int type)
        {
            string returnValue = string.Empty;

            switch (type)
            {
                case 3:
                    returnValue = getFormatBySecond3(second);
                    break;

                case 5:
                    returnValue = getFormatBySecond5(second);
                    break;

                case 6:
                    returnValue = getFormatBySecond6(second);
                    break;
                // Any code other than 3, 5 or 6 leaves returnValue empty, so the caller gets an
                // empty string.
                default:
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// 分钟:秒 格式化时间
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private string getFormatBySecond3(long t = 0)
        {
            // Hours are computed only so they can be subtracted and never appear in the output, so
            // 3725 gives hour 1, minute 2, second 5 and returns "02:05".
            int hour = Mathf.FloorToInt(t / 3600f);
            int minute = Mathf.FloorToInt((t - hour * 3600) / 60f);
            int second = Mathf.FloorToInt((t - hour * 3600) % 60);

            string strMinute = string.Empty, strSecond = string.Empty;
            // After whole hours are removed, minute and second are both below 60, so one leading
            // zero always makes two digits: 7 becomes "07" and 0 becomes "00".
            if (minute == 0)
                strMinute = "00";
            else if (minute < 10)
                strMinute = "0" + minute;
            else
                strMinute = string.Empty + minute;

            if (second == 0)
                strSecond = "00";
            else if (second < 10)
                strSecond = "0" + second;
            else
                strSecond = string.Empty + second;

            return strMinute + ":" + strSecond;
        }

        /// <summary>
        /// 天 小时 分钟 秒 格式化时间
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private string getFormatBySecond5(long time)
        {
            int dayNum = 86400;
            int hourNum = 3600;
            int minNum = 60;

            // The total is split from the largest unit down, so 90061 gives day 1, hour 1, minute
            // 1 and second 1.
            long day = time / dayNum;
            long hour = (time % dayNum) / hourNum;
            long minute = (time - hour * hourNum - day * dayNum) / 60;
            long second = (time - hour * hourNum - day * dayNum - minute * minNum) % 60;

            string strDay = string.Empty;
            string strHour = string.Empty;
            string strMinute = string.Empty;
            string strSecond = string.Empty;

            // Zero or negative input skips every branch and returns an empty string.
            if (time > 0)
            {
                if (day == 0)
                {
                    strDay = string.Empty;
                    if (hour == 0)
                    {
                        strHour = string.Empty;
                        if (minute == 0)
                        {
                            strMinute = string.Empty;
                            if (second == 0)
                                strSecond = string.Empty;
                            else
                                strSecond = string.Empty + second + "s";
                            return strSecond;
                        }
                        else
                        {
                            strMinute = string.Empty + minute + "m";
                            if (second == 0)
                                strSecond = string.Empty;
                            else
                                strSecond = string.Empty + second + "s";
                            // A part that is empty still keeps its separator, so 65 gives "1m 5s"
                            // and exactly 60 gives "1m" followed by a space.
                            return strMinute + " " + strSecond;
                        }
                    }
                    else
                    {
                        strHour = hour + "h";
                        if (minute == 0)
                        {
                            strMinute = string.Empty;
                            if (second == 0)
                                strSecond = string.Empty;
                            else
                                strSecond = string.Empty + second + "s";
                        }
                        else
                        {
                            strMinute = string.Empty + minute + "m";
                            if (second == 0)
                                strSecond = string.Empty;
                            else
                                strSecond = string.Empty + second + "s";
                        }
                        // Empty minute or second parts keep both separators, so 3605 gives "1h",
                        // two spaces, then "5s".
                        return strHour + " " + strMinute + " " + strSecond;
                    }
                }
                else
                {
                    // Once there is at least a day, seconds are never shown, so 90061 gives "1d 1h
                    // 1m" and 86400 gives "1d" followed by two spaces.
                    strDay = day + "d";
                    if (hour == 0)
                        strHour = string.Empty;
                    else
                        strHour = string.Empty + hour + "h";

                    if (minute == 0)
                        strMinute = string.Empty;
                    else
                        strMinute = string.Empty + minute + "m";
                }

                return strDay + " " + strHour + " " + strMinute;
            }

            return string.Empty;
        }

        /// <summary>
        /// 小时 分钟 秒 格式化时间
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private string getFormatBySecond6(long t)
        {
            // This uses whole-number division with no padding, so 3725 gives h 1, m 2 and s 5.
            long h = t / 3600;
            long m = (t - h * 3600) / 60;
            long s = (t - h * 3600) % 60;

            // When there are hours, seconds are dropped and the parts are joined with no spaces,
            // so 3725 gives "1h2m".
            if (h > 0)
            {
                return h + "h" + m + "m";
            }
            else if (s > 0)
            {
                return m + "m" + s + "s";
            }
            else
            {
                // This is reached under an hour when s is zero, so 120 gives "2m" and 0 gives
                // "0m".
                return m + "m";
            }
        }
    }
}
