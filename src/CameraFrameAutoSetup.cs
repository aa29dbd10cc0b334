/*
 * Sizes a CameraFrame to one axis of the room when the map is made, then leaves it disabled;
 * later, a linked activable event turns it on and a disable event turns it off. A horizontal block
 * spans the room's full width and one unit of height. A vertical block spans one unit of width and
 * the full room height.
 */
using RenraNix.Link;
using Magic.RoomEditor;

public class CameraFrameAutoSetup : MagicBehavior, ILinkedObject, IOnMakeMap
{
    public BlockDirection blockDirection;
    public CameraFrame cameraFrame;

    protected override void LinkAllDependencies()
    {
        if (cameraFrame == null)
        {
            cameraFrame = controller.GetComponentInChildren<CameraFrame>(true);
        }
    }

    public MagicEvent SendEvent()
    {
        return null;
    }

    public void UseEvent()
    {

    }

    public void ReceiveEvent(MagicEvent magicEvent)
    {
        if (magicEvent.eventName == MagicEventName.activableEvent)
        {
            cameraFrame.enabled = true;      
        }
        if (magicEvent.eventName == MagicEventName.disableEvent)
        {
            cameraFrame.enabled = false;
        }
    }

    public void Connect(ILinkedObject receiverLinkedObject) { }

    public void OnMakeMap(RoomData roomData)
    {
        switch (blockDirection)
        {
            case BlockDirection.Horizontal:
                cameraFrame.width = roomData.mapSize.x;
                cameraFrame.height = 1;

                break;
            case BlockDirection.Vertical:
                cameraFrame.width = 1;
                cameraFrame.height = roomData.mapSize.y;
                break;
            // Any other direction leaves the frame size unchanged, but the frame is still disabled
            // below.
            default:
                break;
        }
        cameraFrame.enabled = false;
    }

}
