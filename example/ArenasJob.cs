// Arenas: one starts when the player enters its room, closes its door, spawns a brute and locks
// the camera, ends when both enemies are killed, and a reward appears; it does not start again
// when the player comes back. A second one starts on its trigger collider.
using System.Collections.Generic;
using Magic.RoomEditor;
using Magic.Worldmap;
using RenraNix;
using RenraNix.Link;
using UnityEngine;

public static class ArenasJob
{
    public static GpeArenaData Data(LaunchArenaType launch, string name)
    {
        GpeArenaData data = ScriptableObject.CreateInstance<GpeArenaData>();
        data.launchType = launch;
        data.cameraLockType = CameraLockType.CustomCameraFrame;
        data.OnLaunchArena = new List<GameAction> { LogAction.Make(name + " launched") };
        data.OnStopArena = new List<GameAction> { LogAction.Make(name + " stopped") };
        data.UpdatableGameAction = new UpdatableGameActionGroup();
        data.UpdatableGameAction.onStart.Add(LogAction.Make("fight music starts"));
        data.UpdatableGameAction.onStop.Add(LogAction.Make("fight music stops"));
        return data;
    }

    /// <summary>
    /// An arena in a room at the origin, made with its map; it moves to the room's centre.
    /// </summary>
    public static GpeArena Arena(RoomData room, GpeArenaData data)
    {
        GameObject go = Level.Make("Arena", Vector3.zero);
        go.AddComponent<MagicCustomController>();
        go.AddComponent<RoomChangeDetector>();
        GpeArena arena = go.AddComponent<GpeArena>();
        arena.allData.couples.Add(new GpeArena.GPEArenaCouple { data = data });
        WorldMap.MakeMap(room, go);
        go.SetActive(true);
        return arena;
    }

    /// <summary>
    /// An enemy; an inactive one serves as a spawner's prefab.
    /// </summary>
    public static DamageReceiver Enemy(string name, Vector3 position, float life, bool active = true)
    {
        GameObject go = Level.Make(name, position);
        go.AddComponent<MagicCustomController>().controllerType = "Enemy";
        go.AddComponent<ClassicHealthManager>().maxLife = life;
        go.AddComponent<DeathManager>();
        DamageReceiver receiver = go.AddComponent<DamageReceiver>();
        go.SetActive(active);
        return receiver;
    }

    /// <summary>
    /// A spawner of the enemy on its activation event, with a rage watcher under it that sends
    /// once the spawned enemy's life is at or under lifeValue.
    /// </summary>
    public static WaitForHealthAndSendEvent RageSpawner(DamageReceiver prefab, Vector3 position, float lifeValue)
    {
        ObjectSpawnOnTrigger spawner = LinksJob.Spawner(prefab.gameObject, position, 0);
        WaitForHealthAndSendEvent rageWatch = Level.Make("RageWatch", position, spawner.transform).AddComponent<WaitForHealthAndSendEvent>();
        rageWatch.lifeValueTrigger = lifeValue;
        rageWatch.gameObject.SetActive(true);
        return rageWatch;
    }

    /// <summary>
    /// A reward chest that appears, with its camera influence, once no enemy is left.
    /// </summary>
    public static ArenaReward Reward(Vector3 position)
    {
        GameObject chest = Level.Make("RewardChest", position);
        chest.AddComponent<MagicCustomController>();
        chest.AddComponent<DeathManager>();
        ArenaReward reward = chest.AddComponent<ArenaReward>();
        reward.cameraInfluence = Level.Make("CameraInfluence", position, chest.transform);
        WaitForNoEnemiesAndSendEvent clearWatch = Level.Make("ClearWatch", Vector3.zero).AddComponent<WaitForNoEnemiesAndSendEvent>();
        clearWatch.controllerType = "Enemy";
        GPELinker rewardLink = Level.Make("RewardLink", Vector3.zero).AddComponent<GPELinker>();
        rewardLink.AddSenderObject(clearWatch, default);
        rewardLink.AddEventReceiver(LinksJob.Receiver(chest, ActiveGameObjectOnTrigger.ActivationType.Enable), default);
        clearWatch.gameObject.SetActive(true);
        rewardLink.gameObject.SetActive(true);
        return reward;
    }

