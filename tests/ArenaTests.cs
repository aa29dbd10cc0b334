/*
 * xUnit tests that build small arena scenes through the ArenasJob, DoorsJob and Level helpers, run
 * them with Level.Frames and check how arenas, their linked doors, rage spawners and rewards
 * respond to where the player stands, to events and to hits. Dispose clears the level after each
 * test. xUnit makes a fresh instance for every test and disposes it, so no objects carry over from
 * one test to the next.
 */
using Magic.RoomEditor;
using RenraNix.Link;
using UnityEngine;
using Xunit;

public class ArenaTests : System.IDisposable
{
    public void Dispose() => Level.Clear();

    /// <summary>
    /// Room at origin (0, 0) with a map size of 20 by 10. The assertions below treat the player at
    /// x -5 as outside it and at x 5 as inside.
    /// </summary>
    static RoomData Room() => new RoomData { name = "Room", origin = new Vector2Int(0, 0), mapSize = new Vector2Int(20, 10) };

    [Fact]
    public void ArenaStartsOnRoomEntryAndOpensItsDoorWhenEnemiesAreDead()
    {
        GpeArena arena = ArenasJob.Arena(Room(), ArenasJob.Data(LaunchArenaType.WhenPlayerEnterRoom, "arena"));
        DamageReceiver enemy = ArenasJob.Enemy("Enemy", new Vector3(10, 3), 1);
        DoorArena door = DoorsJob.Door<DoorArena>("Door", new Vector3(1, 1), 0, DoorsJob.Data(null, TileType.GROUND));
        door.gameObject.SetActive(true);
        // The arena becomes the link's sender and the door its receiver. The link object is
        // activated only after both ends are added.
        GPELinker link = Level.Make("Link", Vector3.zero).AddComponent<GPELinker>();
        link.AddSenderObject(arena, default);
        link.AddEventReceiver(door, default);
        link.gameObject.SetActive(true);
        Level.Frames(1);
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(-5, 3));
        Level.Frames(3);
        Assert.True(door.IsDoorOpen);
        // A 10-frame visit followed by leaving must not close the door, even 40 frames later.
        player.transform.position = new Vector3(5, 3);
        Level.Frames(10);
        player.transform.position = new Vector3(-5, 3);
        Level.Frames(40);
        Assert.True(door.IsDoorOpen);

        // Staying 30 frames must shut the door. One hit on the enemy must then reopen it within 2
        // frames.
        player.transform.position = new Vector3(5, 3);
        Level.Frames(30);
        Assert.False(door.IsDoorOpen);
        enemy.ReceiveHit(Level.Make("Sword", Vector3.zero).AddComponent<FightCollider>());
        Level.Frames(2);
        Assert.True(door.IsDoorOpen);
    }

    [Fact]
    public void CustomTriggerArenaIgnoresRoomEntryAndStartsOnActivation()
    {
        GpeArena arena = ArenasJob.Arena(Room(), ArenasJob.Data(LaunchArenaType.CustomTrigger, "arena"));
        ArenasJob.Enemy("Enemy", new Vector3(10, 3), 1);
        Level.Frames(1);
        Level.Player<UserControllableSimple>("Player", new Vector3(5, 3));
        Level.Frames(30);
        // Thirty frames with the player inside the room raise no event for a CustomTrigger arena.
        Assert.Null(arena.SendEvent());

        // The activation event starts the arena at once, with no frames run, and leaves exactly
        // one entry in list.
        arena.ReceiveEvent(new MagicEvent { eventName = MagicEventName.activableEvent });

        Assert.Equal(MagicEventName.activableEvent, arena.SendEvent().eventName);
        Assert.Single(arena.list);
    }

    [Fact]
    public void SpawnedEnemyIsWatchedUntilItsLifeFallsToTheTriggerValue()
    {
        WaitForHealthAndSendEvent rageWatch = ArenasJob.RageSpawner(ArenasJob.Enemy("Brute", Vector3.zero, 3, false), new Vector3(0, 50), 1);
        Level.Frames(1);
        Assert.Null(rageWatch.SendEvent());

        // Activating the spawner and running 5 frames gives toListen the spawned enemy.
        rageWatch.GetComponentInParent<ObjectSpawnOnTrigger>().ReceiveEvent(new MagicEvent { eventName = MagicEventName.activableEvent });
        Level.Frames(5);
        DamageReceiver brute = rageWatch.toListen.GetComponent<DamageReceiver>();
        FightCollider sword = Level.Make("Sword", Vector3.zero).AddComponent<FightCollider>();
        brute.ReceiveHit(sword);
        // The first hit must leave the event unsent; only the second hit may fire it.
        Assert.Null(rageWatch.SendEvent());
        brute.ReceiveHit(sword);

        Assert.Equal(MagicEventName.activableEvent, rageWatch.SendEvent()?.eventName);
        Object.Destroy(brute.gameObject);
    }

    [Fact]
    public void RewardAppearsOnceNoEnemyIsLeft()
    {
        DamageReceiver enemy = ArenasJob.Enemy("Enemy", new Vector3(0, 60), 1);
        ArenaReward reward = ArenasJob.Reward(new Vector3(5, 60));
        Level.Frames(3);
        // While the enemy lives the reward stays inactive. After the killing hit, both the reward
        // and its camera influence object must be active.
        Assert.False(reward.gameObject.activeSelf);

        enemy.ReceiveHit(Level.Make("Sword", Vector3.zero).AddComponent<FightCollider>());
        Level.Frames(2);

        Assert.True(reward.gameObject.activeSelf && reward.cameraInfluence.activeSelf);
    }
}
