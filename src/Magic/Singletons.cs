/*
 * Singletons of the game. A component singleton is the first instance that awakes, or one created
 * on a new object when none exists. A scriptable singleton is created on first use.
 */
using UnityEngine;

public class SingletonMagic<T> : MonoBehaviour where T : SingletonMagic<T>
{
    static T instance;

    public static T singleton
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }

    public virtual void Awake()
    {
        if (instance == null)
        {
            instance = (T)this;
        }
    }
}

public class SingletonNoEdit<T> : SingletonMagic<T> where T : SingletonMagic<T> { }

public class SerializedSingletonMagic<T> : SingletonMagic<T> where T : SingletonMagic<T> { }

public class SingletonScriptableObject<T> : ScriptableObject where T : ScriptableObject, new()
{
    static T instance;

    public static T Instance
    {
        get { return instance ?? (instance = CreateInstance<T>()); }
        set { instance = value; }
    }
}

public class SingletonSerializedScriptableObject<T> : SingletonScriptableObject<T> where T : ScriptableObject, new() { }

/// <summary>
/// Runs coroutines for objects that may be disabled before the coroutine ends.
/// </summary>
public class CoroutineHandler : SingletonMagic<CoroutineHandler> { }

/// <summary>
/// Yield values for work that the loading code spreads over frames.
/// </summary>
public static class MagicSlicer
{
    /// <summary>
    /// Yielded by a step that needs no time; the pool goes on at once.
    /// </summary>
    public static readonly object ReturnInstant = new object();
}
