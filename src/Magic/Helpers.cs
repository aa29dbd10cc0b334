/*
 * Small helpers shared by the game scripts: delayed calls run on the CoroutineHandler, list and
 * child lookups, collider contact tests, error logging and the sound event sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Magic.Helpers
{
    public static class MagicUtility
    {
        public static void RunAtEndOfFrame(Action action)
        {
            SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(RunAfterYield(new WaitForEndOfFrame(), action));
        }

        public static void RunNextFrame(Action action)
        {
            SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(RunAfterYield(null, action));
        }

        public static void RunAfter(Action action, float seconds)
        {
            SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(RunAfterYield(new WaitForSeconds(seconds), action));
        }

        /// <summary>
        /// Checks the condition once per frame and runs the action the first time it holds.
        /// </summary>
        public static IEnumerator RunWhenTrue(Action action, Func<bool> condition)
        {
            while (!condition())
            {
                yield return null;
            }
            action();
        }

        static IEnumerator RunAfterYield(object wait, Action action)
        {
            yield return wait;
            action();
        }
    }

    public static class MagicGameObject
    {
        public static void AddUniqueList<T>(List<T> list, T item)
        {
            if (!list.Contains(item))
            {
                list.Add(item);
            }
        }

        public static T FindComponentInChildWithTag<T>(GameObject parent, string tag) where T : Component
        {
            for (int i = 0; i < parent.transform.childCount; i++)
            {
                Transform child = parent.transform.GetChild(i);
                if (child.CompareTag(tag) && child.GetComponent<T>() != null)
                    return child.GetComponent<T>();
            }
            return null;
        }
    }

    public static class MagicGeometry
    {
        public static bool CollideWith(Collider2D a, Collider2D b)
        {
            return a.IsTouching(b);
        }
    }

    public static class MagicDebug
    {
        public static void DebugLogError(string message, UnityEngine.Object context = null)
        {
            Debug.LogError(message, context);
        }
    }

    /// <summary>
    /// Sends named sound events; the sound bank is outside these scripts, so each event is logged.
    /// </summary>
    public static class MagicAudio
    {
        public static void SendEventOneShot(string eventName, GameObject receiver, string reason)
        {
            Debug.Log("Sound " + eventName + " on " + receiver.name);
        }
    }

    public static class ScriptableCreator
    {
        public static T CreateScriptable<T>() where T : ScriptableObject, new()
        {
            return ScriptableObject.CreateInstance<T>();
        }
    }
}
