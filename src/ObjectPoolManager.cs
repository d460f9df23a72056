/*
 * Reuses GameObject instances by name: one map holds the prefab registered for a name, the other a
 * stack of deactivated instances returned under it. SafePop, SafePopWithPath and AddPool register
 * names, and the pop methods reactivate a stored instance or instantiate the prefab. Push
 * deactivates an instance and files it under its object name with "(Clone)" removed. The pool name
 * must therefore match the prefab's own name for instances to return to the pool they came from.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Tool;

public class ObjectPoolManager
{
    /// <summary>
    /// Name to a stack of inactive instances; Push can create an entry here with no matching
    /// prefab.
    /// </summary>
    private Dictionary<string, Stack<GameObject>> PoolDictionary = new Dictionary<string, Stack<GameObject>>();
    /// <summary>
    /// Name to the prefab instantiated when that name's stack is empty.
    /// </summary>
    private Dictionary<string, GameObject> ObjectDictionary = new Dictionary<string, GameObject>();

    private static ObjectPoolManager _instance = null;

    public static ObjectPoolManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ObjectPoolManager();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Fallback order: pooled instance, registered prefab, then the passed prefab, which gets
    /// registered; with none of these it logs and returns null. The first pop of a name also
    /// creates its empty stack.
    /// </summary>
    public GameObject SafePop(string name, [CanBeNull] GameObject prefab)
    {
        Stack<GameObject> stack = null;
        if (PoolDictionary.TryGetValue(name, out stack))
        {
            if (stack.Count > 0)
            {
                GameObject pooled = stack.Pop();
                pooled.SetActive(true);
                return pooled;
            }
            else
            {
                GameObject registeredPrefab = null;
                if (ObjectDictionary.TryGetValue(name, out registeredPrefab))
                {
                    return Object.Instantiate(registeredPrefab);
                }
                else if (prefab != null)
                {
                    // Registered under name, so later lookups by name find it.
                    ObjectDictionary.Add(name, prefab);
                    return Object.Instantiate(prefab);
                }
                else
                {
                    LogTool.Error("no such prefab " + name);
                }
            }
        }
        else
        {
            GameObject registeredPrefab = null;
            if (ObjectDictionary.TryGetValue(name, out registeredPrefab))
            {
                PoolDictionary.Add(name, new Stack<GameObject>());
                return Object.Instantiate(registeredPrefab);
            }
            else if (prefab != null)
            {
                ObjectDictionary.Add(name, prefab);
                PoolDictionary.Add(name, new Stack<GameObject>());
                return Object.Instantiate(prefab);
            }
            else
            {
                LogTool.Error("no such prefab " + name);
            }
        }

        return null;
    }

    /// <summary>
    /// An existing pool takes priority over path, which is loaded through Resources only on a
    /// name's first use.
    /// </summary>
    public GameObject SafePopWithPath(string name, string path)
    {
        if (PoolDictionary.ContainsKey(name))
        {
            return NotSafePop(name);
        }
        else
        {
            GameObject o = Resources.Load<GameObject>(path);
            if (o != null)
            {
                ObjectDictionary.Add(name, o);
                PoolDictionary.Add(name, new Stack<GameObject>());

                return Object.Instantiate(o);
            }
            else
            {
                LogTool.Error("Can not find " + name + " at " + path);
            }

            return null;
        }
    }

    /// <summary>
    /// Returns null only when no pool exists; an empty stack falls back to the registered prefab.
    /// </summary>
    public GameObject NotSafePop(string name)
    {
        Stack<GameObject> stack = null;
        PoolDictionary.TryGetValue(name, out stack);
        if (stack == null)
        {
            return null;
        }

        if (stack.Count > 0)
        {
            GameObject pooled = stack.Pop();
            pooled.SetActive(true);
            return pooled;
        }

        GameObject prefab = null;
        ObjectDictionary.TryGetValue(name, out prefab);

        return Object.Instantiate(prefab);
    }

    public void Push(GameObject gobj)
    {
        if (gobj == null)
        {
            return;
        }

        // Unity names instances "<prefab>(Clone)", so "Bullet(Clone)" returns to pool "Bullet";
        // every occurrence is removed, so a clone of a clone maps there too.
        string poolName = gobj.name.Replace("(Clone)", string.Empty);
        Stack<GameObject> stack = null;
        if (PoolDictionary.ContainsKey(poolName))
        {
            PoolDictionary.TryGetValue(poolName, out stack);
        }
        else
        {
            // An unknown name gets a new pool with no prefab registered, and AddPool later refuses
            // that name.
            LogTool.Warn("no such pool " + poolName);
            stack = new Stack<GameObject>();
            PoolDictionary.Add(poolName, stack);
        }

        // Deactivated before stacking; the pop methods reactivate it.
        gobj.SetActive(false);
        stack.Push(gobj);
    }

    public void AddPool(GameObject gobj, string pname = null)
    {
        string poolName = pname ?? gobj.name.Replace("(Clone)", string.Empty);
        // Duplicates are refused with a warning, keeping the first prefab.
        if (ObjectDictionary.ContainsKey(poolName) || PoolDictionary.ContainsKey(poolName))
        {
            LogTool.Warn("already have this pool " + poolName);
            return;
        }

        ObjectDictionary.Add(poolName, gobj);
        PoolDictionary.Add(poolName, new Stack<GameObject>());
    }

    public bool HasPool(string name)
    {
        return PoolDictionary.ContainsKey(name);
    }

    public void ClearPool(string name)
    {
        GameObject prefab;
        if (ObjectDictionary.TryGetValue(name, out prefab))
        {
            ObjectDictionary.Remove(name);
            prefab = null;
        }

        Stack<GameObject> stack;
        if (PoolDictionary.TryGetValue(name, out stack))
        {
            PoolDictionary.Remove(name);
            // Instances in the stack are only dropped from the pool; this does not destroy them.
            stack.Clear();
            stack = null;
        }
    }
}
