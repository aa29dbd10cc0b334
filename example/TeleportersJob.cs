// Teleporters and fast respawn: two pairs used in turn, each arrival setting the respawn point,
// a fast respawn back to the last point, a teleporter with no partner, and a scene unload.
using Magic.Core.Loading;
using Magic.UI;
using RenraNix;
using RenraNix.Link;
using UnityEngine;

/// <summary>
/// Builds five pads and a flash effect, then walks one player through teleports, a fast respawn, a
/// pad with no partner and a scene unload.
/// </summary>
public static class TeleportersJob
{
    /// <summary>
    /// Each pad gets a 2 by 2 box, its own InputListener as the input it needs, a 0.2 delay, and a
    /// log action naming it on use. The actions passed in are stored as the ones applied on
    /// arrival.
    /// </summary>
    public static GpeTeleporter Teleporter(string name, string id, Vector3 position, params GameAction[] onArrival)
    {
        GameObject go = Level.Make(name, position);
        Level.Box(go, 2, 2, true);
        GpeTeleporter teleporter = go.AddComponent<GpeTeleporter>();
        teleporter.inputNeed = go.AddComponent<InputListener>();
        teleporter.idReference = id;
        teleporter.delay = 0.2f;
        teleporter.toDoOnUse = new GameAction[] { LogAction.Make("teleporter " + name + " used") };
        teleporter.toDoOnTeleportedOn = onArrival;
        go.SetActive(true);
        return teleporter;
    }

    /// <summary>
    /// The offset is given relative to the arrival pad: CaveOut uses (2, 0) and TowerOut uses (-2,
    /// 0).
    /// </summary>
    public static FastRespawnPointAction RespawnPoint(Vector2 offset)
    {
        FastRespawnPointAction action = ScriptableObject.CreateInstance<FastRespawnPointAction>();
        action.positionOffset = offset;
        return action;
    }

    public static void Run()
    {
        // The player starts exactly on CaveIn, at (0, 300).
        UserControllable player = Level.Player<UserControllable>("Player", new Vector3(0, 300));
        GpeTeleporter caveIn = Teleporter("CaveIn", "cave", new Vector3(0, 300));
        Teleporter("CaveOut", "cave", new Vector3(40, 300), RespawnPoint(new Vector2(2, 0)));
        Teleporter("TowerIn", "tower", new Vector3(44, 300));
        Teleporter("TowerOut", "tower", new Vector3(80, 320), RespawnPoint(new Vector2(-2, 0)));
        // No other pad uses the id "nowhere".
        Teleporter("BrokenPad", "nowhere", new Vector3(100, 300));

        // The effect sits two units above CaveIn. Only CaveIn is wired to it, through the linker
        // below.
        Animator portal = Level.Make("PortalFx", new Vector3(0, 302)).AddComponent<Animator>();
        ChangeAnimatorParamOnTrigger flash = portal.gameObject.AddComponent<ChangeAnimatorParamOnTrigger>();
        flash.animator = portal;
        flash.parameterType = ChangeAnimatorParamOnTrigger.ParamType.Trigger;
        flash.paramName = "Flash";
        portal.gameObject.SetActive(true);
        GPELinker link = Level.Make("CaveLink", Vector3.zero).AddComponent<GPELinker>();
        link.AddSenderObject(caveIn, default);
        link.AddEventReceiver(flash, default);
        link.gameObject.SetActive(true);
        Level.Frames(2);

        // Each use moves the player, waits two frames, presses use, and logs after one more frame.
        // It then waits 40 and 50 frames, 90 in all, the same wait given to the respawn later.
        void Use(Vector3 at, string what)
        {
            player.transform.position = at;
            Level.Frames(2);
            player.PressUse();
            Level.Frames(1);
            Debug.Log($"{what}: input blocked {InputHandlerHelper.NoInput}, portal flash {portal.GetBool("Flash")}, screen {FadeTransitionManager.singleton.alpha:0.0}");
            // The portal's animation takes the flash, as the engine's animator takes a trigger.
            portal.ResetTrigger(Animator.StringToHash("Flash"));
            Level.Frames(40);
            Debug.Log($"  in the transition: player at {player.transform.position}, screen {FadeTransitionManager.singleton.alpha:0.0}");
            Level.Frames(50);
            Debug.Log($"  player at {player.transform.position}, input blocked {InputHandlerHelper.NoInput}, respawn point {FastRespawnManager.singleton.lastRespawnPos}, screen {FadeTransitionManager.singleton.alpha:0.0}");
        }
        Use(new Vector3(0, 300), "cave teleporter used");
        // TowerIn at (44, 300) is four units right of CaveOut at (40, 300).
        Use(new Vector3(44, 300), "tower teleporter used");

        // The player is placed ten units below the pads' height of 300 before the respawn check.
        player.transform.position = new Vector3(60, 290);
        Debug.Log($"player fell to {player.transform.position}; fast respawn on {FastRespawnManager.singleton.ShouldUseRespawn()}");
        FastRespawnManager.singleton.Respawn();
        Level.Frames(90);
        Debug.Log($"  respawned at {player.transform.position}");

        Use(new Vector3(100, 300), "teleporter with no partner used");

        // The unload comes last; the log then shows whether the fast respawn and its point remain.
        LoadScheduler.UnloadScene();
        Debug.Log($"scene unloaded: fast respawn on {FastRespawnManager.singleton.ShouldUseRespawn()}, point {FastRespawnManager.singleton.lastRespawnPos}");
    }
}
