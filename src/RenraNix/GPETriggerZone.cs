/*
 * Turns objects entering or leaving a collider into an activation event that linked receivers poll
 * through SendEvent. A CollidingEnumerator reports contacts, and each collider is resolved to the
 * object of its MagicCustomController, so several colliders of one character count once. Entering
 * or leaving sets needToSendEvent. SendEvent returns the shared event and marks it for clearing,
 * which happens on the next OnUpdate or at the end of the frame after UseEvent. OnInstantiate
 * clears the flags and the listed objects so a pooled zone starts fresh.
 */
using Magic.Core.Loading;
using RenraNix.Link;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RenraNix
{
    public class GPETriggerZone : GPETrigger, IOnEnable, IOnDisable, IOnStart, ILinkedObject, IOnUpdate, IPooled
    {
        public enum CheckType
        {
            Trigger,
            Collision,
            Both
        }

        public CollidingEnumerator collidingCol;
        public CheckType checkType;
        /// <summary>
        /// Only an object entering an empty zone raises an event, not others that arrive while it
        /// is occupied.
        /// </summary>
        public bool firstColliderOnly;
        /// <summary>
        /// When leaving, only the last object out raises an event.
        /// </summary>
        public bool lastColliderOnly;
        public bool sendEventOnExit = true;
        /// <summary>
        /// When false, only the first entry ever raises an event, until pooling resets the zone.
        /// </summary>
        public bool sendEventOnReEnter = true;
        public bool deactivateLinkerAfterEvent = true;
       
        /// <summary>
        /// Objects currently inside the zone, after colliders are resolved to their controller.
        /// </summary>
        private readonly List<GameObject> gameObjects = new List<GameObject>();
        private readonly HashSet<GameObject> checkedOnEnter = new HashSet<GameObject>();
        /// <summary>
        /// Objects that left and wait for their removal; a re-entry takes them out again.
        /// </summary>
        private readonly HashSet<GameObject> leaving = new HashSet<GameObject>();

        private bool firstEnterDone;
        private MagicEvent eventToSend;
        private bool needToSendEvent;
        private bool needToStopEvent;

        public override void OnAwake()
        {
            base.OnAwake();
            eventToSend = new MagicEvent();
        }
        public void OnEnableBehavior()
        {
            // The handlers are attached in the enable hook and removed in the disable hook, so a
            // disabled zone does not react to contacts.
            collidingCol.StartCollidingEvent += OnColEnter;
            collidingCol.ExitCollidingEvent += OnColExit;            
        }

        public void OnDisableBehavior()
        {
            collidingCol.StartCollidingEvent -= OnColEnter;
            collidingCol.ExitCollidingEvent -= OnColExit;

           
        }

        private void OnColEnter(GameObject colObj, Collider2D col)
        {
            if (col == null)
                return;

            GameObject obj = GetObject(col);

            if (!gameObjects.Contains(obj))
            {
                CheckObject(obj);
            }
            else
            {
                leaving.Remove(obj);
            }
        }

        private void OnColExit(GameObject o)
        {
            if (o == null)
                return;

            GameObject obj = GetObject(o);          


            if (gameObjects.Contains(obj))
            {
                if (sendEventOnExit)
                {
                    // The count still includes the leaving object here, so a count of 1 means it
                    // is the last one out.
                    if (!lastColliderOnly || gameObjects.Count == 1)
                    {
                        needToSendEvent = true;
                    }
                }

                if (gameObject.activeInHierarchy)
                {
                    // Removal waits one frame. If the object re-enters within that frame it is
                    // still listed, so its entry is ignored and it stays listed.
                    leaving.Add(obj);
                    StartCoroutine(WaitAndUnregister(obj));
                }
                else
                {
                    // A coroutine cannot start on an inactive object, so the object is removed at
                    // once.
                    gameObjects.Remove(obj);
                }

                
            }
        }

        IEnumerator WaitAndUnregister(GameObject obj)
        {
            yield return null;
            if (leaving.Remove(obj))
                gameObjects.Remove(obj);
        }

        /// <summary>
        /// Returns the object of the nearest MagicCustomController above the collider, or the
        /// collider's own object when there is none.
        /// </summary>
        GameObject GetObject(Collider2D col)
        {
            MagicCustomController controller = col.transform.GetComponentInParent<MagicCustomController>();
            GameObject obj = col.gameObject;

            if (controller != null)
            {
                obj = controller.gameObject;
            }

            return obj;
        }

        GameObject GetObject(GameObject colObj)
        {
            MagicCustomController controller = colObj.transform.GetComponentInParent<MagicCustomController>();
            GameObject obj = colObj;

            if (controller != null)
            {
                obj = controller.gameObject;
            }

            return obj;
        }

        void CheckObject(GameObject obj)
        {
            Magic.Helpers.MagicGameObject.AddUniqueList(gameObjects, obj);

            // The condition reduces to sendEventOnReEnter or no entry yet. With firstColliderOnly,
            // a count of 1 after adding means the zone was empty.
            if (sendEventOnReEnter || !sendEventOnReEnter && !firstEnterDone)
            {
                if (!firstColliderOnly || gameObjects.Count == 1)
                {
                    needToSendEvent = true;
                    firstEnterDone = true;
                }
            }
        }

        public void OnStart()
        {
            if (collidingCol)
            {
                // Maps checkType onto the enumerator's switches, and Both enables both collision
                // and trigger contacts.
                collidingCol.onCollision = checkType == CheckType.Collision || checkType == CheckType.Both;
                collidingCol.onTrigger = checkType == CheckType.Trigger || checkType == CheckType.Both;
            }
        }

        public MagicEvent SendEvent()
        {
            if (needToSendEvent)
            {
                if (eventToSend == null)
                {
                    eventToSend = new MagicEvent();
                }

                eventToSend.eventName = MagicEventName.activableEvent;
                eventToSend.canSendEvent = needToSendEvent;
                // Tells the receiver whether the linker should deactivate after this event.
                eventToSend.needDesactivated = deactivateLinkerAfterEvent;

                // The next OnUpdate clears both flags, and until then every poll returns the same
                // event.
                needToStopEvent = true;

                return eventToSend;
            }
            return null;
        }

        public void ReceiveEvent(MagicEvent magicEvent)
        {
            
        }        

        public void OnUpdate()
        {
            if (needToStopEvent && needToSendEvent)
            {
                needToSendEvent = false;
                needToStopEvent = false;
            }
        }

        public IEnumerator OnPrePool()
        {
            yield return MagicSlicer.ReturnInstant;
        }

        public void OnInstantiate()
        {
            gameObjects.Clear();
            leaving.Clear();
            firstEnterDone = false;
            needToSendEvent = false;
            needToStopEvent = false;
        }

        public void OnRelease()
        {
           
        }

        public void Connect(ILinkedObject receiverLinkedObject)
        {

        }

        public void UseEvent()
        {
            // Clearing waits for the end of the frame, so SendEvent calls later in the same frame
            // still return the event.
            MagicUtility.RunAtEndOfFrame(delegate ()
            {
                needToSendEvent = false;
                needToStopEvent = false;
                eventToSend.canSendEvent = needToSendEvent;

            });
        }
    }
}
