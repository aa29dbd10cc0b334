/*
 * Checks teleporter pairs matched by a shared key string. Using one teleporter moves the player to
 * its partner, whose respawn point then becomes the fast respawn target. A teleporter without a
 * partner leaves everything unchanged.
 */
using UnityEngine;
using Xunit;

public class TeleporterTests : System.IDisposable
{
    public void Dispose() => Level.Clear();

    [Fact]
    public void TeleporterMovesPlayerToPartnerWhoseArrivalSetsTheFastRespawn()
    {
        UserControllable player = Level.Player<UserControllable>("Player", new Vector3(0, 500));
        TeleportersJob.Teleporter("A", "pair", new Vector3(0, 500));
        // Partner B's respawn point is offset 1 on x, so a fast respawn after teleporting lands at
        // 31,500.
        TeleportersJob.Teleporter("B", "pair", new Vector3(30, 500), TeleportersJob.RespawnPoint(new Vector2(1, 0)));
        Level.Frames(2);

        player.PressUse();
        Level.Frames(90);
        Assert.Equal(new Vector3(30, 500), player.transform.position);
        Assert.False(InputHandlerHelper.NoInput);

        player.transform.position = new Vector3(10, 400);
        FastRespawnManager.singleton.Respawn();
        Level.Frames(90);
        Assert.Equal(new Vector3(31, 500), player.transform.position);
    }

    [Fact]
    public void TeleporterWithoutPartnerLeavesPlayerAndInputAlone()
    {
        UserControllable player = Level.Player<UserControllable>("Player", new Vector3(0, 600));
        TeleportersJob.Teleporter("Lonely", "none", new Vector3(0, 600));
        Level.Frames(2);

        player.PressUse();

        // Input is checked straight after the press: a lone teleporter must not block input even
        // briefly.
        Assert.False(InputHandlerHelper.NoInput);
        Level.Frames(90);
        Assert.Equal(new Vector3(0, 600), player.transform.position);
    }
}
