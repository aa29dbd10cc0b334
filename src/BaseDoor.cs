/*
 * Keeps a door's open or closed state in doorState (-1 closed, otherwise the open direction). Each
 * change through OpenDoor swaps the floor tiles under the door's five-cell span, fires the open or
 * close animation, toggles listed objects and enables the blocking collider only while closed.
 * Awake reads the orientation from the z rotation. OnEnable needs that orientation to build the
 * tile positions, then replays the stored state with a forced check. OnDisable takes the door's
 * tiles out again. Linked objects can open the door by sending an activable event to ReceiveEvent,
 * and each opening also runs the current flag data's OpenDoorsAction.
 */
using RenraNix;
using RenraNix.Link;
using Magic.RoomEditor;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for doors that open by checking an condition to open the door
/// </summary>
public class BaseDoor : GPETrigger, ILinkedObject
{
    /// <summary>
    /// Flag-selected door settings; CurrentData supplies the tile type laid while closed and the
    /// actions run on opening.
    /// </summary>
    public BaseDoorFlagToData allData = new BaseDoorFlagToData();
    public ControllerAnimation animator;
    public Collider2D doorCollider;
    [Tooltip("Behavior need to remove ground tile when door Open")]
    public ChangeTileTypeBehavior changeTiles;
    public RoomChangeDetector room;
    public Sprite openDoorSprite;
    public SpriteRenderer spriteRenderer;
    public GameObject[] toDisableOnDoorOpen;

    private MagicEvent eventToSend;

    /// <summary>
    /// Ground tile types found under each door cell, by the same index as allDoorTile; filled only
    /// when room is set and written back when the door opens.
    /// </summary>
    protected List<TileType> savedTiles = new List<TileType>();
    protected const string OpenTrigger = "Open";
    protected const string CloseTrigger = "Close";
    protected const string OpenDirection = "OpenDirection";

    protected enum EHozizontalDoorDirection
    {
        LEFT,
        RIGHT
    }

    protected bool isVerticalDoor = true;
    protected EHozizontalDoorDirection horizontalDoorDirection = EHozizontalDoorDirection.RIGHT;
    /// <summary>
    /// -1 means closed; otherwise the open direction cast to int, so 0.7 is stored as 0 and
    /// IsDoorOpen is true either way.
    /// </summary>
    protected int doorState = -1;
    public bool IsDoorOpen => doorState != -1;

    protected int doorInterractFrom;

    protected int closeAnimIndex = Animator.StringToHash(CloseTrigger);
    protected int openAnimIndex = Animator.StringToHash(OpenTrigger);

    protected List<Vector3> allDoorTile;

    public virtual void Awake()
    {
        CheckIsVerticalOrHorizontal();
    }

    public virtual void Start()
    {
        eventToSend = new MagicEvent();

        openAnimIndex = Animator.StringToHash(OpenTrigger);
        closeAnimIndex = Animator.StringToHash(CloseTrigger);
    }

    public virtual void OnEnable()
    {
        // Runs before the tile positions are gathered, since gathering saves the tiles read from
        // room.myRoom.
        room.DoCheck(controller.transform.position);
        GetAllDoorTilesPos();
        // The forced check re-applies the stored state, so a door opened before being disabled
        // comes back open with its floor restored.
        ResetDoorToLastState();
        CheckToDisableElements();
        UpdateCollider();
    }

    public virtual void OnDisable()
    {
        // Takes the door's tiles out so a disabled door leaves none behind; with a room, the saved
        // tiles are put back.
        RemoveGroundTile();
    }

    protected override void LinkAllDependencies()
    {
        // changeTiles and animator are always re-fetched from the controller's children, while
        // room is kept when already assigned.
        changeTiles = controller.GetComponentInChildren<ChangeTileTypeBehavior>();

        if (room == null)
        {
            room = controller.GetComponentInChildren<RoomChangeDetector>();
        }

        animator = controller.GetComponentInChildren<ControllerAnimation>();
    }

