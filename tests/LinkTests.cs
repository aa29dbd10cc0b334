using RenraNix;
using RenraNix.Link;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LinkTests : System.IDisposable
{
    public void Dispose() => Level.Clear();

    [Fact]
    public void LeverPressReachesEveryReceiverOfItsLinker()
    {
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(5, 0));
        GPELever lever = LinksJob.Lever("Lever", new Vector3(5, 0));
        GameObject a = Level.Make("A", Vector3.zero), b = Level.Make("B", Vector3.zero);
        GPELinkerMultiReceiver link = Level.Make("Link", Vector3.zero).AddComponent<GPELinkerMultiReceiver>();
        link.AddSenderObject(lever, default);
        link.AddEventReceiver(LinksJob.Receiver(a, ActiveGameObjectOnTrigger.ActivationType.Enable), default);
        link.AddEventReceiver(LinksJob.Receiver(b, ActiveGameObjectOnTrigger.ActivationType.Enable), default);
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
        GPELever first = LinksJob.Lever("First", new Vector3(70, 0)), second = LinksJob.Lever("Second", new Vector3(80, 0));
        GameObject door = Level.Make("Door", Vector3.zero);
        GPELinker link = Level.Make("Link", Vector3.zero).AddComponent<GPELinker>();
        link.AddSenderObject(first, default);
        link.AddSenderObject(second, default);
        link.AddEventReceiver(LinksJob.Receiver(door, ActiveGameObjectOnTrigger.ActivationType.Enable), default);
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
        link.AddEventReceiver(LinksJob.Receiver(bridge, ActiveGameObjectOnTrigger.ActivationType.Switch), default);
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
