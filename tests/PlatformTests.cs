/*
 * Drives moving and unstable platforms built by PlatformsJob. Each test works at its own height,
 * from 1300 to 2000, and checks position, rotation or velocity after a set number of frames.
 * Motion starts from ReceiveEvent, an activation call or a direct force. Several tests also check
 * what happens after a stop, a reset or a removed blocker.
 */
using RenraNix;
using RenraNix.Link;
using UnityEngine;
using Xunit;

public class PlatformTests : System.IDisposable
{
    public void Dispose() => Level.Clear();

    [Fact]
    public void MovingPlatformCarriesItsRider()
    {
        PlatformMover mover = PlatformsJob.Lift(new Vector3(0, 1300));
        Transform lift = mover.transform;
        // The rider starts 0.9 above the lift's origin. After 50 frames the lift must be past x
        // 0.5, with the rider within 0.1 of its x.
        UserControllableSimple rider = Level.Player<UserControllableSimple>("Rider", new Vector3(0, 1300.9f));
        Level.Frames(2);

        mover.ActivatePlatformMover();
        Level.Frames(50);

        Assert.True(lift.position.x > 0.5f);
        Assert.InRange(rider.transform.position.x - lift.position.x, -0.1f, 0.1f);
    }

    [Fact]
    public void RotationStartsOnItsLinkedEventAndStopsOnDeactivation()
    {
        GPEBaseMovement move = PlatformsJob.Mover("Wheel", new Vector3(0, 1400));
        GPERotateMovement wheel = move.gameObject.AddComponent<GPERotateMovement>();
        GPERotateMovementData turn = ScriptableObject.CreateInstance<GPERotateMovementData>();
        turn.duration = 1;
        // One rotation entry with duration 1. Ten frames without an event must leave the wheel at
        // 0 degrees.
        wheel.allData.couples.Add(new GPERotateMovement.GPERotateMovementCouple { data = turn });
        move.gameObject.SetActive(true);
        Level.Frames(10);
        Assert.Equal(0, wheel.transform.rotation.eulerAngles.z);

        wheel.ReceiveEvent(new MagicEvent { eventName = MagicEventName.activableEvent });
        // Twenty-five frames after the event, the z angle is expected between 44 and 46, and
        // OnDeactivate must hold it there for 25 more.
        Level.Frames(25);
        Assert.InRange(wheel.transform.rotation.eulerAngles.z, 44, 46);
        wheel.OnDeactivate(null);
        Level.Frames(25);
        Assert.InRange(wheel.transform.rotation.eulerAngles.z, 44, 46);
    }

    [Fact]
    public void BouncerPushesAwayOnlyTheLayersOfItsMask()
    {
        GameObject spring = Level.Make("Bouncer", new Vector3(0, 1500));
        Level.Box(spring, 1, 1, true);
        Bouncer bouncer = spring.AddComponent<Bouncer>();
        bouncer.bounceStrength = 10;
        bouncer.bounceDuration = 0.2f;
        bouncer.useLayerMask = true;
        // Mask 1 << 9 selects layer 9 alone. The player on layer 9 is pushed to velocity (10, 0),
        // with bounceStrength acting along x away from the spring at x 0. The other body, on layer
        // 8, keeps zero velocity.
        bouncer.mask = 1 << 9;
        spring.SetActive(true);
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(5, 1500));
        player.gameObject.AddComponent<GPEBaseMovement>();
        UserControllableSimple other = Level.Player<UserControllableSimple>("Other", new Vector3(-5, 1500));
        // Both bodies get a GPEBaseMovement, so their layers are the only difference the bouncer
        // can act on.
        other.gameObject.AddComponent<GPEBaseMovement>();
        player.gameObject.layer = 9;
        other.gameObject.layer = 8;

        player.transform.position = new Vector3(0.5f, 1500);
        other.transform.position = new Vector3(-0.5f, 1500);
        Level.Frames(3);

        Assert.Equal(new Vector2(10, 0), player.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(Vector2.zero, other.GetComponent<Rigidbody2D>().velocity);
    }

