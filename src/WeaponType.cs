/*
 * Weapon kinds as bit flags that can be combined, with All setting every bit and None equal to
 * zero.
 */
using Magic.Gameplay;
using RenraNix.Povs;
using UnityEngine;

[System.Flags]
public enum WeaponType
{
    ExplosifWeapon = 1,
    LaserWeapon = 2,
    BulletProjecile = 4,
    FireWeapon = 8,
    All = ~0,
    None = 0,
}
