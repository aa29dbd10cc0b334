/*
 * Lever that switches or latches an activated flag when its required input is pressed or when it
 * receives an activation event, and reports that flag as an activation event when polled. OnEnable
 * and OnDisable attach and detach the input callback, so presses count only while the lever is
 * enabled. OnAwake must run before SendEvent, because it creates the single event object that
 * SendEvent returns and UseEvent marks as consumed.
 */
using RenraNix.Link;
using UnityEngine;

namespace RenraNix
{
    public class GPELever : GPETrigger, IOnUpdate, IOnAwake, ILinkedObject
    {

        /// <summary>
        /// OnOff lets a later press clear the flag, while OneUse keeps it set after the first
        /// press.
        /// </summary>
        public enum LeverType
        {
            OnOff,
            OneUse
        }

        public InputNeeded inputNeed;
        public Animator animator;
        public LeverType type;

        private int activateTriggerIndex;
        private int deactivateTriggerIndex;

        const string ACTIVATETRIGGER = "Activate";
        const string DEACTIVATETRIGGER = "Deactivate";

        private MagicEvent eventToSend;

        protected bool activated = false;

        public override void OnAwake()
        {
            base.OnAwake();

            activateTriggerIndex = Animator.StringToHash(ACTIVATETRIGGER);
            deactivateTriggerIndex = Animator.StringToHash(DEACTIVATETRIGGER);
            
            eventToSend = new MagicEvent();
        }

        public void OnEnable()
        {
            inputNeed.toRunOnPress += OnInputDone;
        }

        public void OnDisable()
        {
            inputNeed.toRunOnPress -= OnInputDone;
        }

        /// <summary>
        /// The first call always sets activated, and later calls clear it only for OnOff. Pressing
        /// an OnOff lever three times gives on, off, on.
        /// </summary>
        protected void OnInputDone(UserControllableSimple controller)
        {
            if (!activated)
            {
                activated = true;
            }
            else if (type == LeverType.OnOff)
            {
                activated = false;
            }
            animator.SetTrigger(activated ? activateTriggerIndex : deactivateTriggerIndex);
        }

        public MagicEvent SendEvent()
        {
            if (activated)
            {
                eventToSend.eventName = MagicEventName.activableEvent;
                eventToSend.canSendEvent = activated; 
                return eventToSend;
            }
            return null;
        }

        /// <summary>
        /// Only canSendEvent is cleared and activated stays true, so the next SendEvent sets it
        /// back to true and returns the same object again.
        /// </summary>
        public void UseEvent()
        {
            eventToSend.canSendEvent = false;
        }

        public void ReceiveEvent(MagicEvent receiveEvent)
        {
            if (receiveEvent == null)
                return;

            if (receiveEvent.eventName == MagicEventName.activableEvent)
            {
                // A received activation is handled like a press, with no controller passed.
                OnInputDone(null);
            }

        }

        public void OnUpdate()
        {

        }

        public void Connect(ILinkedObject receiverLinkedObject)
        {

        }
    }
}
