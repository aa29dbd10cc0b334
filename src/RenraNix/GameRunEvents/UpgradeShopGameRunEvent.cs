/*
 * Records a shop upgrade as a run event carrying only the integer value passed to its base. The
 * creator ignores both caller and giver. The filter accepts any event of this type with no further
 * check.
 */
using System;
using Magic.Gameplay.GameRunEvents;
using UnityEngine;

namespace RenraNix.GameRunEvents
{
    public class UpgradeShopGameRunEvent : GameRunEvent
    {
        public UpgradeShopGameRunEvent(int value) : base(value)
        {
        }
    }


    public class UpgradeShopGameRunEventFilterData : GameRunEventFilterData
    {
        protected override System.Type EventType
        {
            get { return typeof(UpgradeShopGameRunEvent); }
        }

        public override bool IsEventValid(GameRunEvent evt)
        {
            // The is test rejects null and accepts this type or any subclass of it.
            if (!(evt is UpgradeShopGameRunEvent))
                return false;

            return true;
        }
    }

    public class UpgradeShopGameRunEventCreator : GameRunEventCreator
    {
        public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
        {
            return new UpgradeShopGameRunEvent(eventValue);
        }
    }
}
