/*
 * Runs one arena per room. With automatic launch, it waits for a player to exist and then starts
 * when the player is already in, or later enters, this room; with a custom trigger, a linked
 * activable event starts it. Starting collects the room's enemies, enables the camera frame if
 * configured and runs the launch and updatable actions. OnUpdate stops the arena once the enemy
 * list is empty. Starting and stopping each raise a flag, and while it is up SendEvent hands
 * linked objects an activable or disable event.
 */
using UnityEngine;
using RenraNix;
using RenraNix.Link;
using Magic.RoomEditor;
using Magic.Helpers;
using System.Collections;

public class GpeArena : GPETrigger, ILinkedObject, IOnEnable, IOnDisable, IOnUpdate, IOnMakeMap
{
    /// <summary>
    /// Every setting is read through allData.CurrentData.
    /// </summary>
    public GpeArenaFlagToData allData = new GpeArenaFlagToData();

    [System.Serializable]
    public class GPEArenaCouple : FlagDataCouple<GpeArenaData> { }
    [System.Serializable]
    public class GpeArenaFlagToData : FlagToDataList<GpeArenaData, GPEArenaCouple> { }

    public RoomChangeDetector roomChange;
    private RoomChangeDetector playerRoomChange;

    bool isStarted = false;
    bool needToSendEvent = false;
    bool needToStopEvent = false;
    MagicEvent eventToSend;
    private CameraFrame CameraFrame;
    /// <summary>
    /// These are the enemies found in the room at launch; the arena stops only when this list's
    /// Count reaches zero.
    /// </summary>
    public CheapList<MagicCustomController> list;

    public void Connect(ILinkedObject receiverLinkedObject)
    {
        //Placeholder empty cause action
    }

    public void ReceiveEvent(MagicEvent magicEvent)
    {
        // Start Action
        if (magicEvent.eventName == MagicEventName.activableEvent)
        {
            if (allData.CurrentData.launchType == LaunchArenaType.CustomTrigger)
            {
                LaunchArena();
            }
        }
    }

    public MagicEvent SendEvent()
    {
        // Null is returned outside the window that follows a start or a stop.
        if (!needToSendEvent)
        {
            return null;
        }

        if (eventToSend == null)
        {
            // One event object is created lazily and reused for every send.
            eventToSend = new MagicEvent();
        }
        if (isStarted)
        {
            eventToSend.eventName = MagicEventName.activableEvent;
        }
        else
        {
            eventToSend.eventName = MagicEventName.disableEvent;
        }

        eventToSend.canSendEvent = needToSendEvent;
        // needDesactivated is true only for the disable event sent on stopping.
        eventToSend.needDesactivated = eventToSend.eventName == MagicEventName.disableEvent;

        // needToStopEvent is set on the next frame, and OnUpdate then clears both flags, so the
        // event stays available for at least the frame of the first SendEvent call.
        MagicUtility.RunNextFrame(() => 
        { 
            needToStopEvent = true; 
        });

        return eventToSend;
    }

    public void UseEvent() { }

    public void OnEnableBehavior()
    {
        // Custom-trigger arenas never register for room changes.
        if (allData.CurrentData.launchType == LaunchArenaType.WhenPlayerEnterRoom)
        {
            // A player may not exist yet at enable, so registration waits until GetFirstPlayer
            // returns non-null.
            StartCoroutine(MagicUtility.RunWhenTrue(RegisterToEvent, CheckPlayerNotNull));
        }
    }

    public void OnDisableBehavior()
    {
        // Each enable registers again, so the handler is removed here.
        if (playerRoomChange != null)
        {
            playerRoomChange.OnRoomChanged -= PlayerChangedRoom;
        }
    }

    bool CheckPlayerNotNull()
    {
        return PlayerSpawner.GetFirstPlayer() != null;
    }

