/*
 * Tests the link system end to end. Levers, pressure plates, button listeners and timeline signals
 * are added as senders to a GPELinker or GPELinkerMultiReceiver, next to the receivers. Each test
 * drives input or a signal, steps frames with Level.Frames, and then checks what the receivers
 * did. Input goes through UserControllableSimple.PressUse, so the player is placed where it can
 * use the intended lever or button. The same scene and singletons serve every test, so tests run
 * one at a time and Dispose clears the level.
 */
using Magic.RoomEditor;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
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
        // Player and lever share x 5, so PressUse is expected to reach this lever.
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(5, 0));
        GPELever lever = LinksJob.Lever("Lever", new Vector3(5, 0));
        GameObject a = Level.Make("A", Vector3.zero), b = Level.Make("B", Vector3.zero);
        GPELinkerMultiReceiver link = Level.Make("Link", Vector3.zero).AddComponent<GPELinkerMultiReceiver>();
        link.AddSenderObject(lever, default);
        link.AddEventReceiver(LinksJob.Receiver(a, ActiveGameObjectOnTrigger.ActivationType.Enable), default);
        link.AddEventReceiver(LinksJob.Receiver(b, ActiveGameObjectOnTrigger.ActivationType.Enable), default);
        link.gameObject.SetActive(true);
        // Two frames let the linker settle before checking that neither receiver has fired early.
        Level.Frames(2);
        Assert.False(a.activeSelf || b.activeSelf);

        // One press must reach both receivers of the multi-receiver linker within a single frame.
        player.PressUse();
        Level.Frames(1);

        Assert.True(a.activeSelf && b.activeSelf);
    }

    [Fact]
    public void LinkerWithoutItsReceiverYetRunsOnAndDeliversOnceItHasOne()
    {
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(5, 0));
        GPELever lever = LinksJob.Lever("Lever", new Vector3(5, 0));
        GameObject a = Level.Make("A", Vector3.zero);
        GPELinker link = Level.Make("Link", Vector3.zero).AddComponent<GPELinker>();
        link.AddSenderObject(lever, default);
        link.gameObject.SetActive(true);
        Level.Frames(2);
        // The lever fires while the linker has no receiver at all. The event must not be lost: the
        // receiver added afterwards still enables a within two frames.
        player.PressUse();
        Level.Frames(2);

        link.AddEventReceiver(LinksJob.Receiver(a, ActiveGameObjectOnTrigger.ActivationType.Enable), default);
        Level.Frames(2);

        Assert.True(a.activeSelf);
    }

    [Fact]
    public void LinkerWithSeveralSendersWaitsForAllOfThem()
    {
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(70, 0));
        // The player starts on the first lever at x 70. The second lever is 10 units away at x 80.
        GPELever first = LinksJob.Lever("First", new Vector3(70, 0)), second = LinksJob.Lever("Second", new Vector3(80, 0));
        GameObject door = Level.Make("Door", Vector3.zero);
        GPELinker link = Level.Make("Link", Vector3.zero).AddComponent<GPELinker>();
        link.AddSenderObject(first, default);
        link.AddSenderObject(second, default);
        link.AddEventReceiver(LinksJob.Receiver(door, ActiveGameObjectOnTrigger.ActivationType.Enable), default);
        link.gameObject.SetActive(true);
        Level.Frames(2);

        // With only one of two senders fired, the door stays inactive. The plain GPELinker waits
        // until every sender has sent.
        player.PressUse();
        Level.Frames(2);
        Assert.False(door.activeSelf);
        // The player is moved to the second lever, and two frames run before the press. One frame
        // after that press, the door must be active.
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
        // Keeping the linker live after the first event lets the exit event reach the bridge too.
        plate.deactivateLinkerAfterEvent = false;
        GameObject bridge = Level.Make("Bridge", Vector3.zero);
        GPELinker link = Level.Make("Link", Vector3.zero).AddComponent<GPELinker>();
        link.AddSenderObject(plate, default);
        // A Switch receiver flips the bridge on every event. Its state therefore shows whether an
        // odd or even number of events arrived: on after entering, off after leaving.
        link.AddEventReceiver(LinksJob.Receiver(bridge, ActiveGameObjectOnTrigger.ActivationType.Switch), default);
        plateObj.SetActive(true);
        link.gameObject.SetActive(true);
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(40, 0));
        // Moves the player to x, runs four frames and reports whether the bridge is active.
        bool BridgeAfterStepTo(float x)
        {
            player.transform.position = new Vector3(x, 0);
            Level.Frames(4);
            return bridge.activeSelf;
        }

        // x 50 puts the player on the plate, so entering turns the bridge on. Going back to x 40
        // is an exit, so it turns off.
        Assert.True(BridgeAfterStepTo(50));
        Assert.False(BridgeAfterStepTo(40));

        // The body leaves as the feet, 10 units behind, come in: the player is out and back in
        // within one step, so this exit counts, the re-entry doesn't, and the feet's exit does.
        Level.Box(Level.Make("Feet", new Vector3(30, 0), player.transform), 1, 1, false).gameObject.SetActive(true);
        // Trace: at 50 the body enters (on); at 60 the body leaves as the feet reach 50 (off); at
        // 70 the feet leave (on).
        Assert.True(BridgeAfterStepTo(50));
        Assert.False(BridgeAfterStepTo(60));
        Assert.True(BridgeAfterStepTo(70));
    }

    [Fact]
    public void PooledPlateReusedElsewhereSendsForItsFirstNewComer()
    {
        GameObject prefab = Level.Make("Plate", Vector3.zero);
        Level.Box(prefab, 1, 1, true);
        GPEPresurePlate template = prefab.AddComponent<GPEPresurePlate>();
        template.collidingCol = prefab.AddComponent<CollidingEnumerator>();
        // firstColliderOnly is set on the prefab, so every pooled copy carries it.
        template.firstColliderOnly = true;
        template.deactivateLinkerAfterEvent = false;
        MagicAsset asset = ScriptableObject.CreateInstance<MagicAsset>();
        asset.prefab = prefab;
        (GameObject plate, PooledObject pooled) = PoolManager.Instantiate(asset, new Vector3(50, 0));
        GameObject bridge = Level.Make("Bridge", Vector3.zero);
        GPELinker link = Level.Make("Link", Vector3.zero).AddComponent<GPELinker>();
        // The linker holds the component of this first instance, not of the prefab.
        link.AddSenderObject(plate.GetComponent<GPEPresurePlate>(), default);
        link.AddEventReceiver(LinksJob.Receiver(bridge, ActiveGameObjectOnTrigger.ActivationType.Switch), default);
        link.gameObject.SetActive(true);
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(50, 0));
        Level.Frames(4);
        Assert.True(bridge.activeSelf);

        PoolManager.Release(pooled);
        Level.Frames(2);
        // The returned object is discarded. The bridge can switch back only if the pool hands back
        // the same plate the linker holds, now at x 80.
        PoolManager.Instantiate(asset, new Vector3(80, 0));
        Level.Frames(2);
        player.transform.position = new Vector3(80, 0);
        Level.Frames(4);

        // False means a second Switch event arrived. The reused plate must treat the player's
        // arrival at 80 as a first newcomer, even though the player was its first collider before
        // the release.
        Assert.False(bridge.activeSelf);
        Object.Destroy(plate);
    }

    [Fact]
    public void ButtonPressPlaysTheCinematicWithoutInputThenGivesInputBack()
    {
        GameObject camera = Level.Make("Camera", Vector3.zero);
        camera.AddComponent<Camera>();
        // The CinematicManager singleton gets this camera's PlayerCamera before any cinematic is
        // set up.
        SerializedSingletonMagic<CinematicManager>.singleton.playerCamera = camera.AddComponent<PlayerCamera>();
        camera.SetActive(true);
        SendLinkEventOnInputListeners buttons = LinksJob.Buttons(new Vector3(0, 100), new Vector3(0, 100), new Vector3(4, 100));
        ActivateTimeline cinematic = LinksJob.Cinematic(0.5f);
        GPELinker link = Level.Make("Link", Vector3.zero).AddComponent<GPELinker>();
        link.AddSenderObject(buttons, default);
        link.AddEventReceiver(cinematic, default);
        link.gameObject.SetActive(true);
        // The player stands at 4,100, the last position passed to LinksJob.Buttons, and the press
        // is made there.
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(4, 100));
        Level.Frames(2);

        player.PressUse();
        Level.Frames(1);
        // One frame after the press, the timeline plays and input is blocked. After 25 more
        // frames, past the 0.5 given to LinksJob.Cinematic, both must be released.
        Assert.True(cinematic.customTimeline.IsPlaying && InputHandlerHelper.NoInput);
        Level.Frames(25);
        Assert.False(cinematic.customTimeline.IsPlaying || InputHandlerHelper.NoInput);
    }

    [Fact]
    public void TimelineSignalSpawnsOnceAfterTheSpawnerDelay()
    {
        Timeline_GPETriggerActivation signal = Level.Make("Signal", Vector3.zero).AddComponent<Timeline_GPETriggerActivation>();
        ObjectSpawnOnTrigger spawner = LinksJob.CrateSpawner(new Vector3(0, 200), 0.5f);
        GPELinker link = Level.Make("Link", Vector3.zero).AddComponent<GPELinker>();
        link.AddSenderObject(signal, default);
        link.AddEventReceiver(spawner, default);
        signal.gameObject.SetActive(true);
        link.gameObject.SetActive(true);
        Level.Frames(2);

        signal.SendEventToTrigger();
        // Twenty frames must fall short of the spawner's 0.5 delay, and thirty in all must pass
        // it. Together they bracket the moment the crate appears.
        Level.Frames(20);
        Assert.Null(Object.FindObjectOfType<SpriteRenderer>());
        Level.Frames(10);
        SpriteRenderer crate = Object.FindObjectOfType<SpriteRenderer>();
        // The crate appears at the spawner's own position, 0,200.
        Assert.Equal(new Vector3(0, 200), crate.transform.position);
        Object.Destroy(crate.gameObject);
        // With the first crate destroyed, a second signal must spawn nothing even over 40 frames,
        // so the spawner fires only once.
        signal.SendEventToTrigger();
        Level.Frames(40);
        Assert.Null(Object.FindObjectOfType<SpriteRenderer>());
    }

    [Fact]
    public void LinkedEventSwitchesAShownPanelSetsTheAnimatorAndEnablesTheCameraFrame()
    {
        Timeline_GPETriggerActivation signal = Level.Make("Signal", Vector3.zero).AddComponent<Timeline_GPETriggerActivation>();
        GameObject target = Level.Make("Target", Vector3.zero);
        target.AddComponent<MagicCustomController>();
        UIModule panel = Level.Make("Panel", Vector3.zero).AddComponent<UIModule>();
        UIModuleStateOnTrigger panelSwitch = target.AddComponent<UIModuleStateOnTrigger>();
        panelSwitch.targets = new[] { panel };
        panelSwitch.activationType = UIModuleStateOnTrigger.ActivationType.Switch;
        ChangeAnimatorParamOnTrigger param = target.AddComponent<ChangeAnimatorParamOnTrigger>();
        param.animator = target.AddComponent<Animator>();
        param.parameterType = ChangeAnimatorParamOnTrigger.ParamType.Int;
        param.paramName = "Step";
        param.intParam = 3;
        CameraFrame frame = target.AddComponent<CameraFrame>();
        // The frame starts disabled, so the only thing that can enable it is CameraFrameAutoSetup
        // receiving the event.
        frame.enabled = false;
        CameraFrameAutoSetup frameSetup = target.AddComponent<CameraFrameAutoSetup>();
        GPELinkerMultiReceiver link = Level.Make("Link", Vector3.zero).AddComponent<GPELinkerMultiReceiver>();
        link.AddSenderObject(signal, default);
        link.AddEventReceiver(panelSwitch, default);
        link.AddEventReceiver(param, default);
        link.AddEventReceiver(frameSetup, default);
        // Every object is activated only after all its fields are set, so each component starts
        // with its final configuration.
        foreach (GameObject go in new[] { signal.gameObject, target, panel.gameObject, link.gameObject })
            go.SetActive(true);
        Level.Frames(2);

        signal.SendEventToTrigger();
        Level.Frames(2);

        // The Switch receiver hides the panel, the animator's Step int becomes 3 and the frame is
        // enabled, all from one signal.
        Assert.False(panel.IsDisplay);
        Assert.Equal(3, param.animator.GetInteger("Step"));
        Assert.True(frame.enabled);
    }
}
