/*
 * Game action that ends any active dialog and launches the lines picked by dialogSelector through
 * DialogManagerUI, anchored to the caller's transform; nothing happens when the caller or the
 * manager is missing.
 */
using Magic.UI;
using UnityEngine;

public class DialogAction : GameAction
{
    public DialogLineSelector dialogSelector;
    public bool needConfirmation;

    private void DoDialog(Transform transform)
    {
        if (SingletonNoEdit<DialogManagerUI>.singleton)
        {
            if (SingletonNoEdit<DialogManagerUI>.singleton.IsDialogActive())
            {
                SingletonNoEdit<DialogManagerUI>.singleton.EndOfDialog();
            }
            SingletonNoEdit<DialogManagerUI>.singleton.LaunchDialog(dialogSelector.GetLines(), needConfirmation, -1, transform);
        }
    }

    public override void Action(MonoBehaviour actionCaller)
    {
        if (actionCaller)
        {
            DoDialog(actionCaller.transform);
        }
    }
}
