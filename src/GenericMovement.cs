/*
 * Abstract base for movement components that drive a Rigidbody2D. Subclasses supply velocity,
 * grounding, positioning and the move calls. This class exposes the body's drag and mass and lets
 * callers check which body it drives.
 */
using UnityEngine;



public abstract class GenericMovement : MagicBehavior
{
    public bool WillNeverMove { get; set; }

    [SerializeField]
    protected Rigidbody2D rigidB2D;
    public bool IntertiaActive { get; set; } = true;
    public Collider2D[] physicColComps;

    public float Drag { get { return rigidB2D.drag; } }
    public float Mass { get { return rigidB2D.mass; } }

    public abstract bool InstantMoveMode { get; set; }
    public abstract Vector2 Velocity { get; set; }
    public abstract Collider2D MainPhysicColComp { get; }

    /// <summary>
    /// Compares references, so it is true only for the exact body this component drives.
    /// </summary>
    public bool HasRigidbody(Rigidbody2D toTest)
    {
        return rigidB2D == toTest;
    }

    public abstract Vector2 GetAvrLastMove();

    public abstract bool GetIsGrounded();

    public abstract Vector3 GetPosition();

    public abstract Vector3 GetTransformPosition();
    public abstract Quaternion GetRotation();

    public abstract void SetRotation(Quaternion newRot);
    public abstract void SetRotation(float newRot);

    public abstract void AddMovement(Vector2 force);

    public abstract void AddInstantMovement(Vector2 force);

    public abstract void SetMovement(Vector2 force);
    public abstract Vector2 GetFootPosition();

    public abstract void Translate(Vector3 move);
    public abstract void Translate(float x, float y, float z);

    public abstract void InstantMoveTo(Vector3 newPos);
    public abstract bool WalkOnRoof();

    public abstract void NormalMovement(float horizontal, float vertical, float overrideSpeedX = -1);

    protected override void LinkAllDependencies()
    {
        if (rigidB2D == null)
        {
            // With no body assigned in the inspector, the first Rigidbody2D under the root object
            // is used, so a hierarchy with several bodies must assign the right one directly.
            rigidB2D = transform.root.GetComponentInChildren<Rigidbody2D>();
        }
    }
}
