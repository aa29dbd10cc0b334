/*
 * xUnit tests for dialogs, speech balloons and displayed notes. NPCs, balloons and notes are built
 * through DialogsJob and a player is placed with Level.Player. After some Level.Frames, each test
 * reads the current line from the DialogManagerUI singleton or from the balloon found in the
 * scene. The player is moved by setting its transform position, and PressUse stands for the use
 * input. Each test puts its scene at its own height, and Dispose clears the level after every
 * test.
 */
using System.Collections.Generic;
using Magic.UI;
using UnityEngine;
using Xunit;

public class DialogTests : System.IDisposable
{
    public void Dispose() => Level.Clear();

    [Fact]
    public void FlagDependentTriggerLaunchesTheLinesItsFlagsPick()
    {
        DialogManagerUI dialogs = SingletonNoEdit<DialogManagerUI>.singleton;
        DialogTrigger_FlagDependant npc = DialogsJob.Npc<DialogTrigger_FlagDependant>("Npc", new Vector3(0, 700));
        Flag flag = ScriptableObject.CreateInstance<Flag>();
        flag.name = "Night";
        // Two couples are added: one with no flag, giving DAY, and one needing the Night flag,
        // giving NIGHT. Each couple's data holds its word plus a second line with _2 appended, and
        // needs confirmation.
        foreach ((Flag f, string line) in new[] { ((Flag)null, "DAY"), (flag, "NIGHT") })
        {
            DialogTrigger_FlagDependant_Data data = ScriptableObject.CreateInstance<DialogTrigger_FlagDependant_Data>();
            data.dialogLine = DialogsJob.Lines(line, line + "_2");
            data.needConfirmation = true;
            npc.allData.couples.Add(new DialogTrigger_FlagDependant.DataCouple { flag = f, data = data });
        }
        // The NPC is activated only after its couples are filled.
        npc.gameObject.SetActive(true);
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(0, 700));
        Level.Frames(2);
        // With no flags set, the DAY couple plays. Because it needs confirmation, the line moves
        // on only through NextLine.
        Assert.Equal("DAY", dialogs.CurrentLine);
        dialogs.NextLine();
        Assert.Equal("DAY_2", dialogs.CurrentLine);

