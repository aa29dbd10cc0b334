// Doors: a lever opens a door whose data its flags chose, a destroyable door breaks after three
// hits, a weapon door ignores the wrong weapon, and an arena door closes and opens on its events.
using System.Collections.Generic;
using System.Linq;
using Magic.RoomEditor;
using Magic.Worldmap;
using RenraNix;
using RenraNix.Link;
using UnityEngine;
using UnityEngine.VFX;

/// <summary>
/// Shared helpers for building doors in a single shared room, plus a run that checks a lever-opened
/// gate, a destroyable floor, a weapon-filtered vault and an arena door by printing their open
/// state, collider and ground tiles.
/// </summary>
public static class DoorsJob
{
    /// <summary>
    /// The room every door built here sits in. It is created on the first Door call and kept across
    /// runs, so Tiles reads cells from it and must only be called after at least one Door.
    /// </summary>
    static RoomData room;

    /// <summary>
    /// A door of the doors room, with a room detector, tiles, animator and a blocking collider.
    /// </summary>
    public static T Door<T>(string name, Vector3 position, float angle, params BaseDoor.BaseDoorCouple[] couples) where T : BaseDoor
    {
        // Build the room once; later doors reuse the same RoomData object.
        room = room ?? new RoomData { name = "DoorRoom", origin = new Vector2Int(0, 100), mapSize = new Vector2Int(60, 20) };
        // WorldMap.Rooms may have been emptied since the room was made, for example by
        // Level.Clear. The room is re-added in that case, and the Contains check keeps repeated
        // Door calls from adding it twice.
        if (!WorldMap.Rooms.Contains(room))
            WorldMap.Rooms.Add(room);
        // Level.Make returns an inactive object, so the door is handed back asleep: callers set
        // their fields and then call SetActive(true), as Run and ArenasJob do.
        GameObject go = Level.Make(name, position);
        // Rotation is around z only. An angle of 0 keeps the door vertical, while 270 lays it flat
        // so its tiles run along x.
        go.transform.rotation = Quaternion.Euler(0, 0, angle);
        go.AddComponent<MagicCustomController>();
        go.AddComponent<RoomChangeDetector>();
        go.AddComponent<ChangeTileTypeBehavior>();
        go.AddComponent<Animator>();
        go.AddComponent<ControllerAnimation>();
        T door = go.AddComponent<T>();
        // A solid 1 by 5 collider that blocks movement while the door is closed; Print reports
        // whether it is enabled.
        door.doorCollider = Level.Box(go, 1, 5, false);
        // Couples are appended in the order given.
        door.allData.couples.AddRange(couples);
        return door;
    }

    /// <summary>
    /// Builds one flag/data couple. A null flag name gives a couple with no flag; any other name
    /// gives a new Flag object with that name. Calling with no actions after the tile gives an
    /// empty open-action list.
    /// </summary>
    public static BaseDoor.BaseDoorCouple Data(string flag, TileType tile, params GameAction[] onOpen)
    {
        BaseDoorData data = ScriptableObject.CreateInstance<BaseDoorData>();
        data.tileTypeToAdd = tile;
        data.OpenDoorsAction = onOpen.ToList();
        // Each call makes its own Flag instance, separate from any other Flag with the same name.
        Flag f = flag == null ? null : ScriptableObject.CreateInstance<Flag>();
        // Unity's bool conversion of an Object, so a null flag skips the naming.
        if (f)
            f.name = flag;
        return new BaseDoor.BaseDoorCouple { flag = f, data = data };
    }

    /// <summary>
    /// Reads count ground tiles starting at from and moving by step each time, joined by spaces.
    /// For example, from (10,101) with step up and count 5 samples the cells at y 101, 102, 103,
    /// 104 and 105.
    /// </summary>
    public static string Tiles(Vector3 from, Vector3 step, int count)
    {
        return string.Join(" ", Enumerable.Range(0, count).Select(i => room.GetGroundTileAtCoords(room.WorldToCell(from + step * i)).type));
    }

