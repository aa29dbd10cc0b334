/*
 * Sets the quick-respawn point to the calling object's position plus positionOffset, or turns
 * quick respawn off when setFastRespawnActive is false.
 */
using Magic;
using RenraNix;
using UnityEngine;

public class FastRespawnPointAction : GameAction
{
    public Vector2 positionOffset;
    public bool setFastRespawnActive = true;

    public override void Action(MonoBehaviour actionCaller)
    {
        if (setFastRespawnActive)
            FastRespawnManager.singleton.SetNewRespawnTarget((Vector2)actionCaller.transform.position + positionOffset);
        else
            FastRespawnManager.singleton.DisableFastRespawn();
    }
}
