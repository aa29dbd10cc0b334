/*
 * Delivers each event the base class accepts to every registered receiver, in the order they were
 * added. Receivers are added without duplicates, and the list is recreated if it deserializes as
 * null. The receiver grid position follows the most recent call even when that receiver was
 * already present. This link has no reverse flow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenraNix.Link
{
    [Serializable]
    public class GPELinkerMultiReceiver : GPELinkerBase
    {
        [SerializeField] private List<ILinkedObject> receiverObjects = new List<ILinkedObject>();

        public override void AddEventReceiver(ILinkedObject receiver, Vector3Int gridPos)
        {
            if (receiver != null)
            {
                if (receiverObjects == null)
                {
                    receiverObjects = new List<ILinkedObject>();
                }

                bool find = false;
                for (int i = 0; i < receiverObjects.Count; i++)
                {
                    // The comparison uses reference equality on the interface, so only the same
                    // object counts as a duplicate.
                    if (receiverObjects[i] == receiver)
                    {
                        find = true;
                        break;
                    }
                }

                if (!find)
                {
                    receiverObjects.Add(receiver);
                }

                // This runs even when the receiver was already in the list.
                receiverGridPos = gridPos;
            }
        }

        protected override void ApplyReceiveEvent(MagicEvent eventToApply)
        {
            for (int i = 0; i < receiverObjects.Count; i++)
            {
                receiverObjects[i].ReceiveEvent(eventToApply);
            }
        }

        protected override void TestReceiverOtherWay(ILinkedObject sender)
        {
        }

        public override ILinkedObject GetReceiverObject
        {
            // Reports only the first receiver, or null when the list is null or empty.
            get { return receiverObjects == null || receiverObjects.Count <= 0 ? null : receiverObjects[0]; }
        }
    }
}
