/*
 * Shows a pooled speech balloon next to a character and steps through its dialogue lines, one line
 * per activation. currentDialogIndex is the shared state: -1 means no balloon is open, and any
 * other value is the current line. The settings in use come from allData.CurrentData, which
 * SetThisFlags replaces. Configured actions run when the last line is confirmed, or when the
 * player walks beyond maxPlayerDistance while a balloon is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Magic.UI;

public class SpeechBalloonTrigger : InputListenerTrigger, IFlagable
{
	/// <summary>
	/// With firstDialogWhenNear set, the dialogue starts as soon as the player comes near, but only
	/// if no balloon is open yet.
	/// </summary>
	protected override void Near(UserControllableSimple obj)
	{
		base.Near(obj);
		if (allData.CurrentData.firstDialogWhenNear && currentDialogIndex == -1)
		{
			Activate(obj);
		}
	}

	protected override void Leave(UserControllableSimple obj)
	{
		base.Leave(obj);
	}

	protected override void Activate(UserControllableSimple obj)
	{
		base.Activate(obj);
		AffectiveActivate();
	}

	/// <summary>
	/// With 3 lines: the first call opens the balloon at index 0; the next two calls move to 1 and
	/// then 2; the fourth call fails 2 &lt; 2, so StopSpeech runs and then the last-line actions.
	/// </summary>
	public void AffectiveActivate()
	{
		if (currentDialogIndex == -1)//On commence le dialogue
		{
			currentDialogIndex = 0;
			// If the pooled instance lacks SpeechBalloonDialogTextUI, it is handed back to the
			// pool through the pair's second element.
			var spawned = Magic.Packages.MagicLoading.Runtime.Loading.PoolManager
				.Instantiate(SingletonNoEdit<DialogManagerUI>.singleton.speechBallonStoryTextPrefab,transform.position+ allData.CurrentData.balloonOffset);
			if (spawned.Item1)
			{
				instanciatedText = spawned.Item1.GetComponent<SpeechBalloonDialogTextUI>();
				if (instanciatedText)
				{
					instanciatedText.Init(allData.CurrentData.dialogLineSelector.GetLines());
					if (inputListerner)
					{
						inputListerner.enabled = false;
						// The listener stays off while the text runs; when the text reports done,
						// the listener is re-enabled and ResetCol is called on it.
						instanciatedText.ToDoOnDialogDone += () =>
						{
							inputListerner.enabled = true;
							inputListerner.ResetCol();
						};
					}
				}
				else
					Magic.Packages.MagicLoading.Runtime.Loading.PoolManager.Release(spawned.Item2);
			}
		}
		else//On continue le dialogue
		{
			if (currentDialogIndex< allData.CurrentData.dialogLineSelector.GetLines().Count - 1)//Si on ne va pas dépasser la liste on incrémente l'index
			{
				currentDialogIndex++;
				if (instanciatedText)
					instanciatedText.InputNextWasDoneFromOutside = true;
				if (inputListerner)
					inputListerner.enabled = false;
			}
			else//Sinon on stop l'interaction en cours et on lance les actions
			{
				StopSpeech();
				// Null entries are skipped, and each action receives this trigger.
				for (int i = 0; i < allData.CurrentData.toDoWhenValidatingLastDialog.Length; i++)
				{
					if (allData.CurrentData.toDoWhenValidatingLastDialog[i])
					{
						allData.CurrentData.toDoWhenValidatingLastDialog[i].Action(this);
					}
				}
			}
		}
	}

	public void ActivateMe(UserControllableSimple obj)
	{
		base.Activate(obj);
		AffectiveActivate();
	}

	/// <summary>
	/// Resetting the index to -1 makes the next activation start the dialogue from the first line.
	/// </summary>
	public void StopSpeech()
	{
		currentDialogIndex = -1;
		if (instanciatedText)
			Magic.Packages.MagicLoading.Runtime.Loading.PoolManager.Release(instanciatedText.gameObject);
		if (inputListerner)
			inputListerner.enabled = true;
	}

	public void Update()
	{
		// An open dialogue is closed when there is no player, when this object is inactive in the
		// hierarchy, or when the player is too far away; squared distances are compared, so a
		// limit of 20 means 400.
		if(currentDialogIndex != -1)
		{
			var player = PlayerSpawner.GetFirstPlayer();
			if (player && gameObject.activeInHierarchy)
			{
				if((player.transform.position - transform.position).sqrMagnitude > allData.CurrentData.maxPlayerDistance*allData.CurrentData.maxPlayerDistance)
				{
					StopSpeech();
					// With doWhenTooFarOnlyOnce, the actions run only the first time, because this
					// class never resets alreadyDoneTooFarActions.
					if (!allData.CurrentData.doWhenTooFarOnlyOnce || !alreadyDoneTooFarActions)
					{
						alreadyDoneTooFarActions = true;
						for (int i = 0; i < allData.CurrentData.toDoWhenGoingTooFar.Length; i++)
						{
							if (allData.CurrentData.toDoWhenGoingTooFar[i])
							{
								allData.CurrentData.toDoWhenGoingTooFar[i].Action(this);
							}
						}
					}
				}
			}
			else
				StopSpeech();
		}
	}
	private bool alreadyDoneTooFarActions;
	private SpeechBalloonDialogTextUI instanciatedText;

	public void Start()
	{
		// Asks the resource loader to load the balloon prefab before the first dialogue needs it.
		SingletonNoEdit<Magic.Packages.MagicLoading.Runtime.Loading.ResourceLoader>.singleton.LoadSingle(SingletonNoEdit<DialogManagerUI>.singleton.speechBallonStoryTextPrefab, false, null, true);
	}

	public SpeechBalloonTrigger.FlagToData allData = new SpeechBalloonTrigger.FlagToData();
	protected int currentDialogIndex = -1;

	public void SetThisFlags(List<Flag> flags)
	{
		allData.RefreshCurrentDataFromFlags(flags);
	}

	[System.Serializable]
	public class DataCouple : FlagDataCouple<SpeechBalloonTriggerData>
	{
	}

	[System.Serializable]
	public class FlagToData : FlagToDataList<SpeechBalloonTriggerData, SpeechBalloonTrigger.DataCouple>
	{
	}
}
