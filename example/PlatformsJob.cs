// Platforms and movement: a moving platform carries its rider, a falling platform falls after its
// delay and comes back, unstable rocks tip and recentre or tip too far and fall, a rotating and an
// orbiting element start on a lever's event and stop, a bouncer throws the player but not a crate
// of another layer, and a controller gives its icons.
using Magic.Helpers;
using RenraNix;
using RenraNix.Link;
using System.Linq;
using UnityEngine;

public static class PlatformsJob
{
    /// <summary>
    /// A body without gravity and a box, on an inactive object.
    /// </summary>
    public static Rigidbody2D Body(string name, Vector3 position, float width, float height)
    {
        GameObject go = Level.Make(name, position);
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        body.gravityScale = 0;
        Level.Box(go, width, height, false);
        return body;
    }

    /// <summary>
    /// A level element moved through a GPEBaseMovement under an icon-giving controller.
    /// </summary>
    public static GPEBaseMovement Mover(string name, Vector3 position)
    {
        Rigidbody2D body = Body(name, position, 2, 0.5f);
        body.gameObject.AddComponent<RenraNixController>().icon = "Icons/" + name;
        return body.gameObject.AddComponent<GPEBaseMovement>();
    }

    /// <summary>
    /// A platform pushed to the right at speed 2 once activated, carrying what touches it.
    /// </summary>
    public static PlatformMover Lift(Vector3 position)
    {
        Rigidbody2D lift = Body("Lift", position, 3, 1);
        lift.drag = 1;
        lift.gameObject.AddComponent<RegisterControllers>();
        PlatformMover mover = lift.gameObject.AddComponent<PlatformMover>();
        mover.platformMover_direction = new Vector2(1, 0);
        mover.platformMover_speed = 2;
        lift.gameObject.SetActive(true);
        return mover;
    }

    /// <summary>
    /// A platform that falls at speed 5 once its delay after StartFalling is over.
    /// </summary>
    public static FallingPlatform Falling(Vector3 position, float delay)
    {
        Rigidbody2D fallBody = Body("FallingPlatform", position, 3, 1);
        fallBody.drag = 2;
        fallBody.constraints = RigidbodyConstraints2D.FreezeAll;
        fallBody.gameObject.AddComponent<RegisterControllers>();
        FallingPlatform falling = fallBody.gameObject.AddComponent<FallingPlatform>();
        falling.delay = delay;
        falling.platformMover_direction = new Vector2(0, -1);
        falling.platformMover_speed = 5;
        fallBody.gameObject.SetActive(true);
        return falling;
    }

    /// <summary>
    /// A rock with a 30 degree limit, which it stops at when blocking and falls past otherwise,
    /// and which recentres over a second, half a second after nothing is on it.
    /// </summary>
    public static UnstablePlatform Rock(string name, Vector3 position, bool block)
    {
        Rigidbody2D body = Body(name, position, 4, 1);
        body.constraints = RigidbodyConstraints2D.FreezePosition;
        body.gravityScale = 1;
        UnstablePlatform rock = body.gameObject.AddComponent<UnstablePlatform>();
        rock.rotationLimit = 30;
        rock.blockAtRotationLimit = block;
        rock.autoRecenter = true;
        rock.autoCenterDelay = 0.5f;
        rock.maxDurationAutoCenter = 1;
        body.gameObject.SetActive(true);
        return rock;
    }

    /// <summary>
    /// An element that goes round its targets at speed 4 once activated.
    /// </summary>
    public static GPEAroundTargetMovement Orbiter(Vector3 position, params Vector3[] targets)
    {
        GPEBaseMovement orbitMove = Mover("Orbiter", position);
        GPEAroundTargetMovement orbit = orbitMove.gameObject.AddComponent<GPEAroundTargetMovement>();
        orbit.isActivable = true;
        GPEAroundTargetMovementData path = ScriptableObject.CreateInstance<GPEAroundTargetMovementData>();
        path.speed = 4;
        path.loop = true;
        orbit.allData.couples.Add(new GPEAroundTargetMovement.GPEAroundTargetMovementCouple { data = path });
        orbit.targets = targets.Select((p, i) => { GameObject t = Level.Make("Target" + i, p); t.SetActive(true); return t.transform; }).ToArray();
        orbitMove.gameObject.SetActive(true);
        return orbit;
    }

    static string V(Vector3 v) => $"({v.x:0.00}, {v.y:0.00})";

