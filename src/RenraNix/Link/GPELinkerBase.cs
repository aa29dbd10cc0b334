/*
 * Polls registered senders every frame and hands a ready event to receivers that subclasses
 * define. Update calls ListenEvent, which takes the single-sender path or the all-senders path
 * depending on how many senders are registered. Subclasses deliver events by overriding
 * ApplyReceiveEvent and may add a reverse flow through TestReceiverOtherWay. Odin always
 * serializes the data in binary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Magic.Worldmap;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

namespace RenraNix.Link
{
    /*
     * A link manages the interactions of a sender with the end parameter
     */

    [Serializable]
    public abstract class GPELinkerBase : SerializedMonoBehaviour, IOverridesSerializationFormat
    {
        /// <summary>
        /// AddSenderObject keeps duplicates out of this list, but it may still hold null entries,
        /// which both listen paths skip.
        /// </summary>
        [SerializeField] List<ILinkedObject> senderObjects = new List<ILinkedObject>();

        /// <summary>
        /// Holds only the grid position of the last sender that was newly added.
        /// </summary>
        public Vector3Int senderGridPos;
        public Vector3Int receiverGridPos;
        /// <summary>
        /// When true, ListenEvent does nothing, which also stops the reverse path.
        /// </summary>
        public bool doNotListen = false;

        public void Update()
        {
            ListenEvent();
        }

        DataFormat IOverridesSerializationFormat.GetFormatToSerializeAs(bool isPlayer)
        {
            return DataFormat.Binary;
        }

        public virtual void AddSenderObject(ILinkedObject sender, Vector3Int gridPos)
        {
            if (sender == null)
                return;

            // Adding a sender that is already present leaves senderGridPos unchanged.
            if (!senderObjects.Contains(sender))
            {
                senderObjects.Add(sender);
                senderGridPos = gridPos;
            }
        }

        public virtual void AddEventReceiver(ILinkedObject receiver, Vector3Int gridPos)
        {
        }

        public void ListenEvent()
        {
            // With zero senders nothing happens, and with exactly one sender the unique path runs.
            if (!doNotListen && senderObjects.Count > 0)
            {
                if (senderObjects.Count > 1)
                {
                    ListenMultipleEvent();
                }
                else
                {
                    ListenUniqueEvent();
                }
            }
        }

        void ListenUniqueEvent()
        {
            var sender = senderObjects[0];
            if (sender == null)
                return;

            MagicEvent newEvent = sender.SendEvent();

            if (newEvent != null && newEvent.canSendEvent)
            {
                ApplyReceiveEvent(newEvent);
                // The receiver gets the event before the sender is told it was used.
                sender.UseEvent();

                if (newEvent.needDesactivated)
                {
                    // Disabling the GameObject stops Update, so the link stops polling until it is
                    // enabled again.
                    this.gameObject.SetActive(false);
                }
            }
            else
            {
                // The reverse direction is tried only when the sender has no sendable event.
                TestReceiverOtherWay(sender);
            }
        }

        protected virtual void TestReceiverOtherWay(ILinkedObject sender)
        {
        }

        void ListenMultipleEvent()
        {
            MagicEvent newEvent = null;

            // Every non-null sender must have a sendable event, and the first one that does not
            // ends this frame's check. For example, with senders A and B both ready, B's event is
            // applied and both get UseEvent. If every entry is null, newEvent stays null and
            // nothing is applied.
            foreach (ILinkedObject l in senderObjects)
            {
                if (l != null)
                {
                    newEvent = l.SendEvent();
                    if (newEvent == null || !newEvent.canSendEvent)
                    {
                        return;
                    }
                }
            }

            if (newEvent != null)
            {
                ApplyReceiveEvent(newEvent);

                foreach (ILinkedObject l in senderObjects)
                {
                    if (l != null)
                    {
                        l.UseEvent();
                    }
                }
            }
        }

        protected virtual void ApplyReceiveEvent(MagicEvent eventToApply)
        {
        }

        public virtual ILinkedObject GetReceiverObject
        {
            get { return null; }
        }

        public ILinkedObject GetSenderObject(int id)
        {
            // An index outside the list returns null instead of throwing.
            return id >= 0 && id < senderObjects.Count ? senderObjects[id] : null;
        }

        public List<ILinkedObject> GetAllSenderObject()
        {
            // Returns the internal list itself, so any change a caller makes to it changes this
            // link's senders.
            return senderObjects;
        }
    }

    public delegate MagicEvent ListenEvent();

    public delegate void EventReceiver(MagicEvent eventToReceive);
}
