/*
 * Launches dialogSelector's lines through DialogManagerUI, anchored to this trigger. The dialog
 * starts as soon as the player comes near, or, with needInputToPerformDialog, only on Activate.
 * Any active dialog is ended before a new one starts. Leaving ends the active dialog only in the
 * proximity mode, while release to the pool always ends it.
 */
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
using System.Collections;
using UnityEngine;

/// <summary>
/// Needed for a trigger that display a dialog when need it (better in world-canvas)
/// </summary>
public class DialogTrigger : InputListenerTrigger, IPooled
{
    public enum Type
    {
        simpleDialogs,
        dialogGroup,
        externalDialogGroup
    } 
    
    public Type type;
    [Dialog]
    public string[] dialog;
    [DialogGroup]
    public string dialogGroup;
    [DialogGroup]
    public ExternalDialogGroupData externalDialogGroup;

    public bool needInputToPerformDialog = false;

    public DialogLineSelector dialogSelector;

    public bool needConfirmation;

    protected override void Near(UserControllableSimple obj)
    {
        base.Near(obj);

        if (needInputToPerformDialog)
            return;

        DoDialog();
    }
    private void DoDialog()
    {
        if (SingletonNoEdit<DialogManagerUI>.singleton.IsDialogActive())
        {
            SingletonNoEdit<DialogManagerUI>.singleton.EndOfDialog();
        }
        SingletonNoEdit<DialogManagerUI>.singleton.LaunchDialog(dialogSelector.GetLines(), needConfirmation, -1, transform);
    }

    protected override void Leave(UserControllableSimple obj)
    {
        base.Leave(obj);

        // In input mode the dialog stays open after the player leaves.
        if (needInputToPerformDialog) return;

        if (SingletonNoEdit<DialogManagerUI>.singleton.IsDialogActive())
        {
            SingletonNoEdit<DialogManagerUI>.singleton.EndOfDialog();
        }
    }

    protected override void Activate(UserControllableSimple obj)
    {
        base.Activate(obj);

        if (needInputToPerformDialog)
        {
            DoDialog();
        }
    }

    public IEnumerator OnPrePool()
    {
        yield return MagicSlicer.ReturnInstant;
    }

    public void OnInstantiate()
    {
        return;
    }

    public void OnRelease()
    {
        // Ends whatever dialog is active, including one launched by another source.
        if (SingletonNoEdit<DialogManagerUI>.singleton.IsDialogActive())
        {
            SingletonNoEdit<DialogManagerUI>.singleton.EndOfDialog();
        }
    }
}
