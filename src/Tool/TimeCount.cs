/*
 * Measures elapsed time for each string id while leaving out pauses. Each id holds a stack of
 * segments, each with a start and an end time. StartCount opens the first segment, PauseCount
 * closes it, ResumeCount pushes a new one and EndCount closes the last. GetCountTime sums the
 * segments and forgets the id. All times come from TimerController.GetRunTime(true).
 */
using System.Collections.Generic;

namespace Tool
{
    public class TimeCountTool
    {
        private static Dictionary<string, Stack<TimeCount>> _timeDictionary = new Dictionary<string, Stack<TimeCount>>();

        public static void StartCount(string id)
        {
            // Restarting an id discards its earlier segments.
            if (_timeDictionary.ContainsKey(id))
            {
                _timeDictionary.Remove(id);
            }

            Stack<TimeCount> timeCountList = new Stack<TimeCount>();
            TimeCount timeCount = new TimeCount();
            timeCount.StartTime = TimerController.Instance.GetRunTime(true);

            timeCountList.Push(timeCount);

            _timeDictionary.Add(id, timeCountList);
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public static void PauseCount(string id)
        {
            Stack<TimeCount> timeCountList;
            if (_timeDictionary.TryGetValue(id, out timeCountList))
            {
                TimeCount timeCount = timeCountList.Pop();

                // Only a running segment (Type 0) is paused; a paused or ended one is put back
                // unchanged.
                if (timeCount.Type != 0)
                {
                    timeCountList.Push(timeCount);
                    return;
                }
                timeCount.Type = 1;

                timeCount.EndTime = TimerController.Instance.GetRunTime(true);
                timeCountList.Push(timeCount);
            }
            else
            {             
                LogTool.Warn("PauseCount "+id+" not start!");
            }
        }

        /// <summary>
        /// 继续
        /// </summary>
        public static void ResumeCount(string id)
        {
            Stack<TimeCount> timeCountList;
            if (_timeDictionary.TryGetValue(id, out timeCountList))
            {
                TimeCount timeCount = new TimeCount();
                
                // Only a paused count resumes.
                if (timeCountList.Peek().Type != 1)
                {
                    return;
                } 
                
                // A new running segment begins; the paused one below it keeps its recorded span.
                timeCount.Type = 0;
                timeCount.StartTime = TimerController.Instance.GetRunTime(true);
                timeCountList.Push(timeCount);
            }
            else
            {
                LogTool.Warn("ResumeCount "+id+" not start!");
            }
        }

        /// <summary>
        /// 结束
        /// </summary>
        public static void EndCount(string id)
        {
            Stack<TimeCount> timeCountList;
            if (_timeDictionary.TryGetValue(id, out timeCountList))
            {
                TimeCount timeCount = timeCountList.Pop();
                // A paused segment already has its EndTime, so only a running one is stamped.
                // Either way Type becomes 2, after which PauseCount and ResumeCount do nothing.
                if (timeCount.Type == 0)
                {
                    timeCount.EndTime = TimerController.Instance.GetRunTime(true);
                }
               
                timeCount.Type = 2;
                timeCountList.Push(timeCount);
            }
            else
            {
                LogTool.Warn("EndCount "+id+" not start!");
            }
        }

        /// <summary>
        /// 取得实际运行时间（去掉中间的暂停
        /// </summary>
        public static float GetCountTime(string id)
        {
            Stack<TimeCount> timeCountList;
            if (_timeDictionary.TryGetValue(id, out timeCountList))
            {
                float realTime = 0;
                
                // Sums every segment: start 10, pause 15, resume 20 and end 26 give
                // (15-10)+(26-20) = 11. A running segment's EndTime is only set by PauseCount or
                // EndCount, so one of those comes first.
                while (timeCountList.Count > 0)
                {
                    TimeCount timeCount = timeCountList.Pop();

                    realTime += timeCount.EndTime - timeCount.StartTime;
                }
                
                // Once the id is removed, a second call returns 0.
                _timeDictionary.Remove(id);
                
                return realTime;
            }

            return 0;
        }
    }

    class TimeCount
    {
        public float StartTime;
        public float EndTime;
        /// <summary>
        /// 0 means running, 1 paused and 2 ended, as the methods above set it.
        /// </summary>
        public int Type;
    }
}
