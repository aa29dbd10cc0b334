/*
 * Shows a localized text popup when a player activates this trigger: Activate gives the term to
 * the text UI, shows it with its display animation, and schedules a hide after textDuration
 * seconds.
 */
using I2.Loc;
using Magic;
using RenraNix;
using RenraNix.Link;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DisplayText_UsableSceneItem : InputListenerTrigger, IPooled
{

    [I2Term]
    public string termToDisplay;

    [I2Term]
    public float textDuration = 3;
    public SimpleTextUI textUI;

    protected override void Near(UserControllableSimple obj)
    {
        base.Near(obj);
    }

    protected override void Leave(UserControllableSimple obj)
    {
        base.Leave(obj);
    }

    protected override void Activate(UserControllableSimple obj)
    {
        base.Activate(obj);
        textUI.InitUI(termToDisplay);
        textUI.DisplayUI(false);
        // A second activation in that time leaves the text shown, because DisplayUI returns early,
        // but it adds another timer, and the first timer still hides the text.
        MagicUtility.RunAfter(DisableUI, textDuration);
    }

    void DisableUI()
    {
        textUI.HideUI(false);

    }


    public IEnumerator OnPrePool()
    {
        yield break;
    }

    public void OnInstantiate()
    {

    }

    public void OnRelease()
    {
    }
}
