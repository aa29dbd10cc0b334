/*
 * Lists the ways a map can lock the camera and the ways an arena can start.
 */
using UnityEngine;

public enum CameraLockType
{
    AutoLockCamera,
    CustomCameraFrame
}

public enum LaunchArenaType
{
    WhenPlayerEnterRoom,
    CustomTrigger
}
