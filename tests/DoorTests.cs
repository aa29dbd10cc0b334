/*
 * Checks that doors open in two ways. A base door opens on a linked activable event. Weapon and
 * destroyable doors open when their damage receivers accept a hit. Each test builds doors through
 * DoorsJob, activates them, and reads IsDoorOpen, the door collider and the tile name
 * DoorsJob.Tiles returns above the door. xUnit disposes each test instance, so Level.Clear runs
 * after every fact.
 */
using Magic.RoomEditor;
using RenraNix.Link;
using UnityEngine;
using Xunit;

public class DoorTests : System.IDisposable
{
    public void Dispose() => Level.Clear();

    [Fact]
    public void LinkedEventOpensDoorAndTakesItsTilesAway()
    {
        BaseDoor door = DoorsJob.Door<BaseDoor>("Door", new Vector3(50, 101), 0, DoorsJob.Data(null, TileType.SPECIAL_GROUND));
        door.gameObject.SetActive(true);
        // After one frame, the tile probed at y 105 must show SPECIAL_GROUND, the type the door
        // was built with.
        Level.Frames(1);
        Assert.Equal("SPECIAL_GROUND", DoorsJob.Tiles(new Vector3(50, 105), Vector3.up, 1));

        // The activable event must open the door, disable its collider and clear the tile to NONE
        // within this call, with no frame stepped in between.
        door.ReceiveEvent(new MagicEvent { eventName = MagicEventName.activableEvent });

        Assert.True(door.IsDoorOpen);
        Assert.False(door.doorCollider.enabled);
        Assert.Equal("NONE", DoorsJob.Tiles(new Vector3(50, 105), Vector3.up, 1));
    }

    [Fact]
    public void HitDoorsOpenOnlyForTheirWeaponOrTheirLastHitPoint()
    {
        WeaponDoorBehavior vault = DoorsJob.Door<WeaponDoorBehavior>("Vault", new Vector3(52, 101), 0, DoorsJob.Data(null, TileType.GROUND));
        vault.damageReceiver = Level.Make("Hurtbox", Vector3.zero, vault.transform).AddComponent<DamageReceiver>();
        vault.damageReceiver.receivableWeapons = WeaponType.FireWeapon;
        vault.damageReceiver.gameObject.SetActive(true);
        DestroyableDoorBehavior wall = DoorsJob.Door<DestroyableDoorBehavior>("Wall", new Vector3(54, 101), 0, DoorsJob.Data(null, TileType.GROUND));
        // The vault's hurtbox accepts only FireWeapon. The wall has no weapon filter here, but it
        // has a ClassicHealthManager with maxLife 2.
        wall.gameObject.AddComponent<ClassicHealthManager>().maxLife = 2;
        Level.Make("Hurtbox", Vector3.zero, wall.transform).AddComponent<DamageReceiver>().gameObject.SetActive(true);
        vault.gameObject.SetActive(true);
        wall.gameObject.SetActive(true);
        FightCollider laser = Level.Make("Laser", Vector3.zero).AddComponent<FightCollider>();
        laser.weaponType = WeaponType.LaserWeapon | WeaponType.BulletProjecile;

        // Laser and bullet flags lack FireWeapon, so the vault refuses the hit. The wall's single
        // hit is not enough to open it.
        Assert.False(vault.damageReceiver.ReceiveHit(laser));
        wall.damageReceiver.ReceiveHit(laser);
        Assert.False(vault.IsDoorOpen || wall.IsDoorOpen);

        // With FireWeapon added, the vault accepts the hit. The wall opens on its second hit.
        laser.weaponType |= WeaponType.FireWeapon;
        vault.damageReceiver.ReceiveHit(laser);
        wall.damageReceiver.ReceiveHit(laser);
        Assert.True(vault.IsDoorOpen && wall.IsDoorOpen);
    }
}
