/*
 * Moves a platform through a list of target transforms by adding a velocity to a GPEBaseMovement
 * on each physics step. The current data entry picks the mode: either constant speed toward the
 * target, or a curve that interpolates from where the previous leg ended. On arrival, StopMovement
 * advances the index through GetNextTargetID, resets the leg start and the timer, and can start a
 * pause. When isActivable is set, nothing moves until OnActivate or an activation event arrives.
 * OnStart sets the first leg start.
 */
using UnityEngine;

using Magic.Helpers;
using System;
using RenraNix.Link;

namespace RenraNix
{
    public class GPEAroundTargetMovement : MagicBehavior, IOnFixedUpdate, IOnStart, ILinkedObject
    {
        [System.Serializable]
        public class GPEAroundTargetMovementCouple : FlagDataCouple<GPEAroundTargetMovementData>
        {
           
        }
        [System.Serializable]
        public class GPEAroundTargetMovementFlagToData : FlagToDataList<GPEAroundTargetMovementData, GPEAroundTargetMovementCouple>
        {
            
        }

        /// <summary>
        /// Data entries chosen by flag. CurrentData is read every step, so switching entries
        /// changes speed, mode and looping in the middle of a move.
        /// </summary>
        public GPEAroundTargetMovementFlagToData allData = new GPEAroundTargetMovementFlagToData();

        public GPEBaseMovement movement;
        
        public bool isActivable;
        public Transform[] targets;

        protected int currentTargetId = 0;
        protected bool activated;

        protected float stopTimer = 0;
        /// <summary>
        /// A value of +1 walks the targets forward and -1 walks them backward. The reverse setting
        /// and backward looping at the ends both flip it.
        /// </summary>
        protected int loopDirection = 1;

        /// <summary>
        /// Last seen value of the reverse flag, compared each step to detect a change.
        /// </summary>
        protected bool lastReverseValue;
        /// <summary>
        /// Set when a path that does not loop runs past either end. No movement is added while it
        /// is true.
        /// </summary>
        protected bool stopOnLastTarget;

        protected float timer = 0;
        protected bool initTargetPos = false;
        /// <summary>
        /// Position where the current curve leg began. The curve interpolates from here to the
        /// target.
        /// </summary>
        protected Vector3 lastTargetPosition;
        
        public void OnActivate()
        {
            if (!isActivable)
                return;

            stopOnLastTarget = false;

            // Sets a leg start even if activation arrives before OnStart.
            if (!initTargetPos)
                InitLastTargetPosition();

            if(allData.CurrentData.reinitLastTargetWhenActivate)
            {
                InitLastTargetPosition();
                timer = 0;
            }

            activated = true;
        }
        public void OnDeactivate()
        {
            if (!isActivable)
                return;

            activated = false;
        }

        public void OnStart()
        {
            InitLastTargetPosition();
            movement.IntertiaActive = false;

            // If the body already sits exactly on the first target, that target is skipped so the
            // first leg does not have zero length.
            if (targets[currentTargetId].position == movement.GetPosition())
            {
                currentTargetId = GetNextTargetID();
            }
        }

