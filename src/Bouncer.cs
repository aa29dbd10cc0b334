/*
 * Pushes characters away from this object. A trigger or a collision contact, chosen by isCollision
 * and optionally filtered by layer mask, yields the MagicCustomController and its
 * ControllerMovement. It then computes a push direction and runs a coroutine that adds movement
 * every fixed step for bounceDuration seconds. controllerInBounce holds controllers being pushed,
 * so a second contact during a bounce starts no second push.
 */
using Magic.Helpers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bouncer logic when something bounce from it
/// </summary>
public class Bouncer : MonoBehaviour
{
    [Header("Force")]
    public float bounceStrength;
    public float bounceDuration;

    [Tooltip("Put it less than 1 if you don't want only vertical movement to be possible")]
    public float maxYNormalizedValue = 1;

    public bool forceDirectionDependOnPosition = true;

    [Header("Trigger")]
    public bool isCollision = false;
    public bool useLayerMask = false;
    [ShowOnCondition("useLayerMask", false)]
    public LayerMask mask;


    private List<MagicCustomController> controllerInBounce = new List<MagicCustomController>();

    private  WaitForFixedUpdate wait = new WaitForFixedUpdate();

    public void OnEnable()
    {
        // Clearing lets controllers whose bounce coroutine stopped before its Remove ran bounce
        // again.
        controllerInBounce.Clear();
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        // Trigger contacts count only when isCollision is false; the mask test keeps layers whose
        // bit is set, e.g. layer 8 needs bit 256.
        if((!isCollision && (!useLayerMask || ((1 << other.gameObject.layer) & mask) != 0)))
        {
            MagicCustomController controller = other.GetComponentInParent<MagicCustomController>();

            if (!controller)
                return;


            if (controller.TryGetSpecificBehavior(out ControllerMovement controllerMovement))
            {
                // Points from this bouncer to the other object; transform.up replaces it when the
                // direction does not depend on position.
                Vector3 dir = other.transform.position - transform.position;
                dir.Normalize();

                if (!forceDirectionDependOnPosition)
                {
                    dir = transform.up;
                }

                // Caps the upward part and moves the excess into x on the same side, e.g. (0.6,
                // 0.8) with cap 0.5 becomes (0.9, 0.5); Mathf.Sign(0) is 1, so straight up becomes
                // (0.5, 0.5), no longer unit length.
                if (dir.y > maxYNormalizedValue)
                {
                    //Now add to X value in direction of X position
                    float yNormalizedDir = dir.y - maxYNormalizedValue;
                    dir.y -= yNormalizedDir;
                    dir.x += Mathf.Sign(dir.x) * yNormalizedDir;
                }

                // StartCoroutine cannot run on an inactive object, hence the activeInHierarchy
                // check.
                if (!controllerInBounce.Contains(controller) && gameObject.activeInHierarchy)
                {
                    StartCoroutine(Bounce(controller, controllerMovement, dir));
                }
            }
        }
    }

    public void OnCollisionEnter2D(Collision2D other)
    {
        // Same handling for solid contacts, used only when isCollision is true.
        if ((isCollision && (!useLayerMask || ((1 << other.gameObject.layer) & mask) != 0)))
        {
            MagicCustomController controller = other.collider.GetComponentInParent<MagicCustomController>();

            if (!controller)
                return;


            if (controller.TryGetSpecificBehavior(out ControllerMovement controllerMovement))
            {
                Vector3 dir = other.transform.position - transform.position;
                dir.Normalize();

                if (!forceDirectionDependOnPosition)
                {
                    dir = transform.up;
                }

                if (dir.y > maxYNormalizedValue)
                {
                    //Now add to X value in direction of X position
                    float yNormalizedDir = dir.y - maxYNormalizedValue;
                    dir.y -= yNormalizedDir;
                    dir.x += Mathf.Sign(dir.x) * yNormalizedDir;
                }

                if (!controllerInBounce.Contains(controller))
                {
                    StartCoroutine(Bounce(controller, controllerMovement, dir));
                }
            }
        }
    }


    private IEnumerator Bounce(MagicCustomController controller, ControllerMovement controllerMovement, Vector2 direction)
    {
        // With bounceDuration 0 the loop never runs and the controller is removed at once.
        float start = Time.time;
        controllerInBounce.Add(controller);

        while (Time.time - start < bounceDuration)
        {
            // Adds direction times bounceStrength once per fixed step, e.g. 0.5 s at 50 fixed
            // steps per second gives about 25 pushes.
            controllerMovement.AddMovement(direction * bounceStrength);
            yield return wait;
        }
        controllerInBounce.Remove(controller);
    }
}
