/*
 * Lazily creates one shared T with its parameterless constructor on the first Instance read, and
 * returns that same object on every later read.
 */
using UnityEngine;

namespace BaseClass
{
    /// <summary>
    /// 单例模式类
    /// </summary>
    public class Singleton<T> where T : new()
    {
        private static T _instance;
        public static T Instance
        {
            get
            {
                // For a value-type T, this comparison is never true, so the default value is
                // returned.
                if (Singleton<T>._instance == null)
                {
                    Singleton<T>._instance = new T();
                }
                return Singleton<T>._instance;
            }
        }
    }
}
