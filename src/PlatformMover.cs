/*
 * Pushes a Rigidbody2D along a direction on each physics step while activated. On deactivation it
 * hands the registered controllers an opposite force.
 */
using Magic;
using UnityEngine;

[RequireComponent(typeof(IRegisterControllers), typeof(RegisterControllers))]

public class PlatformMover :MonoBehaviour
{
    [Header("Platform Mover")]
    public float platformMover_speed = 5;
    public Vector2 platformMover_direction;
    [HideInInspector]
    public bool activated;

    private Rigidbody2D selfRigidbody;

    private IRegisterControllers applySimilarForces;

    public virtual void Start()
    {
        applySimilarForces = GetComponent<IRegisterControllers>();
        selfRigidbody = GetComponent<Rigidbody2D>();
    }

    public virtual void FixedUpdate()
    {
        if (activated)
        {
            AddForceToPlatform(platformMover_direction * platformMover_speed);
        }
    }

    public virtual void AddForceToPlatform(Vector2 force)
    {
        // The force is mass × drag × direction × speed. Direction (1, 0), speed 5, mass 2 and drag
        // 3 give (30, 0), and a drag of 0 gives no force at all.
        selfRigidbody.AddForce(selfRigidbody.mass * selfRigidbody.drag * force);
    }

    public void ActivatePlatformMover()
    {
        activated = true;
    }

    public void DeactivatePlatformMover()
    {
        activated = false;
        if (!(this is UnstablePlatform))
        {
            // Direction (0, -1) and speed 5 pass (0, 30) to AddForceToAll; UnstablePlatform skips
            // this step.
            applySimilarForces.AddForceToAll(-6 * platformMover_direction * platformMover_speed);
        }
    }
}
