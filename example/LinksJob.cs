// Linked level elements: a lever and a pressure plate send their events through linkers to
// receivers; input buttons start a cinematic; a timeline call spawns a crate.
using System;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.RoomEditor;
using Magic.UI;
using Magic.Worldmap;
using RenraNix;
using RenraNix.Link;
using UnityEngine;

/// <summary>
/// Helpers for building linkable senders and receivers, and a run that wires a lever, a pressure
/// plate, input buttons and a timeline signal through linkers, printing receiver state after each
/// player action.
/// </summary>
public static class LinksJob
{
    /// <summary>
    /// An on-off lever used from two units around it, with its animator.
    /// </summary>
    public static GPELever Lever(string name, Vector3 position)
    {
        // Unlike Door, each helper here activates what it builds before returning it.
        GameObject go = Level.Make(name, position);
        // A 2 by 2 trigger: the use zone the player must stand in.
        Level.Box(go, 2, 2, true);
        GPELever lever = go.AddComponent<GPELever>();
        // The lever's input listener and animator sit on the lever's own object; Run reads the
        // animator's "Activate" and "Deactivate" bools to show the lever's state.
        lever.inputNeed = go.AddComponent<InputListener>();
        lever.animator = go.AddComponent<Animator>();
        go.SetActive(true);
        return lever;
    }

    /// <summary>
    /// A receiver object named "Switch" plus the target's name, with exactly one target. The
    /// receiver is activated here, but the target keeps whatever active state it had, so callers
    /// activate the target themselves.
    /// </summary>
    public static ActiveGameObjectOnTrigger Receiver(GameObject target, ActiveGameObjectOnTrigger.ActivationType type)
    {
        ActiveGameObjectOnTrigger receiver = Level.Make("Switch" + target.name, Vector3.zero).AddComponent<ActiveGameObjectOnTrigger>();
        receiver.targets = new[] { target };
        receiver.activationType = type;
        receiver.gameObject.SetActive(true);
        return receiver;
    }

    /// <summary>
    /// Use buttons under one object, whose presses each send one activation event.
    /// </summary>
    public static SendLinkEventOnInputListeners Buttons(Vector3 position, params Vector3[] buttonPositions)
    {
        GameObject buttons = Level.Make("Buttons", position);
        SendLinkEventOnInputListeners sender = buttons.AddComponent<SendLinkEventOnInputListeners>();
        // One listener per position; an empty positions list gives an empty array.
        sender.listeners = new InputListener[buttonPositions.Length];
        for (int i = 0; i < buttonPositions.Length; i++)
        {
            // Each button is a child of the buttons object, yet Level.Make sets the world position
            // after parenting, so the buttons land at the given positions, not offsets from the
            // parent.
            sender.listeners[i] = Level.Make("Button" + i, buttonPositions[i], buttons.transform).AddComponent<InputListener>();
            // A 1 by 1 trigger per button, so the player has to stand on the one they press.
            Level.Box(sender.listeners[i].gameObject, 1, 1, true);
            sender.listeners[i].gameObject.SetActive(true);
        }
        // The children are activated before their parent, so they all wake together with the
        // sender.
        buttons.SetActive(true);
        return sender;
    }

    /// <summary>
    /// A cinematic of that length, started by an activation event.
    /// </summary>
    public static ActivateTimeline Cinematic(float duration)
    {
        ActivateTimeline cinematic = Level.Make("Cinematic", Vector3.zero).AddComponent<ActivateTimeline>();
        // The timeline lives on the same object as its receiver.
        cinematic.customTimeline = cinematic.gameObject.AddComponent<CustomTimelineCinematic>();
        cinematic.customTimeline.duration = duration;
        cinematic.gameObject.SetActive(true);
        return cinematic;
    }

    /// <summary>
    /// A spawner of the prefab on its first activation event, after its delay.
    /// </summary>
    public static ObjectSpawnOnTrigger Spawner(GameObject prefab, Vector3 position, float delay)
    {
        // The prefab is wrapped in an asset, making a spawn list of one entry. The prefab is
        // passed as it is, so callers keep it inactive; both CrateSpawner and the Brute in
        // ArenasJob do.
        MagicAsset asset = ScriptableObject.CreateInstance<MagicAsset>();
        asset.prefab = prefab;
        ObjectSpawnOnTrigger spawner = Level.Make(prefab.name + "Spawner", position).AddComponent<ObjectSpawnOnTrigger>();
        spawner.toSpawnOnTrigger = new System.Collections.Generic.List<MagicAsset> { asset };
        spawner.spawnDelay = delay;
        spawner.gameObject.SetActive(true);
        return spawner;
    }

