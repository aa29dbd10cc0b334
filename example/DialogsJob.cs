// Dialogs, speech balloons and texts: a sign read line by line, an old man whose lines a flag
// switches, a merchant's balloon that hides when the player walks away, a guard's balloon started
// by a cinematic step, a kid's balloon that follows the player, a trigger with no dialog, and a
// usable item's text.
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
using UnityEngine;

public static class DialogsJob
{
    public static DialogLineSelector Lines(params string[] lines) => new DialogLineSelector { lines = lines.ToList() };

    /// <summary>
    /// The balloon asset: a speech balloon text that follows its character one unit up.
    /// </summary>
    public static MagicAsset Balloon()
    {
        GameObject prefab = new GameObject("Balloon");
        prefab.SetActive(false);
        prefab.AddComponent<SpeechBalloonDialogTextUI>();
        prefab.AddComponent<FollowCharacterDialogBox>().offset = new Vector3(0, 1);
        MagicAsset asset = ScriptableObject.CreateInstance<MagicAsset>();
        asset.prefab = prefab;
        return asset;
    }

    /// <summary>
    /// An object with a use zone of four units and the given trigger on it, not yet awake.
    /// </summary>
    public static T Npc<T>(string name, Vector3 position) where T : InputListenerTrigger
    {
        GameObject go = Level.Make(name, position);
        go.AddComponent<MagicCustomController>();
        Level.Box(go, 4, 4, true);
        go.AddComponent<InputListener>();
        return go.AddComponent<T>();
    }

    public static SpeechBalloonTriggerData BalloonData(DialogLineSelector lines, bool whenNear, GameAction[] onLastLine)
    {
        SpeechBalloonTriggerData data = ScriptableObject.CreateInstance<SpeechBalloonTriggerData>();
        data.dialogLineSelector = lines;
        data.firstDialogWhenNear = whenNear;
        data.balloonOffset = new Vector3(0, 2);
        data.maxPlayerDistance = 6;
        data.toDoWhenValidatingLastDialog = onLastLine;
        data.toDoWhenGoingTooFar = new GameAction[] { LogAction.Make("merchant: come back soon!") };
        return data;
    }

    /// <summary>
    /// A usable item that shows its term on a text panel for its duration.
    /// </summary>
    public static DisplayText_UsableSceneItem Note(Vector3 position, string term, float duration)
    {
        DisplayText_UsableSceneItem note = Npc<DisplayText_UsableSceneItem>("Note", position);
        note.termToDisplay = term;
        note.textDuration = duration;
        note.textUI = Level.Make("NoteText", Vector3.zero).AddComponent<SimpleTextUI>();
        note.textUI.text = note.textUI.gameObject.AddComponent<Localize>();
        note.textUI.anim = note.textUI.gameObject.AddComponent<Animator>();
        note.gameObject.SetActive(true);
        return note;
    }

    public static void Run()
    {
        DialogManagerUI dialogs = SingletonNoEdit<DialogManagerUI>.singleton;
        dialogs.speechBallonStoryTextPrefab = Balloon();
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(-10, 400));
        void WalkTo(float x, int frames = 3) { player.transform.position = new Vector3(x, 400); Level.Frames(frames); }

        // A sign read on use, each line confirmed by the player.
        DialogTrigger sign = Npc<DialogTrigger>("Sign", new Vector3(0, 400));
        sign.needInputToPerformDialog = true;
        sign.needConfirmation = true;
        sign.dialogSelector = Lines("SIGN_WELCOME", "SIGN_NORTH_IS_THE_CASTLE", "SIGN_BEWARE_OF_WOLVES");
        sign.gameObject.SetActive(true);
        WalkTo(0);
        Debug.Log($"near the sign: dialog active {dialogs.IsDialogActive()}");
        player.PressUse();
        for (int i = 0; i < 3; i++)
            dialogs.NextLine();
        Debug.Log($"three confirmations: dialog active {dialogs.IsDialogActive()}");

        // An old man whose lines come from the data the flags pick; lines move on by themselves.
        DialogTrigger_FlagDependant oldMan = Npc<DialogTrigger_FlagDependant>("OldMan", new Vector3(20, 400));
        Flag metKing = ScriptableObject.CreateInstance<Flag>();
        metKing.name = "MetKing";
        foreach ((Flag flag, DialogLineSelector lines) in new[] { ((Flag)null, Lines("OLDMAN_HELLO", "OLDMAN_GO_SEE_THE_KING")), (metKing, Lines("OLDMAN_SO_YOU_MET_HIM", "OLDMAN_GOOD_LUCK")) })
        {
            DialogTrigger_FlagDependant_Data data = ScriptableObject.CreateInstance<DialogTrigger_FlagDependant_Data>();
            data.dialogLine = lines;
            oldMan.allData.couples.Add(new DialogTrigger_FlagDependant.DataCouple { flag = flag, data = data });
        }
        oldMan.gameObject.SetActive(true);
        WalkTo(20, 120);
        WalkTo(10);
        Debug.Log("flag MetKing set");
        oldMan.SetThisFlags(new List<Flag> { metKing });
        WalkTo(20, 120);
        WalkTo(10);

