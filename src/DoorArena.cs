/*
 * Arena door that starts open and is closed and reopened by linked events. Besides the base door
 * behaviour, it drives a Visual Effect for the barrier. On closing, it starts a sound action group
 * and stops it after a delay scaled by the door height. Its tile positions come from the height
 * and the door's orientation.
 */
using RenraNix.Link;
using Magic.Helpers;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;

public class DoorArena : BaseDoor, ILinkedObject, IOnStart
{
    public float height = 6;

    public VisualEffect vfxDoor;
    public bool closedAtLevelStart = false;
    public float offsetTimerForHeight = 0.05f;

    [BoxGroup("VFX")]
    public string openDoorVfxEventName = "DoorOpen";
    [BoxGroup("VFX")]
    [TableColumnWidth(100)] public float timerBeforeEffectiveDeloadVfxDoor = 2;
    [BoxGroup("VFX")]
    public string heightDoorVfxEventName = "DoorHeight";

    [BoxGroup("Sound")]
    public UpdatableGameActionGroup updatableActionOnOpeningDoor;
    [BoxGroup("Sound")]
    public float offsetEndDoorTimerForSound;

    // VFX
    bool firstOpen = false;

    #region Mono Behaviour LifeCycle
    public override void Awake()
    {
        base.Awake();
        // Arena doors start in the open state whatever the base Awake set.
        doorState = DoorState.Opened;
    }

    public override void OnEnable()
    {
        // This makes the next OpenDoor call after enabling only hide the effect object, instead of
        // playing an open or close effect.
        firstOpen = true;
        base.OnEnable();

        if (vfxDoor)
        {
            vfxDoor.SetFloat(heightDoorVfxEventName, height);
        }      
    }

    #endregion

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
    }

    public override void ReceiveEvent(MagicEvent magicEvent)
    {
        // The mapping is inverted: an activable event closes the door with OpenDoor(false), and a
        // disable event opens it.
        if (magicEvent.eventName == MagicEventName.activableEvent)
        {
            OpenDoor(false);
        }
        if (magicEvent.eventName == MagicEventName.disableEvent)
        {
            OpenDoor(true);
        }
    }

    public override void OpenDoor(bool openDoor, float openDir = 0f, bool forceCheck = false)
    {
        base.OpenDoor(openDoor, openDir);
        if (vfxDoor)
        {
            if (firstOpen)
            {
                firstOpen = false;
                // The first call only hides the effect, so a door enabled in its open state shows
                // no barrier.
                vfxDoor.gameObject.SetActive(false);
            }
            else
            {
                if (openDoor)
                {
                    // On opening, the open event plays at once and the effect object is
                    // deactivated timerBeforeEffectiveDeloadVfxDoor seconds later (2 by default),
                    // so the effect has time to play first.
                    MagicUtility.RunAfter(EffectiveDisableDoor, timerBeforeEffectiveDeloadVfxDoor);

                    vfxDoor.SendEvent(openDoorVfxEventName);
                }
                else
                {
                    vfxDoor.gameObject.SetActive(true);
                }
            }
        }

        // Sound runs only when closing. It stops after offsetTimerForHeight × height +
        // offsetEndDoorTimerForSound; with the defaults that is 0.05 × 6 + 0 = 0.3 seconds.
        if (updatableActionOnOpeningDoor != null && !openDoor)
        {
            updatableActionOnOpeningDoor.StartAll(this);
            Invoke(nameof(StopDoorOpening), offsetTimerForHeight * height + offsetEndDoorTimerForSound);
        }
    }

    void EffectiveDisableDoor()
    {
        // A door closed again meanwhile keeps its barrier effect.
        if (IsDoorOpen)
            vfxDoor.gameObject.SetActive(false);
    }

    void StopDoorOpening()
    {
        updatableActionOnOpeningDoor.StopAll(this);
    }

    protected override void InterractWithDoor(int animtrigg, float openDir)
    {
        base.InterractWithDoor(animtrigg, openDir);

        if (vfxDoor)
        {
            // The effect plays when closing and stops for any other trigger.
            if (animtrigg == closeAnimIndex)
            {
                vfxDoor.Play();
            }
            else
            {
                vfxDoor.Stop();
            }
        }
    }

    protected override void GetAllDoorTilesPos()
    {
        allDoorTile = new List<Vector3>();

        // Get all door tile
        int doorHeight = height % 1 == 0 ? Mathf.RoundToInt(height) : Mathf.FloorToInt(height + 1);
        // The tile count is the height rounded up: a height of 6 gives 6 tiles and a height of 6.2
        // gives 7.
        for (int i = 0; i < doorHeight; i++)
        {
            if (isVerticalDoor)
            {
                allDoorTile.Add(new Vector3(transform.position.x, transform.position.y + i, 0));
            }
            else
            {
                if (horizontalDoorDirection == EHozizontalDoorDirection.RIGHT)
                {
                    allDoorTile.Add(new Vector3(transform.position.x + i, transform.position.y, 0));
                }
                else
                {
                    // Leftward tiles get an extra 0.01 offset, so tile 0 lies at x − 0.01 rather
                    // than on the door's own x.
                    allDoorTile.Add(new Vector3(transform.position.x - (i + 0.01f), transform.position.y, 0));
                }

            }
        }

        EffectiveFillSavedTiles();
    }


    public override MagicEvent SendEvent()
    {
        return null;
    }

    public void OnStart()
    {
    }

    /// <summary>
    /// Fits the box collider to the height: a y offset of height/2 with a size of height spans
    /// local y from 0 to height. The VFX height is set through the literal "DoorHeight" name rather
    /// than heightDoorVfxEventName.
    /// </summary>
    void AutoUpdateHeight()
    {
        doorCollider.offset = new Vector2(doorCollider.offset.x, height / 2);

        Vector2 colliderBaseSize = (doorCollider as BoxCollider2D).size;
        (doorCollider as BoxCollider2D).size = new Vector2(colliderBaseSize.x, height);

        if (vfxDoor)
        {
            vfxDoor.SetFloat("DoorHeight", height);
        }
    }
}