        // Walking 20 units away must close the dialog. After the Night flag is set, coming back
        // must pick the NIGHT lines.
        player.transform.position = new Vector3(20, 700);
        Level.Frames(2);
        Assert.False(dialogs.IsDialogActive());
        npc.SetThisFlags(new List<Flag> { flag });
        player.transform.position = new Vector3(0, 700);
        Level.Frames(2);
        Assert.Equal("NIGHT", dialogs.CurrentLine);
    }

    [Fact]
    public void BalloonStepsOnUseAndClosesWhenThePlayerWalksTooFar()
    {
        SingletonNoEdit<DialogManagerUI>.singleton.speechBallonStoryTextPrefab = DialogsJob.Balloon();
        SpeechBalloonTrigger npc = DialogsJob.Npc<SpeechBalloonTrigger>("Npc", new Vector3(0, 800));
        SpeechBalloonTriggerData data = ScriptableObject.CreateInstance<SpeechBalloonTriggerData>();
        data.dialogLineSelector = DialogsJob.Lines("A", "B");
        // The player starts 1 unit from the NPC. The later move to (1, 810) puts it 10 units away,
        // past the maxPlayerDistance of 5, and that must hide the balloon.
        data.maxPlayerDistance = 5;
        data.toDoWhenGoingTooFar = new GameAction[0];
        npc.allData.couples.Add(new SpeechBalloonTrigger.DataCouple { data = data });
        npc.gameObject.SetActive(true);
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(1, 800));
        Level.Frames(2);

        // Each use shows the next line: A, then B.
        player.PressUse();
        Level.Frames(2);
        SpeechBalloonDialogTextUI balloon = Object.FindObjectOfType<SpeechBalloonDialogTextUI>();
        Assert.Equal("A", balloon.CurrentLine);
        player.PressUse();
        Level.Frames(2);
        Assert.Equal("B", balloon.CurrentLine);

        player.transform.position = new Vector3(1, 810);
        Level.Frames(2);
        Assert.False(balloon.gameObject.activeSelf);
    }

    [Fact]
    public void TriggerShowsItsLinesInTurnByThemselvesAndEnds()
    {
        DialogManagerUI dialogs = SingletonNoEdit<DialogManagerUI>.singleton;
        DialogTrigger sign = DialogsJob.Npc<DialogTrigger>("Sign", new Vector3(0, 1700));
        sign.dialogSelector = DialogsJob.Lines("A", "B");
        sign.gameObject.SetActive(true);
        Level.Player<UserControllableSimple>("Player", new Vector3(0, 1700));
        Level.Frames(2);
        Assert.Equal("A", dialogs.CurrentLine);

        // No input is given here. The lines must advance by themselves within 100 frames, and 100
        // more frames must end the dialog.
        Level.Frames(100);
        Assert.Equal("B", dialogs.CurrentLine);
        Level.Frames(100);
        Assert.False(dialogs.IsDialogActive());
    }

    /// <summary>
    /// Builds a kid NPC with its own balloon and the lines HI then BYE. It is activated only after
    /// every field is set.
    /// </summary>
    static CharacterDialogTrigger Kid(Vector3 position, bool playOnlyOnce)
    {
        CharacterDialogTrigger kid = DialogsJob.Npc<CharacterDialogTrigger>("Kid", position);
        kid.characterDialogBalloon = DialogsJob.Balloon();
        kid.dialogData = ScriptableObject.CreateInstance<DialogData>();
        kid.dialogData.dialogLinesData.dialogLines.AddRange(new[] { "HI", "BYE" });
        kid.playOnlyOnce = playOnlyOnce;
        kid.gameObject.SetActive(true);
        return kid;
    }

    [Fact]
    public void CharacterBalloonFollowsThePlayerItGreetsAndClosesAfterItsLines()
    {
        Kid(new Vector3(0, 1800), true);
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(0, 1800));
        Level.Frames(2);
        SpeechBalloonDialogTextUI balloon = Object.FindObjectOfType<SpeechBalloonDialogTextUI>();
        Assert.Equal("HI", balloon.CurrentLine);

        player.transform.position = new Vector3(1, 1801);
        Level.Frames(2);

        // The balloon tracks the player: with the player at (1, 1801), it must sit one unit above,
        // at (1, 1802).
        Assert.Equal(new Vector3(1, 1802), balloon.transform.position);
        Level.Frames(200);
        // After its two lines, the balloon must be hidden within 200 frames.
        Assert.False(balloon.gameObject.activeSelf);
    }

    [Fact]
    public void PlayerWhoWalkedAwayDuringTheBalloonIsNotGreetedAgain()
    {
        Kid(new Vector3(0, 1900), false);
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(0, 1900));
        Level.Frames(2);
        // The player leaves at once to 30 units away. 300 frames later no balloon may be found.
        // FindObjectOfType skips inactive objects, so a hidden balloon also counts as absent.
        player.transform.position = new Vector3(30, 1900);
        Level.Frames(300);

        Assert.Null(Object.FindObjectOfType<SpeechBalloonDialogTextUI>());
    }

    [Fact]
    public void CinematicStepShowsTheBalloonForItsTime()
    {
        SingletonNoEdit<DialogManagerUI>.singleton.speechBallonStoryTextPrefab = DialogsJob.Balloon();
        SpeechBalloonTrigger guard = DialogsJob.Npc<SpeechBalloonTrigger>("Guard", new Vector3(0, 2000));
        guard.allData.couples.Add(new SpeechBalloonTrigger.DataCouple { data = DialogsJob.BalloonData(DialogsJob.Lines("HALT"), false, new GameAction[0]) });
        guard.gameObject.SetActive(true);
        Level.Player<UserControllableSimple>("Player", new Vector3(2, 2000));
        Level.Frames(2);
        SpeechBalloonAction shout = ScriptableObject.CreateInstance<SpeechBalloonAction>();
        shout.stopAfter = 0.5f;

        // The action is run directly on the guard, and its stopAfter of 0.5 must close the
        // balloon. If each frame runs one step of the stub's fixed 0.02 s, the 2 + 25 frames
        // afterwards make 0.54 s.
        shout.Action(guard);
        Level.Frames(2);
        SpeechBalloonDialogTextUI balloon = Object.FindObjectOfType<SpeechBalloonDialogTextUI>();
        Assert.Equal("HALT", balloon.CurrentLine);
        Level.Frames(25);

        Assert.False(balloon.gameObject.activeSelf);
    }

    [Fact]
    public void UsedItemShowsItsTextForItsDuration()
    {
        DisplayText_UsableSceneItem note = DialogsJob.Note(new Vector3(0, 2100), "NOTE", 1);
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(0, 2100));
        Level.Frames(2);

        player.PressUse();
        // The text shows on the use itself, with no frame run. The Animator stub only records
        // Display as the played state.
        Assert.True(note.textUI.IsDisplay);
        Assert.Equal("NOTE", note.textUI.text.Term);
        Assert.Equal("Display", note.textUI.anim.playingState);
        // If each frame runs one 0.02 s step, fifty frames make 1 s, matching the 1 given to Note.
        Level.Frames(50);
        Assert.False(note.textUI.IsDisplay);
    }
}
