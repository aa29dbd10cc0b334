/*
 * Drops a platform after a delay. StartFalling records the time, and Update waits delay seconds.
 * EffectiveFalling then frees the rigidbody's position constraints and turns on the inherited
 * PlatformMover push. Awake keeps the start position so Reset can put the platform back, held in
 * place with its push off.
 */
using Magic;
using Magic.Helpers;
using UnityEngine;


[RequireComponent(typeof(Rigidbody2D), typeof(Collider2D))]
public class FallingPlatform : PlatformMover
{
    public bool alreadyFalling { get; set; }
    public float delay;
    public Rigidbody2D rigid;
    protected bool fallen;
    protected Collider2D myCol;

    protected float startTime;

    protected Vector3 startPosition;

    public void Awake()
    {
        startPosition = transform.position;
    }

    public override void Start()
    {
        base.Start();

        myCol = GetComponent<Collider2D>();

        if (rigid == null)
            rigid = GetComponent<Rigidbody2D>();
    }

    public virtual void Update()
    {
        if (alreadyFalling && !fallen)
        {
            // With delay 0.5 and StartFalling at time 10, this fires on the first frame at or
            // after 10.5, and the fallen flag stops it firing twice.
            if (Time.time - startTime >= delay)
            {
                EffectiveFalling();
            }
        }
    }

    public void StartFalling()
    {
        alreadyFalling = true;
        startTime = Time.time;

        if (delay <= 0)
        {
            EffectiveFalling();
        }
    }
    public void Reset()
    {
        transform.position = startPosition;
        alreadyFalling = false;
        fallen = false;
        // Held in place again, as before the fall, until the next StartFalling.
        rigid.constraints = RigidbodyConstraints2D.FreezeAll;
        rigid.velocity = Vector2.zero;
        activated = false;
    }
    protected virtual void EffectiveFalling()
    {
        fallen = true;
        rigid.constraints = RigidbodyConstraints2D.FreezeRotation;

        ActivatePlatformMover();
    }
}