    public void ResetDoorToLastState()
    {
        if (doorState == -1)
            OpenDoor(false, 0, true);

        else
            OpenDoor(true, doorState, true);
    }

    /// <summary>
    /// Open / Close door with interraction request
    /// </summary>
    public virtual void OpenDoor(bool openDoor, float openDir = 0, bool forceCheck = false)
    {
        // Without forceCheck a request matching the current state does nothing, e.g.
        // OpenDoor(true, 1) on an already open door keeps its old direction and skips the actions.
        if (!forceCheck && IsDoorOpen == openDoor) { return; }
        doorState = openDoor ? (int)openDir : -1;
        if (openDoor)
        {
            RemoveGroundTile();
            InterractWithDoor(openAnimIndex, openDir);
            allData.CurrentData.OpenDoorsAction?.Execute(this);
        }
        else
        {
            AddGroundTileAtPos();
            InterractWithDoor(closeAnimIndex, openDir);
        }
        // Both read IsDoorOpen, so they must run after doorState is updated.
        CheckToDisableElements();
        
        UpdateCollider();
    }

    protected void RemoveGroundTile()
    {
        if (changeTiles != null)
        {
            if (allDoorTile == null)
            {
                GetAllDoorTilesPos();
            }

            // For each cell the door's tile type is removed, then, with a room, the saved type at
            // the same index is laid back without saving; savedTiles needs one entry per cell.
            for (int i = 0; i < allDoorTile.Count; i++)
            {
                changeTiles.RemoveTileAtPos(allDoorTile[i], allData.CurrentData.tileTypeToAdd);
                
                if(room)
                    changeTiles.AddTileAtPos(savedTiles[i], allDoorTile[i], false);
            }
        }
    }

    protected void AddGroundTileAtPos()
    {
        if (changeTiles != null)
        {
            if (allDoorTile == null)
            {
                GetAllDoorTilesPos();
            }

            changeTiles.AddTileAtPos(allData.CurrentData.tileTypeToAdd, allDoorTile);
        }
    }

    protected void AddGroundTileAtPosNoOverride()
    {
        if (changeTiles != null && allDoorTile == null)
        {
            GetAllDoorTilesPos();
        }
        // Coordinates are truncated by the int cast, e.g. (3.7, -1.2) becomes (3, -1), and only
        // cells whose ground type is NONE get a tile.
        foreach (var pos in allDoorTile)
        {
            Vector2Int v = new Vector2Int((int)pos.x, (int)pos.y);
            if (changeTiles.roomDetect.myRoom.GetGroundTileAtCoords(v).type == TileType.NONE)
            {
                changeTiles.AddTileAtPos(allData.CurrentData.tileTypeToAdd, pos, false); // Do not save old tile so it cannot be destroyed by other doors
            }
        }
    }

    protected void EffectiveFillSavedTiles()
    {
        savedTiles.Clear();
        foreach (var pos in allDoorTile)
        {
            // Each world position is converted to a cell before its type is read, so entries
            // follow allDoorTile's order.
            savedTiles.Add(room.myRoom.GetGroundTileAtCoords(room.myRoom.WorldToCell(pos)).type);
        }
    }

    /// <summary>
    /// Check if it's vertical or horizontal: between 0/90 and 180/270 degree is horizontal and the other one is vertical.
    /// </summary>
    public void CheckIsVerticalOrHorizontal()
    {
        // eulerAngles.z lies in [0, 360): 90 gives a horizontal LEFT door, 270 a horizontal RIGHT
        // door, and 0, 180 or 300 a vertical one; a vertical result leaves horizontalDoorDirection
        // unchanged.
        float rotationAngle = transform.rotation.eulerAngles.z;

        if (rotationAngle > 0 && rotationAngle < 91 || rotationAngle > 181 && rotationAngle < 271)
        {
            isVerticalDoor = false;
            horizontalDoorDirection = rotationAngle > 181 && rotationAngle < 271 ? EHozizontalDoorDirection.RIGHT : EHozizontalDoorDirection.LEFT;
        }
        else
            isVerticalDoor = true;
    }

