/*
 * Events of a game run, such as a purchase. A creator builds an event from what caused it, the
 * GameRun hands it to everyone listening, and filter data tells whether an event is one a listener
 * wants. The GameRun also holds the run's money.
 */
using System;
using UnityEngine;

namespace Magic.Gameplay.GameRunEvents
{
    public class GameRunEvent
    {
        public int value;

        public GameRunEvent(int value)
        {
            this.value = value;
        }
    }

    public abstract class GameRunEventFilterData : GameData
    {
        protected abstract Type EventType { get; }

        public virtual bool IsEventValid(GameRunEvent evt)
        {
            return evt != null && EventType.IsInstanceOfType(evt);
        }
    }

    public abstract class GameRunEventCreator : GameData
    {
        public abstract GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver);
    }

    /// <summary>
    /// Accepts any item when no item is set, else only that item.
    /// </summary>
    [Serializable]
    public class CheckBuyableItem
    {
        public BuyableItem item;

        public bool IsValid(BuyableItem toCheck)
        {
            return toCheck != null && (item == null || item == toCheck);
        }
    }

    public class GameRun : SingletonNoEdit<GameRun>
    {
        public int money;
        public event Action<GameRunEvent> OnGameRunEvent;

        public void RaiseEvent(GameRunEvent evt)
        {
            if (evt != null)
                OnGameRunEvent?.Invoke(evt);
        }
    }
}