    public static void Run()
    {
        // A moving platform and its rider.
        PlatformMover mover = Lift(new Vector3(0, 1200));
        Transform lift = mover.transform;
        UserControllableSimple rider = Level.Player<UserControllableSimple>("Rider", new Vector3(0, 1200.9f));
        Level.Frames(2);
        mover.ActivatePlatformMover();
        for (int second = 1; second <= 2; second++)
        {
            Level.Frames(50);
            Debug.Log($"lift after {second} s: lift {V(lift.position)}, rider {V(rider.transform.position)}");
        }
        mover.DeactivatePlatformMover();
        Level.Frames(1);
        Debug.Log($"lift stopped: rider thrown back at {V(rider.GetComponent<Rigidbody2D>().velocity)}");
        Object.Destroy(rider.gameObject);

        // A falling platform: it falls half a second after being stepped on, then comes back.
        FallingPlatform falling = Falling(new Vector3(20, 1200), 0.5f);
        Level.Frames(1);
        falling.StartFalling();
        for (int step = 1; step <= 3; step++)
        {
            Level.Frames(25);
            Debug.Log($"falling platform {step * 0.5f} s after the step: {V(falling.transform.position)}");
        }
        falling.DeactivatePlatformMover();
        falling.Reset();
        Debug.Log($"falling platform reset: {V(falling.transform.position)}, falling {falling.alreadyFalling}");

        // Unstable rocks: one stops at its limit and recentres once its stone is taken away; the
        // other has no block, tips past its limit and falls.
        UnstablePlatform rock = Rock("Rock", new Vector3(40, 1200), true), fragile = Rock("FragileRock", new Vector3(60, 1200), false);
        GameObject stone = Body("Stone", new Vector3(41.5f, 1200.5f), 1, 1).gameObject;
        stone.SetActive(true);
        Level.Frames(1);
        foreach (UnstablePlatform r in new[] { rock, fragile })
        {
            r.AddItemOnPlatform(stone.GetComponent<Collider2D>());
            r.AddForceAtPosition(new Vector2(0, -60), r.transform.position + new Vector3(1.5f, 0));
        }
        Level.Frames(100);
        Debug.Log($"rocks two seconds after the push: rock at {rock.GetComponent<Rigidbody2D>().rotation:0} degrees, spin {rock.GetComponent<Rigidbody2D>().angularVelocity:0}; fragile rock falling {fragile.alreadyFalling}, at {V(fragile.transform.position)}");
        stone.SetActive(false);
        Level.Frames(100);
        Debug.Log($"stone taken away, two seconds later: rock back at {System.Math.Round(rock.transform.rotation.eulerAngles.z) % 360} degrees");
        Level.Frames(400);
        Debug.Log($"ten seconds after its fall: fragile rock gone {!fragile}");

        // A lever starts a rotating and an orbiting element; each is stopped afterwards.
        GPEBaseMovement wheelMove = Mover("Wheel", new Vector3(80, 1200));
        GPERotateMovement wheel = wheelMove.gameObject.AddComponent<GPERotateMovement>();
        GPERotateMovementData turn = ScriptableObject.CreateInstance<GPERotateMovementData>();
        turn.duration = 0.5f;
        turn.makeStopOnEachLoop = true;
        turn.stopDuration = 0.5f;
        wheel.allData.couples.Add(new GPERotateMovement.GPERotateMovementCouple { data = turn });
        wheelMove.gameObject.SetActive(true);
        GPEAroundTargetMovement orbit = Orbiter(new Vector3(90, 1200), new Vector3(94, 1200), new Vector3(94, 1204), new Vector3(90, 1204), new Vector3(90, 1200));

        GPELever lever = LinksJob.Lever("Lever", new Vector3(85, 1200));
        lever.type = GPELever.LeverType.OneUse;
        GPELinkerMultiReceiver link = Level.Make("Link", Vector3.zero).AddComponent<GPELinkerMultiReceiver>();
        link.AddSenderObject(lever, default);
        link.AddEventReceiver(wheel, default);
        link.AddEventReceiver(orbit, default);
        link.gameObject.SetActive(true);
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(85, 1200));
        Level.Frames(10);
        Debug.Log($"before the lever: wheel {wheel.transform.rotation.eulerAngles.z:0} degrees, orbiter {V(orbit.transform.position)}");
        player.PressUse();
        for (int second = 1; second <= 2; second++)
        {
            Level.Frames(50);
            Debug.Log($"{second} s after the lever: wheel {wheel.transform.rotation.eulerAngles.z:0} degrees, orbiter {V(orbit.transform.position)}");
        }
        link.gameObject.SetActive(false);
        wheel.OnDeactivate(null);
        orbit.OnDeactivate();
        Level.Frames(50);
        Debug.Log($"stopped, a second later: wheel {wheel.transform.rotation.eulerAngles.z:0} degrees, orbiter {V(orbit.transform.position)}");
        IconHandler.iconPaths.AddRange(new[] { "Icons/Wheel", "Icons/Orbiter", "Icons/Lever" });
        Debug.Log($"wheel controller icon {wheel.GetComponent<RenraNixController>().IconPath}, choices {string.Join(", ", wheel.GetComponent<RenraNixController>().GetAllPossibleIcons())}");

        // A bouncer that throws the player away but ignores a crate on another layer.
        GameObject spring = Level.Make("Bouncer", new Vector3(120, 1200));
        Level.Box(spring, 1, 1, true);
        Bouncer bouncer = spring.AddComponent<Bouncer>();
        bouncer.bounceStrength = 10;
        bouncer.bounceDuration = 0.2f;
        bouncer.maxYNormalizedValue = 0.5f;
        bouncer.useLayerMask = true;
        bouncer.mask = 1 << LayerMask.NameToLayer("Player");
        spring.SetActive(true);
        Rigidbody2D playerBody = player.GetComponent<Rigidbody2D>();
        player.gameObject.layer = LayerMask.NameToLayer("Player");
        player.gameObject.AddComponent<GPEBaseMovement>();
        GameObject crateObj = Level.Make("Crate", new Vector3(130, 1200));
        crateObj.layer = LayerMask.NameToLayer("Enemy");
        crateObj.AddComponent<MagicCustomController>();
        Rigidbody2D crate = crateObj.AddComponent<Rigidbody2D>();
        crate.gravityScale = 0;
        Level.Box(crateObj, 1, 1, false);
        crateObj.AddComponent<GPEBaseMovement>();
        crateObj.SetActive(true);
        player.transform.position = new Vector3(119.5f, 1200.6f);
        crate.transform.position = new Vector3(120.4f, 1200.2f);
        Level.Frames(3);
        Debug.Log($"player on the bouncer: velocity {V(playerBody.velocity)}; crate on it from the masked layer: velocity {V(crate.velocity)}");
        Level.Frames(20);
        Debug.Log($"bounce over: player at {V(player.transform.position)}");
    }
}
