/*
 * Holds one quick-respawn point. Actions set or clear it, Respawn teleports there through
 * TeleporterManager, and every scene unload clears it.
 */
using Magic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class FastRespawnManager : SingletonMagic<FastRespawnManager>
{
    [System.NonSerialized] public Vector2 lastRespawnPos;

    bool shouldUseFastRespawn;


    public void SetNewRespawnTarget(Vector2 newTarget)
    {
        shouldUseFastRespawn = true;

        lastRespawnPos = newTarget;
    }

    public void DisableFastRespawn()
    {
        shouldUseFastRespawn = false;
        lastRespawnPos = Vector2.zero;
    }

    public bool ShouldUseRespawn()
    {
        return shouldUseFastRespawn;
    }

    public void Respawn()
    {
        if (shouldUseFastRespawn)
        {
            // A stored position of exactly (0, 0) counts as no point, so Respawn does nothing even
            // when it is enabled.
            if (lastRespawnPos != Vector2.zero)
            {
                TeleporterManager.singleton.TeleportTo(lastRespawnPos);
            }
        }
    }

    void Start()
    {
        LoadSchedulerNotifier.OnUnloadEnd += DisableFastRespawn;
    }
}