    /// <summary>
    /// One status line per door: open state, whether the blocking collider is on, and the tiles
    /// under it.
    /// </summary>
    static void Print(BaseDoor door, string tiles)
    {
        Debug.Log($"  {door.name}: open {door.IsDoorOpen}, blocking {door.doorCollider.enabled}, tiles {tiles}");
    }

    public static void Run()
    {
        // A vertical door opened by a lever; its flags chose the data laying GROUND tiles.
        BaseDoor gate = Door<BaseDoor>("FloodGate", new Vector3(10, 101), 0,
            Data(null, TileType.SPECIAL_GROUND, LogAction.Make("dry gate opens")),
            Data("Flooded", TileType.GROUND, LogAction.Make("flooded gate opens")));
        // A flag list handed to the gate's data selection, applied while the gate is still
        // inactive.
        Flag flooded = ScriptableObject.CreateInstance<Flag>();
        flooded.name = "Flooded";
        gate.allData.RefreshCurrentDataFromFlags(new List<Flag> { flooded });
        // The barrier is a child of the gate at the same spot, activated on its own so the logs
        // can show it being switched off when the gate opens.
        GameObject barrier = Level.Make("Barrier", new Vector3(10, 101), gate.transform);
        barrier.SetActive(true);
        gate.toDisableOnDoorOpen = new[] { barrier };
        // Woken only after its data, flags and disable list are in place.
        gate.gameObject.SetActive(true);
        // The player stands on the lever, inside its 2 by 2 use zone.
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(2, 101));

        GPELever lever = LinksJob.Lever("GateLever", new Vector3(2, 101));
        GPELinker link = Level.Make("GateLink", Vector3.zero).AddComponent<GPELinker>();
        link.AddSenderObject(lever, default);
        link.AddEventReceiver(gate, default);
        // The linker is activated last, once both sender and receiver are attached.
        link.gameObject.SetActive(true);
        // Lets the newly activated objects run a couple of frames before the first state is
        // printed.
        Level.Frames(2);
        // A local function, so the tiles are read again at each print instead of once.
        string gateTiles() => Tiles(new Vector3(10, 101), Vector3.up, 5);
        Debug.Log("flag Flooded set, gate closed:");
        Print(gate, gateTiles());
        Debug.Log($"  barrier active {barrier.activeSelf}");
        // Uses the lever the player is standing in; two frames then pass before the result is
        // read.
        player.PressUse();
        Level.Frames(2);
        Debug.Log("lever used:");
        Print(gate, gateTiles());
        Debug.Log($"  barrier active {barrier.activeSelf}");

        // A horizontal destroyable door (rotated 270: tiles run right) with three hit points.
        DestroyableDoorBehavior wall = Door<DestroyableDoorBehavior>("CrackedFloor", new Vector3(20, 104), 270, Data(null, TileType.SPECIAL_GROUND));
        // Three hit points, so the loop's three sword hits run life from 3 down to 0 when each hit
        // costs one.
        wall.gameObject.AddComponent<ClassicHealthManager>().maxLife = 3;
        // The hurtbox is a child object at the door's position and takes the hits on the door's
        // behalf.
        DamageReceiver wallHurtbox = Level.Make("Hurtbox", new Vector3(20, 104), wall.transform).AddComponent<DamageReceiver>();
        wallHurtbox.gameObject.SetActive(true);
        wall.gameObject.SetActive(true);
        // The sword is never activated; it only serves as the hit source passed straight to
        // ReceiveHit, so no physics contact is involved.
        FightCollider sword = Level.Make("Sword", new Vector3(18, 104)).AddComponent<FightCollider>();
        // Tiles are stepped along x because the door was rotated by 270.
        string wallTiles() => Tiles(new Vector3(20, 104), new Vector3(1, 0), 5);
        Print(wall, wallTiles());
        for (int hit = 1; hit <= 3; hit++)
        {
            wallHurtbox.ReceiveHit(sword);
            Debug.Log($"sword hit {hit}: life {wall.GetComponent<ClassicHealthManager>().CurrentLife}");
            Print(wall, wallTiles());
        }
        // Shows whether the hurtbox is still active after the last hit.
        Debug.Log($"  hurtbox active {wallHurtbox.gameObject.activeSelf}");

