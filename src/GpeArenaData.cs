/*
 * Per-flag arena settings: camera lock mode, launch type (automatic by default), launch and stop
 * actions, and updatable actions.
 */
using System.Collections.Generic;
using UnityEngine;

public class GpeArenaData : GameData
{
    public CameraLockType cameraLockType;
    public LaunchArenaType launchType = LaunchArenaType.WhenPlayerEnterRoom;

    public List<GameAction> OnLaunchArena;
    public List<GameAction> OnStopArena;

    public UpdatableGameActionGroup UpdatableGameAction;

}
