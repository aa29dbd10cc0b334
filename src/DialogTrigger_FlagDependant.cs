/*
 * Launches, when the player comes near, the lines and confirmation setting of the data entry
 * picked by the current flags. Any active dialog is ended first, and the new one is anchored to
 * this trigger. SetThisFlags refreshes that choice, and leaving the trigger or releasing it to the
 * pool ends the active dialog.
 */
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// Needed for a trigger that display a dialog when need it (better in world-canvas) each data condition for each flag for differents dialoglines or timings (0 or * is default value)
/// </summary>
public class DialogTrigger_FlagDependant : InputListenerTrigger, IPooled, IFlagable
{
    /// <summary>
    /// Concrete serializable types behind allData.
    /// </summary>
    [System.Serializable]
    public class DataCouple : FlagDataCouple<DialogTrigger_FlagDependant_Data> { }
    [System.Serializable]
    public class FlagToData : FlagToDataList<DialogTrigger_FlagDependant_Data, DataCouple> { }

    public FlagToData allData = new FlagToData();
    protected override void Near(UserControllableSimple obj)
    {
        base.Near(obj);
        if (SingletonNoEdit<DialogManagerUI>.singleton.IsDialogActive())
        {
            SingletonNoEdit<DialogManagerUI>.singleton.EndOfDialog();
        }
        // CurrentData is read at each approach, so flags set since the last approach decide the
        // lines.
        SingletonNoEdit<DialogManagerUI>.singleton.LaunchDialog(allData.CurrentData.dialogLine.GetLines(), allData.CurrentData.needConfirmation, -1, transform);
    }

    protected override void Leave(UserControllableSimple obj)
    {
        base.Leave(obj);

        if (SingletonNoEdit<DialogManagerUI>.singleton.IsDialogActive())
        {
            SingletonNoEdit<DialogManagerUI>.singleton.EndOfDialog();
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
        if (SingletonNoEdit<DialogManagerUI>.singleton.IsDialogActive())
        {
            SingletonNoEdit<DialogManagerUI>.singleton.EndOfDialog();
        }
    }
    /// <summary>
    /// Affects only dialogs launched afterwards; a dialog already showing keeps its lines.
    /// </summary>
    public void SetThisFlags(List<Flag> flags)
    {
        allData.RefreshCurrentDataFromFlags(flags);
    }
}