        public virtual void OnFixedUpdate()
        {
            if (isActivable && !activated)
                return;

            // Any change of reverse, in either direction, flips the walk direction once and also
            // releases a stop at an end, so the platform can head back.
            if (allData != null && lastReverseValue != allData.CurrentData.reverse)
            {
                loopDirection = loopDirection * -1;
                lastReverseValue = allData.CurrentData.reverse;

                if (stopOnLastTarget)
                {
                    stopOnLastTarget = false;
                }
            }

            // During a pause the method returns before adding any movement for this step.
            if (stopTimer > 0)
            {
                stopTimer -= Time.fixedDeltaTime;
                return;
            }

            if (!stopOnLastTarget && targets.Length > 0 && currentTargetId < targets.Length && currentTargetId >= 0)
            {
                Vector2 nextMove = Vector2.zero;
                switch (allData.CurrentData.movementType)
                {
                    case GPEAroundTargetMovementData.MovementType.ConstantSpeed:
                        // The direction to the target is scaled by speed, so the speed is the same
                        // at any distance. Movement stops once the body is within nearPos of the
                        // target.
                        nextMove = ((Vector2)targets[currentTargetId].position - (Vector2)movement.GetPosition()).normalized * allData.CurrentData.speed;

                        if (Vector2.Distance(movement.GetPosition(), targets[currentTargetId].position) < allData.CurrentData.nearPos)
                        {
                            StopMovement();
                        }
                        else
                        {
                            movement.AddMovement(nextMove);
                        }
                        break;
                    case GPEAroundTargetMovementData.MovementType.AnimationCurve:
                        timer += Time.fixedDeltaTime;

                        // A curve value of 0 means the leg start and 1 means the target. For
                        // example, halfway through a 2 second leg the curve is evaluated at 0.5.
                        Vector3 newPos = lastTargetPosition + (targets[currentTargetId].position - lastTargetPosition) * allData.CurrentData.animationCurve.Evaluate(timer / allData.CurrentData.duration);

                        // Converts the wanted position into the velocity that reaches it in one
                        // physics step.
                        nextMove = (newPos - movement.GetPosition()) / Time.fixedDeltaTime;
                        
                        // The leg ends when elapsed time reaches duration, whatever the curve
                        // value is at that point.
                        if (timer / allData.CurrentData.duration >= 1)
                        {
                            StopMovement();
                        }
                        else
                        {
                            movement.AddMovement(nextMove);
                        }
                        break;
                }
            }
            else
            {
                // The platform is stopped at an end but loop is now on, so it picks the next
                // target and resumes.
                if (stopOnLastTarget && allData.CurrentData.loop)
                {
                    currentTargetId = GetNextTargetID();
                    stopOnLastTarget = false;
                }
            }
        }
        protected void StopMovement()
        {
            currentTargetId = GetNextTargetID();
            InitLastTargetPosition();
            timer = 0;

            if (allData.CurrentData.makeStopOnTarget)
            {
                stopTimer = allData.CurrentData.stopDuration;
            }
        }
        protected void InitLastTargetPosition()
        {
            lastTargetPosition = movement.GetPosition();
            initTargetPos = true;
        }

        /// <summary>
        /// When looping, a double modulo keeps the index in range even when it goes negative: with
        /// 4 targets, index 0 and direction -1 give ((-1 % 4) + 4) % 4 = 3. With backwardLoop,
        /// reaching either end first flips the direction, so index 3 goes to 2 instead of wrapping
        /// to 0. Without loop, an end returns the same index and sets stopOnLastTarget.
        /// </summary>
        protected int GetNextTargetID()
        {
            if (allData.CurrentData.loop)
            {
                if (allData.CurrentData.backwardLoop)
                {
                    if (currentTargetId + loopDirection >= targets.Length || currentTargetId + loopDirection < 0)
                    {
                        loopDirection = loopDirection * -1;
                    }
                }

                return ((currentTargetId + loopDirection) % targets.Length + targets.Length) % targets.Length;
            }
            else
            {
                if (currentTargetId + loopDirection < 0 || currentTargetId + loopDirection >= targets.Length)
                {
                    stopOnLastTarget = true;
                    return currentTargetId;
                }
                else
                {
                    return currentTargetId + loopDirection;
                }
            }
        }

        protected override void LinkAllDependencies()
        {
            if (movement == null)
            {
                // Falls back to the first GPEBaseMovement found under the controller's root
                // object.
                movement = controller.transform.root.GetComponentInChildren<GPEBaseMovement>();
            }
        }

        void CreateNewData()
        {
            ScriptableCreator.CreateScriptable<GPEAroundTargetMovementData>();
        }

        public void OnAttachToLink(GPELinker linkRef)
        {

        }

        public void OnLinkRemove()
        {
           
        }

        public MagicEvent SendEvent()
        {
            if(activated)
            {
                // Reports activation while the platform is active, allocating a new event on each
                // call.
                return new MagicEvent { canSendEvent = activated, eventName = MagicEventName.activableEvent };
            }
            return null;
        }

        public void ReceiveEvent(MagicEvent magicEvent)
        {
            // Only activation is handled here, so there is no event path that deactivates the
            // platform.
            if(magicEvent.eventName == MagicEventName.activableEvent)
            {
                OnActivate();
            }
        }

        public void Connect(ILinkedObject receiverLinkedObject)
        {
           
        }

        public void UseEvent()
        {
           
        }
    }

}