    [Fact]
    public void FallingPlatformFallsOnlyOnceItsDelayIsOver()
    {
        FallingPlatform falling = PlatformsJob.Falling(new Vector3(0, 1600), 0.5f);
        Level.Frames(1);

        // With a 0.5 delay, the platform must still be at 1600 after 20 frames and lower after 40.
        // Reset must bring it back to 1600.
        falling.StartFalling();
        Level.Frames(20);
        Assert.Equal(1600, falling.transform.position.y);
        Level.Frames(20);
        Assert.True(falling.transform.position.y < 1600);

        falling.Reset();
        Level.Frames(20);
        Assert.Equal(1600, falling.transform.position.y);
    }

    [Fact]
    public void RockTiltsUnderAPushAndFallsPastItsLimitWithoutABlock()
    {
        UnstablePlatform rock = PlatformsJob.Rock("Rock", new Vector3(0, 1700), false);
        Level.Frames(1);

        // A downward force of 60 at x 1.5, right of the centre, gives a negative (clockwise)
        // rotation between -30 and -1. With no block (false), it must have started falling 100
        // frames later.
        rock.AddForceAtPosition(new Vector2(0, -60), new Vector2(1.5f, 1700));
        Level.Frames(5);
        Assert.InRange(rock.GetComponent<Rigidbody2D>().rotation, -30, -1);
        Level.Frames(100);
        Assert.True(rock.alreadyFalling);
    }

    [Fact]
    public void RockMassCentreIsBelowItByItsTaggedChildHeight()
    {
        UnstablePlatform rock = PlatformsJob.Rock("Rock", new Vector3(0, 1800), false);
        GameObject centre = Level.Make("Centre", Vector3.zero, rock.transform);
        centre.tag = "CenterOfMass";
        // The tagged child sits 0.8 above the rock, yet the expected centre of mass is (0, -0.8):
        // the child's height is applied below the origin.
        centre.transform.localPosition = new Vector3(0, 0.8f);
        centre.SetActive(true);
        Level.Frames(1);

        Assert.Equal(new Vector2(0, -0.8f), rock.GetComponent<Rigidbody2D>().centerOfMass);
    }

    [Fact]
    public void BlockedRockBackToLevelTakesAPushFromItsBlockedSideAgain()
    {
        // true builds a blocked rock. The stone on the right side, at x 1.5, is registered as an
        // item on the platform. After the push tilts the rock, ShouldAddForce refuses another push
        // from that side.
        UnstablePlatform rock = PlatformsJob.Rock("Rock", new Vector3(0, 1900), true);
        GameObject stone = PlatformsJob.Body("Stone", new Vector3(1.5f, 1900.5f), 1, 1).gameObject;
        stone.SetActive(true);
        Level.Frames(1);
        rock.AddItemOnPlatform(stone.GetComponent<Collider2D>());
        rock.AddForceAtPosition(new Vector2(0, -60), new Vector2(1.5f, 1900));
        Level.Frames(100);
        Assert.False(rock.ShouldAddForce(new Vector2(1.5f, 1900)));

        // Once the stone is gone, the rock must settle back within 0.1 degrees of level and accept
        // a push from that side again.
        stone.SetActive(false);
        Level.Frames(100);
        Assert.InRange(rock.GetComponent<Rigidbody2D>().rotation, -0.1f, 0.1f);
        Assert.True(rock.ShouldAddForce(new Vector2(1.5f, 1900)));
    }

    [Fact]
    public void OrbiterGoesFromTargetToTargetOnceActivated()
    {
        // The orbiter stays at 0,2000 until activated. It then heads for the targets in order:
        // within 1 unit of 4,2000 after 50 frames, and of 4,2004 after 50 more.
        GPEAroundTargetMovement orbit = PlatformsJob.Orbiter(new Vector3(0, 2000), new Vector3(4, 2000), new Vector3(4, 2004), new Vector3(0, 2000));
        Level.Frames(10);
        Assert.Equal(new Vector3(0, 2000), orbit.transform.position);

        orbit.ReceiveEvent(new MagicEvent { eventName = MagicEventName.activableEvent });
        Level.Frames(50);
        Assert.True(Vector2.Distance(orbit.transform.position, new Vector2(4, 2000)) < 1);
        Level.Frames(50);
        Assert.True(Vector2.Distance(orbit.transform.position, new Vector2(4, 2004)) < 1);
    }
}