        // A merchant's balloon opens when the player comes near and steps on each use; the last
        // line opens the shop dialog. Walking away closes it.
        DialogAction shopDialog = ScriptableObject.CreateInstance<DialogAction>();
        shopDialog.dialogSelector = Lines("MERCHANT_SHOP_IS_OPEN");
        shopDialog.needConfirmation = true;
        SpeechBalloonTrigger merchant = Npc<SpeechBalloonTrigger>("Merchant", new Vector3(40, 400));
        merchant.allData.couples.Add(new SpeechBalloonTrigger.DataCouple { data = BalloonData(Lines("MERCHANT_HI", "MERCHANT_WANT_TO_BUY"), true, new GameAction[] { shopDialog }) });
        merchant.gameObject.SetActive(true);
        WalkTo(40);
        SpeechBalloonDialogTextUI balloon = Object.FindObjectOfType<SpeechBalloonDialogTextUI>();
        Debug.Log($"near the merchant: balloon at {balloon.transform.position} says {balloon.CurrentLine}");
        player.PressUse();
        Level.Frames(3);
        Debug.Log($"use: balloon says {balloon.CurrentLine}");
        player.PressUse();
        Level.Frames(3);
        Debug.Log($"use on the last line: balloon shown {balloon.gameObject.activeSelf}, dialog says {dialogs.CurrentLine}");
        dialogs.NextLine();
        WalkTo(41);
        player.PressUse();
        Level.Frames(3);
        Debug.Log($"used again: balloon shown {balloon.gameObject.activeSelf}, says {balloon.CurrentLine}");
        WalkTo(50);
        Debug.Log($"walked away: balloon shown {balloon.gameObject.activeSelf}");

        // A guard's balloon started by a cinematic step through a SpeechBalloonAction.
        SpeechBalloonTrigger guard = Npc<SpeechBalloonTrigger>("Guard", new Vector3(80, 400));
        guard.allData.couples.Add(new SpeechBalloonTrigger.DataCouple { data = BalloonData(Lines("GUARD_HALT"), false, new GameAction[0]) });
        guard.gameObject.SetActive(true);
        SpeechBalloonAction shout = ScriptableObject.CreateInstance<SpeechBalloonAction>();
        shout.stopAfter = 0.5f;
        WalkTo(78);
        shout.Action(guard);
        Level.Frames(2);
        SpeechBalloonDialogTextUI guardBalloon = Object.FindObjectOfType<SpeechBalloonDialogTextUI>();
        Debug.Log($"cinematic step: guard balloon says {guardBalloon?.CurrentLine}");
        Level.Frames(30);
        Debug.Log($"half a second later: guard balloon shown {guardBalloon.gameObject.activeSelf}");

        // A kid whose balloon follows the player and plays once, and one with no dialog set.
        CharacterDialogTrigger kid = Npc<CharacterDialogTrigger>("Kid", new Vector3(100, 400));
        kid.characterDialogBalloon = Balloon();
        kid.dialogData = ScriptableObject.CreateInstance<DialogData>();
        kid.dialogData.dialogLinesData.dialogLines.AddRange(new[] { "KID_NICE_SWORD", "KID_CAN_I_TRY" });
        kid.gameObject.SetActive(true);
        WalkTo(100);
        SpeechBalloonDialogTextUI kidBalloon = Object.FindObjectOfType<SpeechBalloonDialogTextUI>();
        WalkTo(101);
        Debug.Log($"near the kid: balloon at {kidBalloon.transform.position} (player at {player.transform.position}) says {kidBalloon.CurrentLine}");
        Level.Frames(220);
        Debug.Log($"four seconds later: kid balloon shown {kidBalloon.gameObject.activeSelf}");
        WalkTo(110);
        WalkTo(100);
        Debug.Log($"back at the kid: a balloon shown {Object.FindObjectOfType<SpeechBalloonDialogTextUI>() != null}");
        CharacterDialogTrigger mute = Npc<CharacterDialogTrigger>("Statue", new Vector3(120, 400));
        mute.characterDialogBalloon = Balloon();
        mute.gameObject.SetActive(true);
        WalkTo(120);

        // A usable item that shows its text for a second.
        DisplayText_UsableSceneItem note = Note(new Vector3(140, 400), "NOTE_THE_KEY_IS_UNDER_THE_ROCK", 1);
        WalkTo(140);
        player.PressUse();
        Debug.Log($"note used: text shown {note.textUI.IsDisplay}, term {note.textUI.text.Term}, animation {note.textUI.anim.playingState}");
        Level.Frames(60);
        Debug.Log($"a second later: text shown {note.textUI.IsDisplay}");
    }
}
