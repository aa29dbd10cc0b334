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
        wheel.allData.couples.Add(new GPERotateMovement.GPERotateMovementCouple { data = turn });
        move.gameObject.SetActive(true);
        Level.Frames(10);
        Assert.Equal(0, wheel.transform.rotation.eulerAngles.z);

        wheel.ReceiveEvent(new MagicEvent { eventName = MagicEventName.activableEvent });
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
        bouncer.mask = 1 << 9;
        spring.SetActive(true);
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(5, 1500));
        player.gameObject.AddComponent<GPEBaseMovement>();
        UserControllableSimple other = Level.Player<UserControllableSimple>("Other", new Vector3(-5, 1500));
        other.gameObject.AddComponent<GPEBaseMovement>();
        player.gameObject.layer = 9;
        other.gameObject.layer = 8;

        player.transform.position = new Vector3(0.5f, 1500);
        other.transform.position = new Vector3(-0.5f, 1500);
        Level.Frames(3);

        Assert.Equal(new Vector2(10, 0), player.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(Vector2.zero, other.GetComponent<Rigidbody2D>().velocity);
    }
}
