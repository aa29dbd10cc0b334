// Stand-in for the Unity engine (UnityEngine), which no package registry serves: 2D bodies and
// box colliders. Bodies integrate velocity, force, drag and gravity each fixed step; colliders are
// axis-aligned boxes whose overlaps raise the trigger and collision messages. There is no solver.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1;
        public float drag;
        public float gravityScale = 1;
        public Vector2 centerOfMass;
        public RigidbodyConstraints2D constraints;
        float rot;
        Vector2? movePosition;
        float? moveRotation;
        Vector2 force;
        float torque;

        public Vector2 position { get => transform.position; set => transform.position = value; }
        /// <summary>Follows the transform: a rotation written there is what the body reads next.</summary>
        public float rotation
        {
            get
            {
                float z = transform.rotation.eulerAngles.z;
                if (Quaternion.Euler(0, 0, rot).eulerAngles.z != z) rot = z;
                return rot;
            }
            set { rot = value; transform.rotation = Quaternion.Euler(0, 0, value); }
        }

        public void MovePosition(Vector2 pos) { movePosition = pos; }
        public void MoveRotation(float angle) { moveRotation = angle; }
        public void AddForce(Vector2 f) { force += f; }

        public void AddForceAtPosition(Vector2 f, Vector2 pos)
        {
            force += f;
            Vector2 arm = pos - (position + centerOfMass);
            torque += arm.x * f.y - arm.y * f.x;
        }

        internal void Step(float dt)
        {
            if (movePosition.HasValue)
            {
                position = movePosition.Value;
                movePosition = null;
            }
            else
            {
                velocity += force / mass * dt + new Vector2(0, -9.81f * gravityScale * dt);
                velocity *= 1f / (1f + drag * dt);
                if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) velocity.x = 0;
                if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) velocity.y = 0;
                position += velocity * dt;
            }
            if (moveRotation.HasValue)
            {
                rotation = moveRotation.Value;
                moveRotation = null;
            }
            else if ((constraints & RigidbodyConstraints2D.FreezeRotation) == 0)
            {
                // Divides torque by mass, while Unity divides by the body's rotational inertia, so
                // spin rates differ from Unity's for the same force.
                angularVelocity += torque / mass * dt * (180f / (float)Math.PI);
                if (angularVelocity != 0) rotation += angularVelocity * dt;
            }
            force = Vector2.zero;
            torque = 0;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal virtual Vector2 HalfSize => new Vector2(0.5f, 0.5f);
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>True when both boxes are enabled on active objects and overlap.</summary>
        public bool IsTouching(Collider2D other)
        {
            // Compares the boxes where they stand now and ignores rotation and scale, whereas
            // Unity reports contacts found in the last physics step.
            if (!this || !other || !isActiveAndEnabled || !other.isActiveAndEnabled) return false;
            Vector2 a = (Vector2)transform.position + offset, b = (Vector2)other.transform.position + other.offset;
            Vector2 h = HalfSize + other.HalfSize;
            return Math.Abs(a.x - b.x) < h.x && Math.Abs(a.y - b.y) < h.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 HalfSize => size * 0.5f;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Vector2 relativeVelocity;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }
}