    protected virtual void GetAllDoorTilesPos()
    {
        // Rebuilds five positions one unit apart from the door's position: upward when vertical,
        // along x otherwise, e.g. a LEFT door at (10, 3) gives x = 10, 9, 8, 7, 6.
        allDoorTile = new List<Vector3>();

        for (int i = 0; i < 5; i++)
        {
            if (isVerticalDoor)
            {
                allDoorTile.Add(new Vector3(transform.position.x, transform.position.y + i, 0));
            }
            else
            {
                int direction = (horizontalDoorDirection == EHozizontalDoorDirection.RIGHT) ? 1 : -1;

                allDoorTile.Add(new Vector3(transform.position.x + (i*direction), transform.position.y, 0));
            }
        }
        if(room)
            EffectiveFillSavedTiles();
    }

    private void CheckToDisableElements()
    {
        if (toDisableOnDoorOpen != null)
        {
            for (int i = 0; i < toDisableOnDoorOpen.Length; i++)
            {
                // Listed objects are active only while the door is closed.
                toDisableOnDoorOpen[i].SetActive(!IsDoorOpen);
            }
        }
    }

    private void UpdateCollider()
    {
        if (doorCollider != null)
        {
            doorCollider.enabled = !IsDoorOpen;
        }
    }

    protected virtual void InterractWithDoor(int animtrigg, float openDir)
    {
        if (animator)
        {
            // The direction float is set before the trigger fires, so the animation reads the new
            // direction.
            animator.SetFloat(Animator.StringToHash(OpenDirection), openDir);
            animator.SetTriggerAndReset(animtrigg, Time.deltaTime);
            CharacterFX fx = transform.root.GetComponentInChildren<CharacterFX>();
            // FX found under the root gets its x offset zeroed and is rotated to -180 degrees when
            // openDir is exactly 1, to 0 otherwise.
            if (fx && openDir == 1)
            {
                var offset = fx.Offset;
                offset.x = 0;
                fx.Offset = offset;
                Quaternion quaternion = new Quaternion();
                quaternion.eulerAngles = new Vector3(0, 0, -180);
                fx.transform.rotation = quaternion;
            }
            else if (fx)
            {
                var offset = fx.Offset;
                offset.x = 0;
                fx.Offset = offset;
                Quaternion quaternion = new Quaternion();
                quaternion.eulerAngles = new Vector3(0, 0, 0);
                fx.transform.rotation = quaternion;
            }
        }
    }

    public virtual MagicEvent SendEvent()
    {
        // Returns the shared event only while closed; there IsDoorOpen is false, so the returned
        // event always has canSendEvent false, and null is returned while open.
        if (!IsDoorOpen)
        {
            eventToSend.eventName = MagicEventName.activableEvent;
            eventToSend.canSendEvent = IsDoorOpen;
            return eventToSend;
        }

        return null;
    }

    public virtual void ReceiveEvent(MagicEvent magicEvent)
    {
        if (magicEvent == null) return;

        // Only an activable event opens a closed door, always with direction 0; other events are
        // ignored.
        if (magicEvent.eventName == MagicEventName.activableEvent)
        {
            if (!IsDoorOpen)
            {
                OpenDoor(true, 0);
            }
        }
    }

    public void Connect(ILinkedObject receiverLinkedObject)
    {
    }

    public void UseEvent()
    {
        // Acts on the shared event object created in Start.
        eventToSend.canSendEvent = false;
    }


    /// <summary>
    /// Concrete serializable types behind allData's flag-to-data list.
    /// </summary>
    [System.Serializable]
    public class BaseDoorCouple : FlagDataCouple<BaseDoorData>
    {
    }

    [System.Serializable]
    public class BaseDoorFlagToData : FlagToDataList<BaseDoorData, BaseDoorCouple>
    {
    }
}
