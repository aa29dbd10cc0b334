/*
 * On each activation event, shows, hides or toggles every UIModule in targets. Switch checks
 * IsDisplay for each module separately. It never sends events.
 */
using UnityEngine;
using Magic.UI;

public class UIModuleStateOnTrigger : RenraNix.GPETrigger, RenraNix.Link.ILinkedObject
{

	public UIModule[] targets;//Les objets ciblés par le trigger
	/// <summary>
	/// Passed to DisplayUI and to HideUI alike.
	/// </summary>
	public bool displayInstant;
	public ActivationType activationType; //Ce que doit faire le trigger une fois activé

	public void ReceiveEvent(RenraNix.Link.MagicEvent magicEvent)
	{
		if (magicEvent == null)
			return;

		if (magicEvent.eventName == MagicEventName.activableEvent)
		{
			switch (activationType)
			{
				case ActivationType.Enable:
					for (int i = 0; i < targets.Length; i++)
					{
						targets[i].DisplayUI(displayInstant);
					}
					break;
				case ActivationType.Disable:
					for (int i = 0; i < targets.Length; i++)
					{
						targets[i].HideUI(displayInstant);
					}
					break;
				case ActivationType.Switch:
					for (int i = 0; i < targets.Length; i++)
					{
						if (targets[i].IsDisplay)
							targets[i].HideUI(displayInstant);
						else
							targets[i].DisplayUI(displayInstant);
					}
					break;
			}
		}
	}

	public RenraNix.Link.MagicEvent SendEvent()
	{
		return null;
	}

	public void Connect(RenraNix.Link.ILinkedObject receiverLinkedObject)
	{
	}

	public void UseEvent()
	{ }

	public enum ActivationType
	{
		Enable,//Actif
		Disable,//Non Actif
		Switch//Change d'etat
	}
}