    /// <summary>
    /// A spawner of a crate, an object with a sprite.
    /// </summary>
    public static ObjectSpawnOnTrigger CrateSpawner(Vector3 position, float delay)
    {
        // The template crate is never activated; its SpriteRenderer is what Run looks for after
        // the spawn.
        GameObject crate = Level.Make("Crate", Vector3.zero);
        crate.AddComponent<SpriteRenderer>();
        return Spawner(crate, position, delay);
    }

    public static void Run()
    {
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(0, 0));
        // A camera carrying PlayerCamera, alongside the CameraFrame the lever switches.
        GameObject camera = Level.Make("Camera", Vector3.zero);
        camera.AddComponent<Camera>();
        camera.AddComponent<PlayerCamera>();
        camera.SetActive(true);

        // A lever linked to three receivers: a light, a gate animator and a camera frame.
        GPELever lever = Lever("Lever", new Vector3(5, 0));

        GameObject light = Level.Make("Light", new Vector3(5, 3));
        ActiveGameObjectOnTrigger lightReceiver = Receiver(light, ActiveGameObjectOnTrigger.ActivationType.Enable);
        // The light starts disabled.
        lightReceiver.initialActivationState = ActiveGameObjectOnTrigger.InitialActitionType.Disable;

        GameObject gate = Level.Make("Gate", new Vector3(7, 0));
        Animator gateAnimator = gate.AddComponent<Animator>();
        // On trigger, the gate animator's "Open" bool is set to true. The gate object stays
        // inactive until the activation loop further down.
        ChangeAnimatorParamOnTrigger gateReceiver = gate.AddComponent<ChangeAnimatorParamOnTrigger>();
        gateReceiver.animator = gateAnimator;
        gateReceiver.parameterType = ChangeAnimatorParamOnTrigger.ParamType.Bool;
        gateReceiver.paramName = "Open";
        gateReceiver.boolParam = true;

        GameObject room = Level.Make("Room", Vector3.zero);
        // The frame block is a child of Room, so MakeMap, which is given the Room object, reaches
        // it.
        GameObject frameObj = Level.Make("FrameBlock", new Vector3(6, 0), room.transform);
        frameObj.AddComponent<MagicCustomController>();
        CameraFrame frame = frameObj.AddComponent<CameraFrame>();
        CameraFrameAutoSetup frameReceiver = frameObj.AddComponent<CameraFrameAutoSetup>();
        frameReceiver.blockDirection = BlockDirection.Horizontal;
        frameObj.SetActive(true);
        room.SetActive(true);
        // Room has its origin at (-2,-2) and a size of 20 by 8; the log that follows shows the
        // frame size and enabled state this produces.
        WorldMap.MakeMap(new RoomData { name = "Room", origin = new Vector2Int(-2, -2), mapSize = new Vector2Int(20, 8) }, room);
        Debug.Log($"map made: camera frame {frame.width}x{frame.height}, enabled {frame.enabled}");

        // A single linker with one sender and three receivers. Each grid position matches its
        // object's placement: the lever at (5,0), the light at (5,3), the gate at (7,0) and the
        // frame at (6,0).
        GPELinkerMultiReceiver leverLink = Level.Make("LeverLink", Vector3.zero).AddComponent<GPELinkerMultiReceiver>();
        leverLink.AddSenderObject(lever, new Vector3Int(5, 0, 0));
        leverLink.AddEventReceiver(lightReceiver, new Vector3Int(5, 3, 0));
        leverLink.AddEventReceiver(gateReceiver, new Vector3Int(7, 0, 0));
        leverLink.AddEventReceiver(frameReceiver, new Vector3Int(6, 0, 0));

        // A pressure plate with two single-receiver linkers: a bridge and a hint on screen.
        GameObject plateObj = Level.Make("Plate", new Vector3(10, 0));
        Level.Box(plateObj, 1, 1, true);
        GPEPresurePlate plate = plateObj.AddComponent<GPEPresurePlate>();
        // The plate's CollidingEnumerator shares the plate object and its 1 by 1 trigger.
        plate.collidingCol = plateObj.AddComponent<CollidingEnumerator>();
        plate.deactivateLinkerAfterEvent = false;

        GameObject bridge = Level.Make("Bridge", new Vector3(12, 0));
        // Switch mode toggles the bridge on each event, starting from disabled, so stepping on and
        // then off the plate is printed twice.
        ActiveGameObjectOnTrigger bridgeReceiver = Receiver(bridge, ActiveGameObjectOnTrigger.ActivationType.Switch);
        bridgeReceiver.initialActivationState = ActiveGameObjectOnTrigger.InitialActitionType.Disable;

        UIModule hint = Level.Make("Hint", Vector3.zero).AddComponent<UIModule>();
        UIModuleStateOnTrigger hintReceiver = Level.Make("HintSwitch", Vector3.zero).AddComponent<UIModuleStateOnTrigger>();
        hintReceiver.targets = new[] { hint };
        hintReceiver.activationType = UIModuleStateOnTrigger.ActivationType.Switch;

