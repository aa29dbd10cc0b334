/*
 * Asset settings for the rotating platform. angle is the number of degrees turned per step,
 * duration is the length of a step in seconds, and the movement type picks linear or curve easing.
 * makeStopOnEachLoop with stopDuration adds a wait after each step.
 */
using UnityEngine;

using Magic.Helpers;

namespace RenraNix
{
    public class GPERotateMovementData : ScriptableObject
    {
        public float angle = 90;

        public enum MovementType
        {
            ConstantSpeed,
            AnimationCurve
        }

        public MovementType movementType;

        [Space]
        public AnimationCurve animationCurve;
        public float duration;

        public bool loop;

        [Tooltip("Loop by changing the loop direction when we reach the last target.")]
        public bool backwardLoop = false;

        [Space]
        [Tooltip("Make a stop at the end of each loop.")]
        public bool makeStopOnEachLoop = false;
        public float stopDuration = 1;
    }

}