    public static void Run()
    {
        RoomData room = new RoomData { name = "ArenaRoom", origin = new Vector2Int(0, 0), mapSize = new Vector2Int(30, 12) };
        GpeArena arena = Arena(room, Data(LaunchArenaType.WhenPlayerEnterRoom, "arena"));
        CameraFrame frame = arena.GetComponent<CameraFrame>();
        Debug.Log($"map made: arena at {arena.transform.position}, camera frame {frame.width}x{frame.height}, enabled {frame.enabled}");
        DamageReceiver grunt = Enemy("Grunt", new Vector3(10, 3), 1);

        DoorArena door = DoorsJob.Door<DoorArena>("ArenaDoor", new Vector3(0, 1), 0, DoorsJob.Data(null, TileType.SPECIAL_GROUND));
        door.height = 3;
        door.gameObject.SetActive(true);
        GPELinkerMultiReceiver arenaLink = Level.Make("ArenaLink", Vector3.zero).AddComponent<GPELinkerMultiReceiver>();
        arenaLink.AddSenderObject(arena, default);
        arenaLink.AddEventReceiver(door, default);

        // The brute, spawned when the arena starts, rages under half life; the reward chest
        // appears when no enemy is left.
        GameObject rage = Level.Make("RageAura", new Vector3(20, 3));
        WaitForHealthAndSendEvent rageWatch = RageSpawner(Enemy("Brute", Vector3.zero, 2, false), new Vector3(20, 3), 1);
        arenaLink.AddEventReceiver(rageWatch.GetComponentInParent<ObjectSpawnOnTrigger>(), default);
        arenaLink.gameObject.SetActive(true);
        GPELinker rageLink = Level.Make("RageLink", Vector3.zero).AddComponent<GPELinker>();
        rageLink.AddSenderObject(rageWatch, default);
        rageLink.AddEventReceiver(LinksJob.Receiver(rage, ActiveGameObjectOnTrigger.ActivationType.Enable), default);

        rageLink.gameObject.SetActive(true);
        ArenaReward reward = Reward(new Vector3(15, 1));
        GameObject chest = reward.gameObject;
        Level.Frames(1);

        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(-5, 3));
        FightCollider sword = Level.Make("Sword", new Vector3(5, 3), player.transform).AddComponent<FightCollider>();
        void State(string when) => Debug.Log($"{when}:\n  door open {door.IsDoorOpen}, camera frame enabled {frame.enabled}, enemies left {arena.list?.Count.ToString() ?? "-"}, rage {rage.activeSelf}, chest {chest.activeSelf}, camera influence {reward.cameraInfluence.activeSelf}");
        Level.Frames(5);
        State("player outside the room");
        player.transform.position = new Vector3(5, 3);
        Level.Frames(30);
        State("player entered the room");
        DamageReceiver brute = rageWatch.toListen.GetComponent<DamageReceiver>();
        grunt.ReceiveHit(sword);
        Level.Frames(3);
        State("grunt killed");
        brute.ReceiveHit(sword);
        Level.Frames(3);
        State("brute hit once");
        brute.ReceiveHit(sword);
        Level.Frames(3);
        State("brute killed");
        player.transform.position = new Vector3(-5, 3);
        Level.Frames(3);
        player.transform.position = new Vector3(5, 3);
        Level.Frames(30);
        State("player entered the room again");

        // A second arena, started by its trigger collider at the entrance of its room.
        RoomData tower = new RoomData { name = "Tower", origin = new Vector2Int(0, 0), mapSize = new Vector2Int(40, 40) };
        WorldMap.Rooms.Remove(room);
        GpeArena towerArena = Arena(tower, Data(LaunchArenaType.CustomTrigger, "tower arena"));
        Enemy("Sentry", new Vector3(35, 30), 1);
        GameObject entrance = Level.Make("TowerEntrance", new Vector3(30, 20));
        Level.Box(entrance, 2, 2, true);
        entrance.AddComponent<GPEArenaTriggerCollider>().arenaManager = towerArena;
        entrance.SetActive(true);
        Level.Frames(2);
        player.transform.position = new Vector3(30, 20);
        Level.Frames(2);
        Debug.Log($"player at the tower entrance: tower arena enemies {towerArena.list?.Count}, camera frame enabled {towerArena.GetComponent<CameraFrame>().enabled}");
    }
}
