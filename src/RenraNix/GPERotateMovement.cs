/*
 * Rotates a body in repeated steps of the configured angle, each step lasting duration seconds,
 * through GPEBaseMovement.SetRotation in fixed updates. OnStart records the starting z angle. Each
 * finished step makes the reached angle the new start, so turns add up, with an optional pause
 * between steps. When isActivable is set, rotation waits for OnActivate or an activation event.
 */
using UnityEngine;

using Magic.Helpers;
using System;
using RenraNix.Link;

namespace RenraNix
{
    public class GPERotateMovement : MagicBehavior, IOnFixedUpdate, IActivable, IOnStart, ILinkedObject
    {
        [System.Serializable]
        public class GPERotateMovementCouple : FlagDataCouple<GPERotateMovementData>
        {

        }
        [System.Serializable]
        public class GPERotateMovementFlagToData : FlagToDataList<GPERotateMovementData, GPERotateMovementCouple>
        {

        }

        public GPERotateMovementFlagToData allData = new GPERotateMovementFlagToData();

        public GPEBaseMovement movement;
        public bool isActivable = true;

        protected bool activated;
        protected float stopTimer = 0;
        protected int loopDirection = 1;

        protected float animTimer = 0;

        protected float moveAngle = 0;
        /// <summary>
        /// Angle in degrees where the current step begins, moved forward by angle at the end of
        /// each step.
        /// </summary>
        protected float startAngle = 0;

        public void OnActivate(string[] eventName)
        {
            if (!isActivable)
                return;

            activated = true;
        }
        public void OnDeactivate(string[] eventName)
        {
            if (!isActivable)
                return;

            activated = false;
        }

        public void OnStart()
        {
            startAngle = movement.GetRotation().eulerAngles.z;
        }

        public void OnFixedUpdate()
        {
            if (isActivable && !activated)
                return;

            if (stopTimer > 0)
            {
                stopTimer -= Time.fixedDeltaTime;
                return;
            }

            animTimer += Time.fixedDeltaTime;

            // Clamping lands the last frame exactly on the end of the step and makes the equality
            // check below hold.
            if(animTimer >= allData.CurrentData.duration)
            {
                animTimer = allData.CurrentData.duration;
            }

            float newAngle = 0;

            switch (allData.CurrentData.movementType)
            {
                case GPERotateMovementData.MovementType.ConstantSpeed:
                    // Moves linearly from start to start plus angle: with start 0, angle 90 and
                    // duration 2, one second in gives 45.
                    newAngle = Mathf.Lerp(startAngle, startAngle + allData.CurrentData.angle, animTimer / allData.CurrentData.duration);
                    break;
                case GPERotateMovementData.MovementType.AnimationCurve:
                    // The curve value scales the step angle, so a curve that goes above 1 turns
                    // past the target in the middle of a step.
                    newAngle = startAngle + allData.CurrentData.angle * allData.CurrentData.animationCurve.Evaluate(animTimer / allData.CurrentData.duration);
                    break;
            }

            movement.SetRotation(newAngle);

            // An exact comparison works because animTimer was clamped to duration above.
            if(animTimer == allData.CurrentData.duration)
            {
                startAngle = newAngle;
                if(allData.CurrentData.makeStopOnEachLoop)
                {
                    stopTimer = allData.CurrentData.stopDuration;
                }
                animTimer = 0;
            }
        }


        protected override void LinkAllDependencies()
        {
            if (movement == null)
            {
                // Falls back to the first GPEBaseMovement under the controller's root object.
                movement = controller.transform.root.GetComponentInChildren<GPEBaseMovement>();
            }
        }

        void CreateNewData()
        {
            ScriptableCreator.CreateScriptable<GPERotateMovementData>();
        }
        public MagicEvent SendEvent()
        {
            if (activated)
            {
                return new MagicEvent { canSendEvent = activated, eventName = MagicEventName.activableEvent };
            }
            return null;
        }

        public void UseEvent()
        {
            
        }

        public void ReceiveEvent(MagicEvent magicEvent)
        {
            if (magicEvent.eventName == MagicEventName.activableEvent)
            {
                // Activation only, so nothing here turns the rotation off.
                OnActivate(null);
            }
        }

        public void OnAttachToLink(GPELinker linkRef)
        {
           
        }

        public void OnLinkRemove()
        {
            
        }

        public bool IsEnable()
        {
            return isActiveAndEnabled;
        }

        public void Connect(ILinkedObject receiverLinkedObject)
        {
            
        }
    }

}
