/*
 * Rigidbody movement for platforms that gathers movement requests during a step and applies them
 * once in OnFixedUpdate. AddMovement adds to a running sum, and SetMovement replaces that whole
 * sum for the next step. ApplyCurrentFrameMove turns the result into a velocity or, in instant
 * mode, a MovePosition offset, then clears it. Positions come from the rigidbody, while foot
 * position, transform position and Translate use the controller's transform.
 */
using UnityEngine;
using Magic.Helpers;

namespace RenraNix
{
    public class GPEBaseMovement : GenericMovement, IOnFixedUpdate, IOnUpdate
    {
        private bool instantMoveMode = false;
        public override Collider2D MainPhysicColComp
        {
            get
            {
                // The first entry of physicColComps is treated as the main collider.
                return physicColComps[0];
            }
        }

        public override Vector2 Velocity
        {
            get
            {
                return rigidB2D.velocity;
            }
            set
            {
                rigidB2D.velocity = value;
            }
        }


        public virtual float DesiredSpeedX
        {
            get;
            protected set;
        }

        public override bool InstantMoveMode
        {
            get
            {
                return instantMoveMode;
            }
            set
            {
                // Switching modes drops any queued movement, because the same vector means a
                // velocity in one mode and a position offset in the other.
                if (value != instantMoveMode)
                {
                    nextMovementToAdd = Vector2.zero;
                    overrideNextMove = null;
                }
                instantMoveMode = value;
            }
        }

        protected Vector2 nextMovementToAdd = Vector2.zero;
        protected Vector2? overrideNextMove = null;

        public override void AddMovement(Vector2 force)
        {
            nextMovementToAdd += force;
        }

        public override Vector2 GetFootPosition()
        {
            return controller.Transform.position;
        }

        public override bool GetIsGrounded()
        {
            return false;
        }

        public override Vector3 GetPosition()
        {
            return rigidB2D.position;
        }

        public override Vector3 GetTransformPosition()
        {
            return controller.Transform.position;
        }

        public override Quaternion GetRotation()
        {
            return rigidB2D.gameObject.transform.rotation;
        }

        public override void InstantMoveTo(Vector3 newPos)
        {
            rigidB2D.MovePosition(newPos);
        }

        public override void NormalMovement(float horizontal, float vertical = 0, float overrideSpeedX = -1)
        {
            // Only horizontal input is used and vertical is ignored. overrideSpeedX scales the
            // input only when it is positive: horizontal 1 with override 3 queues (3,0), while
            // with -1 it queues (1,0).
            AddMovement(horizontal * Vector2.right * (overrideSpeedX > 0 ? overrideSpeedX : 1));
        }

        public override void SetRotation(Quaternion newRot)
        {
            
        }
        /// <summary>
        /// The float is passed to MoveRotation as an angle.
        /// </summary>
        public override void SetRotation(float newRot)
        {
            rigidB2D.MoveRotation(newRot);
        }

        

        public override void Translate(Vector3 move)
        {
            controller.Transform.Translate(move);
        }

        public override void Translate(float x, float y, float z)
        {
            controller.Transform.Translate(x, y, z);
        }

        public override bool WalkOnRoof()
        {
            return false;
        }

        public void OnUpdate()
        {
            
        }

        public virtual void OnFixedUpdate()
        {
            ApplyCurrentFrameMove();

            // Velocity and MovePosition take effect during the physics simulation, so this
            // measures the motion made over the previous step.
            lastMove = rigidB2D.position - lastPos;

            lastPos = rigidB2D.position;
        }

        protected virtual void ApplyCurrentFrameMove()
        {
            CheckOverrideMove();

            if (IntertiaActive)
            {
                SetVelocityTo(nextMovementToAdd);
            }
            else
            {
                SetVelocityTo(nextMovementToAdd);
            }

            // Clearing here means each request lasts a single step, so movers must add movement
            // again on every step.
            nextMovementToAdd = Vector2.zero;
        }

        protected virtual void SetVelocityTo(Vector2 toSet)
        {
            if (InstantMoveMode)
            {
                // In instant mode the queued vector is scaled by constMoveInstant into a position
                // offset: with 0.01, a queued (5,0) moves the body 0.05 units.
                InstantMoveTo(GetPosition() + (Vector3)toSet * constMoveInstant);
            }
            else
            {
                Velocity = toSet;
            }
           
        }

        protected void CheckOverrideMove()
        {
            // A pending override replaces everything added with AddMovement for this step and is
            // used only once.
            if (overrideNextMove != null)
            {
                nextMovementToAdd = overrideNextMove.Value;
                overrideNextMove = null;
            }
        }

        public override void SetMovement(Vector2 force)
        {
            overrideNextMove = force;
        }

        public override void AddInstantMovement(Vector2 force)
        {
            InstantMoveTo(GetPosition() + (Vector3)force * constMoveInstant);
        }

        public override Vector2 GetAvrLastMove()
        {
            return lastMove;
        }

        protected Vector2 lastPos = Vector2.zero;
        protected Vector2 lastMove = Vector2.zero;
        public float constMoveInstant = 0.01f;
    }
}
