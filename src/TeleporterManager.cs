/*
 * Keeps a persistent registry of teleporters and moves the first player, either instantly or
 * inside a fade. Teleporters pair through idReference: a destination is the first other registered
 * teleporter with the same id. TeleportTo fades out, and when the fade ends it starts a coroutine
 * that moves the player, waits, clears InputHandlerHelper.NoInput and fades back in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Magic.UI;

public class TeleporterManager : SingletonMagic<TeleporterManager>
{
	#region Fields

	[SerializeField]
	private List<GpeTeleporter> teleportersList = new List<GpeTeleporter>();

	#endregion

	#region Init

	/// <summary>
	/// After the base setup, the whole root hierarchy, not only this object, is kept across scene
	/// loads, and only in play mode.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		//Si gameObject ou son parent persiste entre les scenes , alors le manager persiste entre les scenes
		if (Application.isPlaying)
			DontDestroyOnLoad(transform.root.gameObject);

	}

	/// <summary>
	/// Adding a teleporter that is already registered does nothing.
	/// </summary>
	public void AddTeleporter(GpeTeleporter teleporter)
	{
		if (!teleportersList.Contains(teleporter))
			teleportersList.Add(teleporter);
	}

	public void RemoveTeleporter(GpeTeleporter teleporter)
	{
		teleportersList.Remove(teleporter);
	}

	/// <summary>
	/// Skips null entries and the teleporter itself; if three teleporters share an id, each one
	/// resolves to the first other one in list order.
	/// </summary>
	GpeTeleporter FindTeleporterWithSameId(GpeTeleporter toCheck)
	{
		foreach (GpeTeleporter teleporter in teleportersList)
		{
			if (teleporter != null && teleporter != toCheck)
			{
				if (teleporter.idReference == toCheck.idReference)
					return teleporter;
			}
		}

		return null;
	}

	/// <summary>
	/// Uses the same search as FindTeleporterWithSameId, but returns null when the input is null or
	/// when no partner exists.
	/// </summary>
	public GpeTeleporter GetTeleportDestination(GpeTeleporter useTeleport)
	{
		//Si on veut utiliser un teleporteur , on va chercher a qui l'envoyé

		if (useTeleport != null)
		{
			foreach (GpeTeleporter teleporter in teleportersList)
			{
				if (teleporter != null && teleporter != useTeleport)
				{
					if (teleporter.idReference == useTeleport.idReference)
					{
						return teleporter;
					}
				}
			}
		}

		return null;
	}

	public List<GpeTeleporter> GetTeleporterList()
	{
		// Returns the registry list itself, so changes made by callers change the registry.
		return teleportersList;
	}

	#endregion

	#region Methods

	public void TeleportToWithoutTransition(Vector2 pos)
	{
		DoTeleport(pos);
	}

	public void TeleportTo(Vector2 pos, float fadeOutDuration = -1)
	{
		FadeTransitionManager.singleton.DoFadeOut(-1, () => FadeOutDone(pos,fadeOutDuration), fadeOutDuration);
	}

	void FadeOutDone(Vector2 pos, float fadeOutDuration = -1)
	{
		StartCoroutine(TeleportAndFadeIn(pos, fadeOutDuration));
	}

	IEnumerator TeleportAndFadeIn(Vector2 pos,float teleportAfterDuration = -1)
	{
		DoTeleport(pos);
		// A duration of -1 means the UIParams default is used; the same value is passed on to the
		// fade-in.
		yield return new WaitForSeconds(teleportAfterDuration == -1 ? SingletonScriptableObject<UIParams>.Instance.defaultFadeDurationTransition : teleportAfterDuration);
		InputHandlerHelper.NoInput = false;
		FadeTransitionManager.singleton.DoFadeIn(-1,null,teleportAfterDuration);
	}

	/// <summary>
	/// Casts the first player to UserControllable before moving it.
	/// </summary>
	protected virtual void DoTeleport(Vector2 pos)
	{
		((UserControllable)PlayerSpawner.GetFirstPlayer()).TeleportTo(pos);
	}
	#endregion
}
