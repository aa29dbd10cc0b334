/*
 * Tunable settings for the target-following platform, stored as an asset and chosen per flag.
 * speed and nearPos are used in constant-speed mode, and animationCurve with duration in curve
 * mode. Toggling reverse at runtime flips the walk direction.
 */
using UnityEngine;

using Magic.Helpers;

namespace RenraNix
{
    public class GPEAroundTargetMovementData : ScriptableObject
    {
        [Space]
        public float speed = 1;
        public enum MovementType
        {
            ConstantSpeed,
            AnimationCurve
        }
        
        public MovementType movementType;

        [Space]
        public AnimationCurve animationCurve;
        public float duration;

        public bool reverse = false;

        [Space]
        public bool loop;
        [Tooltip("Loop by changing the loop direction when we reach the last target.")]
        public bool backwardLoop = false;

        [Tooltip("Distance when we consider we have reach the target.")]
        public float nearPos = 0.5f;
        [Space]
        [Tooltip("Make a stop when we reach each target.")]
        public bool makeStopOnTarget = false;
        /// <summary>
        /// Seconds to pause at each target when makeStopOnTarget is set.
        /// </summary>
        public float stopDuration = 1;

        public bool reinitLastTargetWhenActivate = false;
    }

}
