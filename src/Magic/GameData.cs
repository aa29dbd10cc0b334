/*
 * Data assets and actions of the game. A GameAction is run with the behaviour that calls it. A
 * FlagToDataList holds data entries keyed by flag: the entry whose flag was last set is current,
 * and an entry with no flag (or "*" or "0") is the default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameData : ScriptableObject { }

public class GameAction : ScriptableObject
{
    public virtual void Action(MonoBehaviour actionCaller) { }

    /// <summary>
    /// Run for a caller on behalf of a giver, such as the one whose hit caused it.
    /// </summary>
    public virtual void Action(MonoBehaviour actionCaller, MonoBehaviour giver) { Action(actionCaller); }
}

public static class GameActionExtensions
{
    public static void Execute(this List<GameAction> actions, MonoBehaviour actionCaller)
    {
        foreach (GameAction action in actions)
        {
            if (action)
                action.Action(actionCaller);
        }
    }
}

/// <summary>
/// Actions run when a caller starts something, and others when it stops it.
/// </summary>
[Serializable]
public class UpdatableGameActionGroup
{
    public List<GameAction> onStart = new List<GameAction>();
    public List<GameAction> onStop = new List<GameAction>();

    public void StartAll(MonoBehaviour caller) { onStart.Execute(caller); }

    public void StopAll(MonoBehaviour caller) { onStop.Execute(caller); }
}

/// <summary>
/// A game progress flag, compared by name.
/// </summary>
public class Flag : ScriptableObject
{
    public bool IsDefault => string.IsNullOrEmpty(name) || name == "*" || name == "0";
}

public interface IFlagable
{
    void SetThisFlags(List<Flag> flags);
}

[Serializable]
public class FlagDataCouple<T>
{
    public Flag flag;
    public T data;
}

[Serializable]
public class FlagToDataList<T, TCouple> where TCouple : FlagDataCouple<T>
{
    public List<TCouple> couples = new List<TCouple>();
    T currentData;
    bool chosen;

    /// <summary>
    /// The entry picked by the last flags given, or the default entry (else the first one).
    /// </summary>
    public T CurrentData
    {
        get
        {
            if (!chosen)
            {
                RefreshCurrentDataFromFlags(null);
            }
            return currentData;
        }
    }

    public void RefreshCurrentDataFromFlags(List<Flag> flags)
    {
        TCouple found = null;
        if (flags != null)
        {
            found = couples.Find(c => c.flag && !c.flag.IsDefault && flags.Exists(f => f && f.name == c.flag.name));
        }
        if (found == null)
        {
            found = couples.Find(c => !c.flag || c.flag.IsDefault) ?? (couples.Count > 0 ? couples[0] : null);
        }
        currentData = found == null ? default : found.data;
        chosen = true;
    }
}