        // One single-receiver linker per receiver, all with the plate as sender. OnAttachToLink is
        // called for each, so the plate is told of both linkers, and each linker is activated once
        // it is fully wired.
        foreach (ILinkedObject receiver in new ILinkedObject[] { bridgeReceiver, hintReceiver })
        {
            GPELinker plateLink = Level.Make("PlateLink", Vector3.zero).AddComponent<GPELinker>();
            plateLink.AddSenderObject(plate, new Vector3Int(10, 0, 0));
            plateLink.AddEventReceiver(receiver, default);
            plate.OnAttachToLink(plateLink);
            plateLink.gameObject.SetActive(true);
        }

        // Two buttons that start a cinematic, and a timeline call that spawns a crate.
        SendLinkEventOnInputListeners buttonSender = Buttons(new Vector3(20, 0), new Vector3(20, 0), new Vector3(24, 0));
        ActivateTimeline cinematicReceiver = Cinematic(0.1f);
        GPELinker buttonLink = Level.Make("ButtonLink", Vector3.zero).AddComponent<GPELinker>();
        buttonLink.AddSenderObject(buttonSender, default);
        buttonLink.AddEventReceiver(cinematicReceiver, default);

        Timeline_GPETriggerActivation timelineSender = Level.Make("TimelineSignal", Vector3.zero).AddComponent<Timeline_GPETriggerActivation>();
        // A delay of 0 spawns right on the event.
        ObjectSpawnOnTrigger spawner = CrateSpawner(new Vector3(30, 2), 0);
        GPELinker timelineLink = Level.Make("TimelineLink", Vector3.zero).AddComponent<GPELinker>();
        timelineLink.AddSenderObject(timelineSender, default);
        timelineLink.AddEventReceiver(spawner, default);

        // Everything still inactive after wiring is woken in one pass, including the lever and
        // timeline linkers, so no linker runs before its receivers are attached.
        foreach (GameObject go in new[] { light, gate, plateObj, bridge, hint.gameObject, hintReceiver.gameObject,
            leverLink.gameObject, buttonLink.gameObject, timelineSender.gameObject, timelineLink.gameObject })
            go.SetActive(true);
        // One frame for the woken objects to start before the first print.
        Level.Frames(1);
        Action leverState = () => Debug.Log($"  lever animator Activate {lever.animator.GetBool("Activate")} Deactivate {lever.animator.GetBool("Deactivate")}, light active {light.activeSelf}, gate Open {gateAnimator.GetBool("Open")}, camera frame enabled {frame.enabled}");
        Action plateState = () => Debug.Log($"  bridge active {bridge.activeSelf}, hint displayed {hint.IsDisplay}");
        Debug.Log("start:"); leverState(); plateState();

        // The player moves into the lever's zone, and frames pass before the press so the zone can
        // register the player.
        player.transform.position = new Vector3(5, 0);
        Level.Frames(2);
        player.PressUse();
        Level.Frames(2);
        Debug.Log("lever switched on:"); leverState();
        // A second press switches the lever off.
        player.PressUse();
        Level.Frames(2);
        Debug.Log("lever switched off (an off lever sends nothing, the receivers keep their state):"); leverState();

        // Entering and then leaving the plate shows how the Switch receiver and the hint respond
        // to each step.
        player.transform.position = new Vector3(10, 0);
        Level.Frames(3);
        Debug.Log("player entered the plate:"); plateState();
        player.transform.position = new Vector3(15, 0);
        Level.Frames(3);
        Debug.Log("player left the plate:"); plateState();

        // The player stands on the right-hand button, at (24,0).
        player.transform.position = new Vector3(24, 0);
        Level.Frames(2);
        player.PressUse();
        Level.Frames(1);
        // Read one frame after the press: whether the cinematic is playing and input is blocked,
        // then read again ten frames later.
        Debug.Log($"right button pressed: cinematic playing {cinematicReceiver.customTimeline.IsPlaying}, input blocked {InputHandlerHelper.NoInput}");
        Level.Frames(10);
        Debug.Log($"after the cinematic: playing {cinematicReceiver.customTimeline.IsPlaying}, input blocked {InputHandlerHelper.NoInput}");

        // The signal is fired directly rather than from a playing timeline; five frames then pass
        // before looking for a spawned sprite.
        timelineSender.SendEventToTrigger();
        Level.Frames(5);
        SpriteRenderer spawned = UnityEngine.Object.FindObjectOfType<SpriteRenderer>();
        Debug.Log("timeline signal sent: " + (spawned ? "crate spawned at " + spawned.transform.position : "no crate"));

        // A harmless mistake: a linker given no receiver keeps the one it has.
        timelineLink.AddEventReceiver(null, default);
        Debug.Log($"null receiver ignored, linker still sends to {timelineLink.GetReceiverObject}");
    }
}
