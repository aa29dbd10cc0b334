/*
 * Links senders to a single receiver, so each new receiver replaces the previous one and a null
 * receiver is ignored. Events that the base class accepts from a sender are forwarded to that
 * receiver. When the sender has no ready event, the link tries the opposite direction: the
 * receiver's event is passed back to the sender, and this GameObject is disabled if that event
 * asks for it.
 */
using System;
using UnityEngine;

namespace RenraNix.Link
{
    [Serializable]
    public class GPELinker : GPELinkerBase
    {
        [SerializeField] ILinkedObject receiverObject;

        public override void AddEventReceiver(ILinkedObject receiver, Vector3Int gridPos)
        {
            if (receiver == null)
                return;

            this.receiverObject = receiver;
            receiverGridPos = gridPos;
        }

        protected override void ApplyReceiveEvent(MagicEvent eventToApply)
        {
            if (receiverObject != null)
                this.receiverObject.ReceiveEvent(eventToApply);
        }

        protected override void TestReceiverOtherWay(ILinkedObject sender)
        {
            if (receiverObject != null)
            {
                // The reverse path does not call UseEvent on the receiver, so whether its event
                // repeats on later frames depends on the receiver.
                MagicEvent newEvent = receiverObject.SendEvent();
                if (newEvent != null && newEvent.canSendEvent)
                {
                    sender.ReceiveEvent(newEvent);
                    if (newEvent.needDesactivated)
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
        }

        public override ILinkedObject GetReceiverObject
        {
            get { return receiverObject; }
        }
    }
}
