using RenraNix;
using RenraNix.Link;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LinkTests : System.IDisposable
{
    public void Dispose() => Level.Clear();

    static ActiveGameObjectOnTrigger Receiver(GameObject target, ActiveGameObjectOnTrigger.ActivationType type)
    {
        ActiveGameObjectOnTrigger receiver = Level.Make("Receiver", Vector3.zero).AddComponent<ActiveGameObjectOnTrigger>();
        receiver.targets = new[] { target };
        receiver.activationType = type;
        receiver.gameObject.SetActive(true);
        return receiver;
    }

    static GPELever Lever(float x)
    {
        GameObject leverObj = Level.Make("Lever", new Vector3(x, 0));
        Level.Box(leverObj, 2, 2, true);
        GPELever lever = leverObj.AddComponent<GPELever>();
        lever.inputNeed = leverObj.AddComponent<InputListener>();
        lever.animator = leverObj.AddComponent<Animator>();
        leverObj.SetActive(true);
        return lever;
    }

    [Fact]
    public void LeverPressReachesEveryReceiverOfItsLinker()
    {
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(5, 0));
        GPELever lever = Lever(5);
        GameObject a = Level.Make("A", Vector3.zero), b = Level.Make("B", Vector3.zero);
        GPELinkerMultiReceiver link = Level.Make("Link", Vector3.zero).AddComponent<GPELinkerMultiReceiver>();
        link.AddSenderObject(lever, default);
        link.AddEventReceiver(Receiver(a, ActiveGameObjectOnTrigger.ActivationType.Enable), default);
        link.AddEventReceiver(Receiver(b, ActiveGameObjectOnTrigger.ActivationType.Enable), default);
        link.gameObject.SetActive(true);
        Level.Frames(2);
        Assert.False(a.activeSelf || b.activeSelf);

        player.PressUse();
        Level.Frames(1);

        Assert.True(a.activeSelf && b.activeSelf);
    }

    [Fact]
    public void LinkerWithSeveralSendersWaitsForAllOfThem()
    {
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(70, 0));
        GPELever first = Lever(70), second = Lever(80);
        GameObject door = Level.Make("Door", Vector3.zero);
        GPELinker link = Level.Make("Link", Vector3.zero).AddComponent<GPELinker>();
        link.AddSenderObject(first, default);
        link.AddSenderObject(second, default);
        link.AddEventReceiver(Receiver(door, ActiveGameObjectOnTrigger.ActivationType.Enable), default);
        link.gameObject.SetActive(true);
        Level.Frames(2);

        player.PressUse();
        Level.Frames(2);
        Assert.False(door.activeSelf);
        player.transform.position = new Vector3(80, 0);
        Level.Frames(2);
        player.PressUse();
        Level.Frames(1);
        Assert.True(door.activeSelf);
    }

    [Fact]
    public void PlateSendsOnceOnEnterAndOnceOnExit()
    {
        GameObject plateObj = Level.Make("Plate", new Vector3(50, 0));
        Level.Box(plateObj, 1, 1, true);
        GPEPresurePlate plate = plateObj.AddComponent<GPEPresurePlate>();
        plate.collidingCol = plateObj.AddComponent<CollidingEnumerator>();
        plate.deactivateLinkerAfterEvent = false;
        GameObject bridge = Level.Make("Bridge", Vector3.zero);
        GPELinker link = Level.Make("Link", Vector3.zero).AddComponent<GPELinker>();
        link.AddSenderObject(plate, default);
        link.AddEventReceiver(Receiver(bridge, ActiveGameObjectOnTrigger.ActivationType.Switch), default);
        plateObj.SetActive(true);
        link.gameObject.SetActive(true);
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(40, 0));

        player.transform.position = new Vector3(50, 0);
        Level.Frames(4);
        Assert.True(bridge.activeSelf);
        player.transform.position = new Vector3(40, 0);
        Level.Frames(4);
        Assert.False(bridge.activeSelf);
    }
}
