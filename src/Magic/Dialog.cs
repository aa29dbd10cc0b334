/*
 * Dialog data. A dialog is a list of lines (localization terms). A selector gives the lines of
 * its dialog data, or its own lines when it has none. The attributes mark the fields that the
 * editor fills from the dialog and dialog group lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class DialogAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public class DialogGroupAttribute : Attribute { }

[Serializable]
public class DialogLinesData
{
    public List<string> dialogLines = new List<string>();
}

public class DialogData : ScriptableObject
{
    public DialogLinesData dialogLinesData = new DialogLinesData();
}

/// <summary>
/// A dialog group kept in its own asset, outside the scene.
/// </summary>
public class ExternalDialogGroupData : DialogData { }

[Serializable]
public class DialogLineSelector
{
    public DialogData dialogData;
    public List<string> lines = new List<string>();

    public List<string> GetLines()
    {
        return dialogData != null ? dialogData.dialogLinesData.dialogLines : lines;
    }
}
