/*
 * Per-flag settings for a speech balloon trigger: which lines it shows, where the balloon sits,
 * the distance limit, and the actions run on finishing or on walking away.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SpeechBalloonTriggerData : GameData
{
	public DialogLineSelector dialogLineSelector;
	public Vector3 balloonOffset;
	public bool firstDialogWhenNear;
	public GameAction[] toDoWhenValidatingLastDialog;
	[FormerlySerializedAs("toDoWhenToFar")]
	public GameAction[] toDoWhenGoingTooFar;
	public float maxPlayerDistance = 20f;
	public bool doWhenTooFarOnlyOnce = true;
}
