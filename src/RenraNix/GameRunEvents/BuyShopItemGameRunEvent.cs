/*
 * Records a shop purchase as a run event that carries the bought item along with the integer value
 * passed to its base. The creator takes the item from the object that triggered the action, which
 * may be an in-game shop trigger or a shop UI entry. The filter data accepts only events of this
 * type whose item passes its item check. If the caller is neither kind, an error is logged and the
 * event is still created with a null item.
 */
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using UnityEngine;

namespace RenraNix.GameRunEvents
{
    public class BuyShopItemGameRunEvent : GameRunEvent
    {
        public BuyableItem buyedItem;

        public BuyShopItemGameRunEvent(int value, BuyableItem item) : base(value)
        {
            this.buyedItem = item;
        }
    }


    public class BuyShopItemGameRunEventFilterData : GameRunEventFilterData
    {
        protected override System.Type EventType
        {
            get { return typeof(BuyShopItemGameRunEvent); }
        }

        public CheckBuyableItem itemDataCheck = new CheckBuyableItem();

        public override bool IsEventValid(GameRunEvent evt)
        {
            BuyShopItemGameRunEvent concreteEvt = evt as BuyShopItemGameRunEvent;
            if (concreteEvt == null)
                return false;

            // The filter's result depends entirely on what itemDataCheck decides for the event's
            // item.
            return itemDataCheck.IsValid(concreteEvt.buyedItem);
        }
    }

    public class BuyShopItemGameRunEventCreator : GameRunEventCreator
    {
        public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
        {
            BuyableItem item = null;

            // The trigger is tried before the UI entry, so the first cast that succeeds decides
            // where the item comes from.
            InGameShopItemTrigger sitem = actionCaller as InGameShopItemTrigger;
            if (sitem != null)
            {
                item = sitem.AssociatedBuyableItem;
            }
            else
            {
                InGameShopItemUI uiItem = actionCaller as InGameShopItemUI;
                if (uiItem != null)
                {
                    item = uiItem.associatedItem;
                }
                else
                {
                    MagicDebug.DebugLogError(string.Format("Can't create {0} event coming from {1} !", typeof(BuyShopItemGameRunEvent), actionCaller), actionCaller);
                }

            }
            return new BuyShopItemGameRunEvent(eventValue, item);
        }
    }
}
