/// <summary>
/// Info for DialogTrigger_FlagDependant : dialogLines to use and needConfirmation if need it
/// </summary>
public class DialogTrigger_FlagDependant_Data : GameData
{
    /// <summary>
    /// Lines launched when the player comes near.
    /// </summary>
    public DialogLineSelector dialogLine;
    /// <summary>
    /// Passed as LaunchDialog's confirmation argument.
    /// </summary>
    public bool needConfirmation;
}
