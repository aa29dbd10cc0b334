/*
 * Sets an initial active state on a list of GameObjects at Start, then enables, disables or
 * toggles them whenever an activation event arrives. Null entries are skipped throughout, and the
 * component never emits events.
 */
using UnityEngine;


public class ActiveGameObjectOnTrigger : RenraNix.GPETrigger, RenraNix.Link.ILinkedObject
{

	public GameObject[] targets; //Les objets ciblés par le trigger
	public ActivationType activationType; //Ce que doit faire le trigger une fois activé
	public InitialActitionType initialActivationState; //L'etat des objets au run

	public void Start()
	{
		// CurrentSate has no case here, so the targets keep the state they were authored with.
		switch (initialActivationState)
		{
			case InitialActitionType.Enable:
				for (int i = 0; i < targets.Length; i++)
				{
					if (targets[i] != null)
						targets[i].SetActive(true);
				}
				break;
			case InitialActitionType.Disable:
				for (int i = 0; i < targets.Length; i++)
				{
					if (targets[i] != null)
						targets[i].SetActive(false);
				}
				break;
		}
	}

	public void ReceiveEvent(RenraNix.Link.MagicEvent magicEvent)
	{
		if (magicEvent == null)
			return;

		// Responds to every activation event, not only the first one.
		if (magicEvent.eventName == MagicEventName.activableEvent)
		{
			switch (activationType)
			{
				case ActivationType.Enable:
					for (int i = 0; i < targets.Length; i++)
					{
						if (targets[i] != null)
							targets[i].SetActive(true);
					}
					break;
				case ActivationType.Disable:
					for (int i = 0; i < targets.Length; i++)
					{
						if (targets[i] != null)
							targets[i].SetActive(false);
					}
					break;
				case ActivationType.Switch:
					for (int i = 0; i < targets.Length; i++)
					{
						// Each target flips on its own: with one target active and one inactive, a
						// Switch gives inactive and active.
						if (targets[i] != null)
							targets[i].SetActive(!targets[i].activeSelf);
					}
					break;
			}
		}
	}

	public RenraNix.Link.MagicEvent SendEvent()
	{
		return null;
	}

	public void UseEvent(){ }

	public void Connect(RenraNix.Link.ILinkedObject receiverLinkedObject)
	{
	}

	public enum ActivationType
	{
		Enable,//Actif
		Disable,//Non Actif
		Switch//Change d'etat
	}

	public enum InitialActitionType
	{
		CurrentSate,
		Enable,//Actif
		Disable//Non Actif
	}
}