        // A weapon door that only explosives open: a laser hit is ignored.
        WeaponDoorBehavior vault = Door<WeaponDoorBehavior>("VaultDoor", new Vector3(30, 101), 0, Data(null, TileType.SPECIAL_GROUND));
        DamageReceiver vaultHurtbox = Level.Make("Hurtbox", new Vector3(30, 101), vault.transform).AddComponent<DamageReceiver>();
        // Only explosive weapons are accepted by this hurtbox; the door is tied to it through
        // damageReceiver.
        vaultHurtbox.receivableWeapons = WeaponType.ExplosifWeapon;
        vault.damageReceiver = vaultHurtbox;
        vaultHurtbox.gameObject.SetActive(true);
        vault.gameObject.SetActive(true);
        FightCollider laser = Level.Make("Laser", new Vector3(33, 101)).AddComponent<FightCollider>();
        laser.weaponType = WeaponType.LaserWeapon;
        FightCollider bomb = Level.Make("Bomb", new Vector3(33, 101)).AddComponent<FightCollider>();
        bomb.weaponType = WeaponType.ExplosifWeapon;
        // ReceiveHit's return value is printed as whether the hit was taken. The laser comes
        // first, then the bomb, so the tiles can be compared after each.
        Debug.Log($"laser hit taken {vaultHurtbox.ReceiveHit(laser)}:");
        Print(vault, Tiles(new Vector3(30, 101), Vector3.up, 5));
        Debug.Log($"bomb hit taken {vaultHurtbox.ReceiveHit(bomb)}:");
        Print(vault, Tiles(new Vector3(30, 101), Vector3.up, 5));

        // An arena door: open at the start, closed by an activation event, opened by a disable event.
        DoorArena arenaDoor = Door<DoorArena>("ArenaDoor", new Vector3(40, 101), 0, Data(null, TileType.SPECIAL_GROUND));
        // The height matches the four tiles that arenaTiles samples.
        arenaDoor.height = 4;
        // The barrier effect's "DoorHeight" float is printed next to its shown and playing state.
        arenaDoor.vfxDoor = Level.Make("Barrier", new Vector3(40, 101), arenaDoor.transform).AddComponent<VisualEffect>();
        arenaDoor.vfxDoor.gameObject.SetActive(true);
        arenaDoor.gameObject.SetActive(true);
        Level.Frames(1);
        string arenaTiles() => Tiles(new Vector3(40, 101), Vector3.up, 4);
        void PrintArena() => Debug.Log($"  barrier effect shown {arenaDoor.vfxDoor.gameObject.activeSelf}, playing {arenaDoor.vfxDoor.playing}, height {arenaDoor.vfxDoor.GetFloat("DoorHeight")}");
        Debug.Log("arena door at the start:");
        Print(arenaDoor, arenaTiles());
        PrintArena();
        // Events are sent straight to the door with no linker, first to close it.
        arenaDoor.ReceiveEvent(new MagicEvent { eventName = MagicEventName.activableEvent, canSendEvent = true });
        Debug.Log("arena started (activation event):");
        Print(arenaDoor, arenaTiles());
        PrintArena();
        // The disable event opens it again; the wait that follows lets the opening run before the
        // final print.
        arenaDoor.ReceiveEvent(new MagicEvent { eventName = MagicEventName.disableEvent, canSendEvent = true });
        Level.Frames(110);
        Debug.Log("arena done (disable event), two seconds later:");
        Print(arenaDoor, arenaTiles());
        PrintArena();
    }
}
