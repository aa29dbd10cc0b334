/*
 * Shows a pooled speech balloon when the player comes near. The balloon is spawned at this
 * trigger, set to follow the player's MagicCustomController, and fed dialogData's lines after any
 * dialog running in DialogManagerUI is ended. The input listener is switched off while the balloon
 * plays and switched back on and reset when it is done. With playOnlyOnce, hasPlayed blocks every
 * later showing.
 */
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
using UnityEngine;

/// <summary>
/// Needed for a trigger that display a dialog text cloud to the character when it's near the object with the input listener
/// </summary>
public class CharacterDialogTrigger : InputListenerTrigger
{
    public bool playOnlyOnce = true;

    public enum Type
    {
        simpleDialogs,
        dialogGroup
    }

    public Type type;
    
    [Dialog]
    public string[] dialog;
    [DialogGroup]
    public string dialogGroup;

    public MagicAsset characterDialogBalloon;

    public DialogData dialogData; 

    private bool hasPlayed = false;

    protected override void Near(UserControllableSimple obj)
    {
        base.Near(obj);
        StartDialogue(obj);
    }

    private void StartDialogue(UserControllableSimple obj)
    {
        // hasPlayed is set only after a balloon was obtained, so a failed spawn does not use up
        // the single showing.
        if(playOnlyOnce && hasPlayed) { return; }

        (GameObject go, PooledObject pooled) = PoolManager.Instantiate(characterDialogBalloon, transform.position);

        if (go)
        {
            FollowCharacterDialogBox followCharacterDialog = go.GetComponent<FollowCharacterDialogBox>();

            if (followCharacterDialog)
            {
                followCharacterDialog.ToFollow = obj.transform.root.GetComponentInChildren<MagicCustomController>();
            }
            
            SpeechBalloonDialogTextUI balloon = go.GetComponent<SpeechBalloonDialogTextUI>();
            // Ending the dialog returns the balloon to the pool; the listener is re-enabled here
            // only when repeats are allowed.
            balloon.onDialogEnd = () =>
            {
                PoolManager.Release(pooled);

                if (inputListerner && !playOnlyOnce)
                    inputListerner.enabled = true;
            };

            if (SingletonNoEdit<DialogManagerUI>.singleton.IsDialogActive())
            {
                SingletonNoEdit<DialogManagerUI>.singleton.EndOfDialog();
            }

            hasPlayed = true;
            // Without dialogData the balloon gets no lines and an error is logged.
            if (dialogData != null)
                balloon.Init(dialogData.dialogLinesData.dialogLines, false);
            else
                MagicDebug.DebugLogError("No dialogData for character dialog trigger");


            if (inputListerner)
            {
                inputListerner.enabled = false;
                balloon.ToDoOnDialogDone += () =>
                {
                    inputListerner.enabled = true;
                    inputListerner.ResetCol();
                };
            }
        }
    }
}
