/*
 * Localized text panel. InitUI sets the I2 term on the Localize component, and DisplayUI plays the
 * display animation before showing the panel.
 */
using I2.Loc;
using Magic;
using Magic.UI;
using UnityEngine;

public class SimpleTextUI : UIModule
{
    public string animToPlayOnDisplay = "Display";
    public Localize text;
    public Animator anim;

    public virtual void InitUI(string term)
    {
        UpdateItemInformation(term);
    }

    protected virtual void UpdateItemInformation(string term)
    {
        text.Term = term;
    }

    public override void DisplayUI(bool instant = true)
    {
        // A panel that is already shown returns here, so the animation does not restart.
        if(IsDisplay)
        {
            return;
        }

        if (anim)
        {
            anim.Play(animToPlayOnDisplay);
        }
            


        base.DisplayUI(instant);
    }

    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);

    }
}
