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
        foreach ((Flag f, string line) in new[] { ((Flag)null, "DAY"), (flag, "NIGHT") })
        {
            DialogTrigger_FlagDependant_Data data = ScriptableObject.CreateInstance<DialogTrigger_FlagDependant_Data>();
            data.dialogLine = DialogsJob.Lines(line, line + "_2");
            data.needConfirmation = true;
            npc.allData.couples.Add(new DialogTrigger_FlagDependant.DataCouple { flag = f, data = data });
        }
        npc.gameObject.SetActive(true);
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(0, 700));
        Level.Frames(2);
        Assert.Equal("DAY", dialogs.CurrentLine);
        dialogs.NextLine();
        Assert.Equal("DAY_2", dialogs.CurrentLine);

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
        data.maxPlayerDistance = 5;
        data.toDoWhenGoingTooFar = new GameAction[0];
        npc.allData.couples.Add(new SpeechBalloonTrigger.DataCouple { data = data });
        npc.gameObject.SetActive(true);
        UserControllableSimple player = Level.Player<UserControllableSimple>("Player", new Vector3(1, 800));
        Level.Frames(2);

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
}