    void RegisterToEvent()
    {
        if (playerRoomChange == null)
        {
            playerRoomChange = PlayerSpawner.GetFirstPlayer().roomChange;
        }
        playerRoomChange.OnRoomChanged += PlayerChangedRoom;

        // A player already in this room when registering launches the arena immediately.
        if (playerRoomChange.myRoom == roomChange.myRoom)
        {
            LaunchArena();
        }
    }

    public void LaunchArena()
    {
        // This prevents a relaunch while running; a stopped arena can be launched again.
        if (isStarted)
        {
            return;
        }

        list = SingletonMagic<RegisterControllerHandler>.singleton.GetAllControllerByTypeInRoom("Enemy", roomChange.myRoom);
        // A null list only logs an error and the launch continues, but OnUpdate then never stops
        // the arena because it requires a non-null list.
        if (list == null)
        {
            MagicDebug.DebugLogError("Enemies list is empty !");
        }

        isStarted = true;
        needToSendEvent = true;

        if (allData.CurrentData.cameraLockType == CameraLockType.CustomCameraFrame)
        {
            if (CameraFrame == null)
            {
                // The frame sits on this same object and was sized by OnMakeMap.
                CameraFrame = GetComponent<CameraFrame>();
            }

            if (CameraFrame != null)
            {
                CameraFrame.enabled = true;
            }
        }
        foreach (var item in allData.CurrentData.OnLaunchArena)
        {
            item.Action(this);
        }

        allData.CurrentData.UpdatableGameAction.StartAll(this);
    }

    void StopArena()
    {
        isStarted = false;
        needToSendEvent = true;

        if (allData.CurrentData.cameraLockType == CameraLockType.CustomCameraFrame)
        {
            if (CameraFrame != null)
            {
                CameraFrame.enabled = false;
            }
        }

        foreach (var item in allData.CurrentData.OnStopArena)
        {
            item.Action(this);
        }

        allData.CurrentData.UpdatableGameAction.StopAll(this);
    }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        if (roomChange == null)
        {
            roomChange = controller.GetComponentInChildren<RoomChangeDetector>();
        }
    }

    void PlayerChangedRoom(RoomData newRoom)
    {
        if (newRoom == roomChange.myRoom)
        {
            SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(WaitBeforeLaunchArenaByRoomChange(newRoom));
        }
    }

    IEnumerator WaitBeforeLaunchArenaByRoomChange(RoomData newRoom)
    {
        yield return new WaitForSeconds(0.5f);

        // The player must still be in this room after the wait.
        if (playerRoomChange.myRoom == roomChange.myRoom)
        {
            // The handler unsubscribes only after a launch caused by a room change, so later room
            // entries don't relaunch the arena that way.
            playerRoomChange.OnRoomChanged -= PlayerChangedRoom;
            LaunchArena();
        }
    }

    public void OnUpdate()
    {
        // This closes the send window opened by a start or stop.
        if (needToStopEvent && needToSendEvent)
        {
            needToSendEvent = false;
            needToStopEvent = false;
        }

        if (isStarted && list != null && list.Count == 0)
        {
            // StopArena clears isStarted, so this check is skipped on later frames until the next
            // launch.
            StopArena();
        }
    }

    public void OnMakeMap(RoomData roomData)
    {
        if (allData.CurrentData.cameraLockType != CameraLockType.CustomCameraFrame)
        {
            return;
        }
        if (CameraFrame == null)
        {
            CameraFrame = gameObject.GetComponent<CameraFrame>();
        }
        if (CameraFrame == null)
        {
            CameraFrame = gameObject.AddComponent<CameraFrame>();
        }

        // The frame is centred on the room: a 20×12 map puts it at (10, 6) with size 20×12. Moving
        // CameraFrame.transform moves this arena's own object, since the component lives on it.
        CameraFrame.transform.position = new Vector3(roomData.mapSize.x/2, roomData.mapSize.y/2, 0);
        CameraFrame.width = roomData.mapSize.x;
        CameraFrame.height = roomData.mapSize.y;

        // The frame stays disabled until LaunchArena enables it.
        CameraFrame.enabled = false;
    }
}
